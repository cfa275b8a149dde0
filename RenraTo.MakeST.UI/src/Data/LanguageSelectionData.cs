/*
 * Plain data holder for one language choice: names, flag brush and selection state, with no change
 * notification.
 */
using System.Windows.Media;

namespace RenraTo.MakeST.UI.Data
{
	class LanguageSelectionData
	{
		public string Name { get; set; }
		public string CultureName { get; set; }
		public DrawingBrush Flag { get; set; }
		public bool Selected { get; set; }
	}
}
