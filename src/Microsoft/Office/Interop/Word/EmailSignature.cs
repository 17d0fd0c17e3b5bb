/*
 * Declares Word's email signature COM interface, with two read-write string properties that name
 * the default signatures for new messages and for replies.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Microsoft.Office.Interop.Word {
	[TypeIdentifier]
	[Guid("000209DC-0000-0000-C000-000000000046")]
	[ComImport]
	public interface EmailSignature {
		[DispId(103)]
		string NewMessageSignature {
			[DispId(103)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			// Each setter sends the string as an input BSTR, and each getter returns one.
			[DispId(103)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		[DispId(104)]
		string ReplyMessageSignature {
			[DispId(104)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(104)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}
	}
}
