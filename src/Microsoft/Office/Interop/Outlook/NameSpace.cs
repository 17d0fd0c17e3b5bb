/*
 * Embedded COM interop type for Outlook's NameSpace, declaring only CurrentUser, a read-only
 * Recipient marshalled as a COM interface pointer.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Microsoft.Office.Interop.Outlook {
	[TypeIdentifier]
	[Guid("00063002-0000-0000-C000-000000000046")]
	[ComImport]
	public interface NameSpace {
		/// <summary>
		/// The user of the session.
		/// </summary>
		[DispId(8449)]
		Recipient CurrentUser {
			[DispId(8449)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
}
