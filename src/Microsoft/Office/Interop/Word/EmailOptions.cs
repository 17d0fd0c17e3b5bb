/*
 * Declares Word's email options COM interface, which serves only as the path from the application
 * to its EmailSignature settings.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Microsoft.Office.Interop.Word {
	[TypeIdentifier]
	[Guid("000209DB-0000-0000-C000-000000000046")]
	[ComImport]
	public interface EmailOptions {
		[DispId(108)]
		EmailSignature EmailSignature {
			[DispId(108)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
}
