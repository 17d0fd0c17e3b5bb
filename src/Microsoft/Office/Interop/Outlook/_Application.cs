/*
 * Declares the Outlook application COM interface with two members: the Session namespace, and
 * CreateItem, which builds a new item.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Microsoft.Office.Interop.Outlook {
	[TypeIdentifier]
	[Guid("00063001-0000-0000-C000-000000000046")]
	[ComImport]
	public interface _Application {
		[DispId(61451)]
		NameSpace Session {
			[DispId(61451)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// The result is marshaled as IDispatch, so it comes back typed as object.
		/// </summary>
		[DispId(266)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object CreateItem([In] OlItemType ItemType);
	}
}
