/*
 * Embedded COM interop type for Outlook's MailItem, declaring only the read-only GetInspector
 * property, marshalled as a COM interface.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Microsoft.Office.Interop.Outlook {
	[TypeIdentifier]
	[Guid("00063034-0000-0000-C000-000000000046")]
	[ComImport]
	public interface MailItem {
		[DispId(61502)]
		Inspector GetInspector {
			[DispId(61502)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
}
