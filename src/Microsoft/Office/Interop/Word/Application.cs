using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Word {
	/// <summary>
	/// Coclass interface over _Application; FileManager creates it from the CLSID
	/// 000209FF-0000-0000-C000-000000000046.
	/// </summary>
	[TypeIdentifier]
	[Guid("00020970-0000-0000-C000-000000000046")]
	[ComImport]
	public interface Application : _Application {
	}
}
