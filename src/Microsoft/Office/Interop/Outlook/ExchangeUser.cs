/*
 * Embedded COM interop type for Outlook's ExchangeUser, declaring only PrimarySmtpAddress, a
 * read-only string marshalled from a BSTR.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Microsoft.Office.Interop.Outlook {
	[TypeIdentifier]
	[Guid("000630C9-0000-0000-C000-000000000046")]
	[ComImport]
	public interface ExchangeUser {
		[DispId(64245)]
		string PrimarySmtpAddress {
			[DispId(64245)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
}
