/*
 * Extends the checks of SubWwLayoutValidator with two-pane controls. It appends required controls
 * and one container to the inherited lists. Its ValidateLayoutRelated2 override requires the
 * no-item-selected textblock to sit inside its table.
 */
namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
	internal class MasterDetailSubWWLayoutValidator : SubWwLayoutValidator
	{
		#region Singleton
		/// <summary>
		/// Created once, when the type is initialized; GetInstance always returns this object.
		/// </summary>
		private static readonly MasterDetailSubWWLayoutValidator _masterDetailLayoutValidator = new MasterDetailSubWWLayoutValidator();

		public static MasterDetailSubWWLayoutValidator GetInstance()
		{
			return _masterDetailLayoutValidator;
		}

		// Don't allow instantiate outside the class.
		protected MasterDetailSubWWLayoutValidator()
		{
			// These entries are matched by id, except the web component. Its string-argument
			// constructor makes it match on a ControlName attribute. XPath names are
			// case-sensitive, so ControlName and controlName differ.
			_atomicItems.Add(new ControlToFindInLayout("gxTextBlock", "TwoPaneNoItemSelected", "TextBlock", false)); 
			_atomicItems.Add(new ControlToFindInLayout("gxTextBlock", "TwoPaneMoreInformation", "TextBlock", false));
			_atomicItems.Add(new ControlToFindInLayout("gxTextBlock", "TwoPaneTitle", "TextBlock", false));
			_atomicItems.Add(new ControlToFindInLayout("gxWebComponent", "TwoPaneComponent", "WebComponent", "ControlName"));
			_atomicItems.Add(new ControlToFindInLayout("TABLE", "TwoPaneNoItemSelectedContainer", "Table", false));

			// Listing this table as a container also means that none of the atomic items above may
			// be found inside it.
			_containerItems.Add(new ControlToFindInLayout("TABLE", "TwoPaneActionsContainer", "Table", false));
		}
		#endregion

		protected override bool ValidateLayoutRelated2(Artech.Genexus.Common.Objects.WebPanel webPanel, System.Xml.XmlDocument xmlDocumentWebForm, Artech.Common.Diagnostics.OutputMessages outputMessages)
		{
			ControlToFindInLayout TwoPaneNoItemSelectedContainer = new ControlToFindInLayout("TABLE", "TwoPaneNoItemSelectedContainer", "Table", false);
			System.Xml.XmlNode xmlTwoPaneNoItemSelectedContainer = xmlDocumentWebForm.SelectSingleNode(TwoPaneNoItemSelectedContainer.XPath());
			// When the table is missing, nothing is reported here, because the atomic list above
			// already requires it.
			if (xmlTwoPaneNoItemSelectedContainer != null)
			{
				ControlToFindInLayout TwoPaneNoItemSelected = new ControlToFindInLayout("gxTextBlock", "TwoPaneNoItemSelected", "TextBlock", false);
				if (xmlTwoPaneNoItemSelectedContainer.SelectSingleNode(TwoPaneNoItemSelected.XPath()) == null)
				{
					outputMessages.Add(new Artech.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutValidationErrorMustBeChild, webPanel.Name, TwoPaneNoItemSelected.FriendlyToString(), TwoPaneNoItemSelectedContainer.FriendlyToString())));
					return false;
				}
			}
			return true;
		}
	}
}
