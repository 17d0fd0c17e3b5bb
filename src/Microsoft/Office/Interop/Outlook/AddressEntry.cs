/*
 * Declares the COM interface for an Outlook address entry, exposing only the call that returns its
 * Exchange user.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Microsoft.Office.Interop.Outlook {
	[TypeIdentifier]
	[Guid("0006304B-0000-0000-C000-000000000046")]
	[ComImport]
	public interface AddressEntry {
		[DispId(64241)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		ExchangeUser GetExchangeUser();
	}
}
