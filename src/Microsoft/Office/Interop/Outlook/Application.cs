using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Outlook {
	/// <summary>
	/// Coclass interface; new Application() creates Outlook's application object through
	/// ApplicationClass.
	/// </summary>
	[TypeIdentifier]
	[Guid("00063001-0000-0000-C000-000000000046")]
	[CoClass(typeof(ApplicationClass))]
	[ComImport]
	public interface Application : _Application {
	}

	/// <summary>
	/// The Guid is Outlook.Application's CLSID.
	/// </summary>
	[Guid("0006F03A-0000-0000-C000-000000000046")]
	[ComImport]
	public class ApplicationClass {
	}
}
