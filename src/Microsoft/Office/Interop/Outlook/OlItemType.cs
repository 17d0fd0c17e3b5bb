/*
 * Lists the Outlook item kinds that CreateItem accepts.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Outlook {
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
	public enum OlItemType {
		olMailItem,
		olAppointmentItem,
		olContactItem,
		olTaskItem,
		olJournalItem,
		olNoteItem,
		olPostItem,
		olDistributionListItem,
		/// <summary>
		/// The values count from zero up to this point, then jump to 11, so olMobileItemMMS is 12.
		/// </summary>
		olMobileItemSMS = 11,
		olMobileItemMMS
	}
}
