/*
 * Adds two-pane checks on top of WWLayoutValidator. Its constructor appends textblocks, a web
 * component and a table to the inherited atomic list, plus one container table. The
 * ValidateLayoutRelated2 override then requires the no-item-selected textblock to be a descendant
 * of its table.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
	internal class MasterDetailWWLayoutValidator : WWLayoutValidator
	{
		#region Singleton
		/// <summary>
		/// Built once during type initialization and shared by every call to GetInstance.
		/// </summary>
		private static readonly MasterDetailWWLayoutValidator _masterDetailLayoutValidator = new MasterDetailWWLayoutValidator();

		public static MasterDetailWWLayoutValidator GetInstance()
		{
			return _masterDetailLayoutValidator;
		}

		// Don't allow instantiate outside the class.
		protected MasterDetailWWLayoutValidator()
		{

			// The gxTextBlock and TABLE entries match on id. The gxWebComponent entry uses the
			// constructor taking an attribute name, so its query is
			// .//gxWebComponent[@ControlName="TwoPaneComponent"].
			_atomicItems.Add(new ControlToFindInLayout("gxTextBlock", "TwoPaneNoItemSelected", "TextBlock", false)); 
			_atomicItems.Add(new ControlToFindInLayout("gxTextBlock", "TwoPaneMoreInformation", "TextBlock", false));
			_atomicItems.Add(new ControlToFindInLayout("gxTextBlock", "TwoPaneTitle", "TextBlock", false));
			_atomicItems.Add(new ControlToFindInLayout("gxWebComponent", "TwoPaneComponent", "WebComponent", "ControlName"));
			_atomicItems.Add(new ControlToFindInLayout("TABLE", "TwoPaneNoItemSelectedContainer", "Table", false));

			// As a container, this table must exist and must not hold any atomic item or any other
			// listed container.
			_containerItems.Add(new ControlToFindInLayout("TABLE", "TwoPaneActionsContainer", "Table", false));
		}
		#endregion
		protected override bool ValidateLayoutRelated2(WebPanel webPanel, System.Xml.XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
		{
			ControlToFindInLayout TwoPaneNoItemSelectedContainer = new ControlToFindInLayout("TABLE","TwoPaneNoItemSelectedContainer","Table", false);

			XmlNode xmlTwoPaneNoItemSelectedContainer = xmlDocumentWebForm.SelectSingleNode(TwoPaneNoItemSelectedContainer.XPath());
			// The containment rule applies only when the table exists. A missing table is not
			// reported by this method.
			if (xmlTwoPaneNoItemSelectedContainer!= null)
			{
				ControlToFindInLayout TwoPaneNoItemSelected = new ControlToFindInLayout("gxTextBlock", "TwoPaneNoItemSelected", "TextBlock", false);
				// The query runs on the table node, so a textblock elsewhere in the layout does
				// not satisfy it.
				if (xmlTwoPaneNoItemSelectedContainer.SelectSingleNode(TwoPaneNoItemSelected.XPath()) == null)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorMustBeChild, webPanel.Name, TwoPaneNoItemSelected.FriendlyToString(), TwoPaneNoItemSelectedContainer.FriendlyToString())));
					return false;
				}
			}
			return true;
		}
	}
}
