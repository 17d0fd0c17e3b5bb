/*
 * Declares the Word application COM interface with the few members used here: its Name,
 * EmailOptions, and Quit.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Microsoft.Office.Interop.Word {
	[TypeIdentifier]
	[DefaultMember("Name")]
	[Guid("00020970-0000-0000-C000-000000000046")]
	[ComImport]
	public interface _Application {
		[DispId(1000)]
		Application Application {
			[DispId(1000)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// DispId 0 makes Name the default value, which matches the DefaultMember attribute on the
		/// interface.
		/// </summary>
		[DispId(0)]
		string Name {
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Each argument is an optional by-ref VARIANT, so a caller can pass a boxed Type.Missing
		/// held in a local to leave that choice to Word.
		/// </summary>
		[DispId(1105)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Quit([In][Optional][MarshalAs(UnmanagedType.Struct)] ref object SaveChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);

		[DispId(389)]
		EmailOptions EmailOptions {
			[DispId(389)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
}
