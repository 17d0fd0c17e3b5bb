/*
 * Embedded COM interop type for Outlook's Recipient, declaring only the read-only AddressEntry
 * property, marshalled as a COM interface.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Microsoft.Office.Interop.Outlook {
	[TypeIdentifier]
	[Guid("00063045-0000-0000-C000-000000000046")]
	[ComImport]
	public interface Recipient {
		[DispId(121)]
		AddressEntry AddressEntry {
			[DispId(121)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
}
