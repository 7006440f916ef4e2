/*
 * Validates a general layout. The base checks require each listed section div to exist and not be
 * nested inside another listed one. The ValidateLayoutRelated override then adds warnings for the
 * optional action sections and a conditional-confirm section. It runs only after the atomic and
 * container checks pass, because the base chains its checks with &&.
 */
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{ 
	internal class GeneralLayoutValidator : BaseLayoutValidator
	{
		#region Singleton Implementation
		private static GeneralLayoutValidator _GeneralLayoutValidator = null;
		public static GeneralLayoutValidator GetInstance()
		{
			if (_GeneralLayoutValidator == null)
			{
				return new GeneralLayoutValidator();
			}
			else
			{
				return _GeneralLayoutValidator;
			}
		}
		protected GeneralLayoutValidator()
		{
			_atomicItems = new List<ControlToFindInLayout>(); 
			// An empty atomic list makes the atomic check pass at once, so only these containers
			// are checked. Their order here sets the order of the error messages.
			_containerItems = new List<ControlToFindInLayout> { 
				ControlToFindHtmlDiv("K2BSectionErrorViewerContainer"), 
				ControlToFindHtmlDiv("K2BSectionTrnContainer"), 
				ControlToFindHtmlDiv("K2BSectionActionsBottomContainer"),
				ControlToFindHtmlDiv("K2BSectionFormSectionTopContainer"), 
				ControlToFindHtmlDiv("K2BSectionFormSectionBottomContainer"), 
				ControlToFindHtmlDiv("K2BSectionFormSectionRightContainer"), 
				ControlToFindHtmlDiv("K2BSectionFormSectionLeftContainer"), 
				ControlToFindHtmlDiv("K2BSectionHiddenItemsContainer") 
			}; 
		} 
		protected override bool ValidateLayoutRelated(WebPanel webPanel, System.Xml.XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
		{

			// These three are looked up anywhere in the document, and a missing one only adds a
			// Warning-level message.
			List<ControlToFindInLayout> optionalControlsToFind = new List<ControlToFindInLayout>();
			optionalControlsToFind.Add(ControlToFindHtmlDiv("K2BSectionActionsTopContainer"));
			optionalControlsToFind.Add(ControlToFindHtmlDiv("K2BSectionActionsLeftContainer"));
			optionalControlsToFind.Add(ControlToFindHtmlDiv("K2BSectionActionsRightContainer"));
			foreach (ControlToFindInLayout ctf in optionalControlsToFind)
			{
				if (xmlDocumentWebForm.SelectSingleNode(ctf.XPath()) == null)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.ControlNotFoundInLayoutValidationWarning, webPanel.Name, ctf.FriendlyToString()), MessageLevel.Warning));
				}
			}
			ControlToFindInLayout oRequiredOptionalMessageBox = ControlToFindHtmlDiv("K2BSection_ConditionalConfirm");
			if (xmlDocumentWebForm.SelectSingleNode(oRequiredOptionalMessageBox.XPath()) == null)
			{
				// This warning also carries a UrlPosition with a help caption beside the message
				// text.
				outputMessages.Add(new OutputError(string.Format(Messages.ControlNotFoundInLayoutValidationWarning, webPanel.Name, oRequiredOptionalMessageBox.FriendlyToString()), MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20957", Messages.HowToSolveThisProblem)));
			}

			// Returning true whatever was found lets Validate go on to the variable and method
			// checks, so the warnings above never fail validation.
			return true;
		}
		#endregion
	} 
}
