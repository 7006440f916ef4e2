/*
 * Holds the shared section list for grid-based layouts and adds two warning checks before handing
 * off to ValidateLayoutRelated2, a further hook for subclasses. The class is abstract, so a
 * subclass supplies the instance. The lists are built here, and a subclass constructor body runs
 * after this one, so it can add to them.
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
	internal abstract class GridLayoutValidator : BaseLayoutValidator
	{

		public GridLayoutValidator()
		{
			_atomicItems = new List<ControlToFindInLayout>();
			// All entries are DIVs matched by id. Each must exist, and none may appear inside
			// another. For example, a filters div placed within the grid container div is reported
			// as an error.
			_containerItems = new List<ControlToFindInLayout> 
                    { 
                        /*Error viewer*/ 
                        ControlToFindHtmlDiv("K2BSectionErrorViewerContainer"),
					    /*Grid Container*/
                        ControlToFindHtmlDiv("K2BSectionGridContainer"),
					    /*Grid Header*/
                        ControlToFindHtmlDiv("K2BSectionFiltersContainer"),
                        ControlToFindHtmlDiv("K2BSectionOrderedByContainer"),
					    /*Pager*/
                        ControlToFindHtmlDiv("K2BSectionPagingPageCountContainer"),
                        ControlToFindHtmlDiv("K2BSectionPagingRightContainer"),
                        ControlToFindHtmlDiv("K2BSectionPagingLeftContainer"),
                        ControlToFindHtmlDiv("K2BSectionHiddenItemsContainer"),
					    /*Top actions*/ 
                        ControlToFindHtmlDiv("K2BSectionActionsLeftContainer"), 
				        ControlToFindHtmlDiv("K2BSectionActionsTopContainer"),   
				        ControlToFindHtmlDiv("K2BSectionActionsRightContainer"),  
				        ControlToFindHtmlDiv("K2BSectionActionsBottomContainer"),
					    /*Two panes*/ 
                        ControlToFindHtmlDiv("K2BSectionFormSectionTopContainer"), 
				        ControlToFindHtmlDiv("K2BSectionFormSectionBottomContainer"), 
				        ControlToFindHtmlDiv("K2BSectionFormSectionLeftContainer"), 
				        ControlToFindHtmlDiv("K2BSectionFormSectionRightContainer")
                    };
		}
		protected override bool ValidateLayoutRelated(WebPanel webPanel, System.Xml.XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
		{
			// The runtime columns manager div is optional. If it is missing, only a Warning is
			// added and the result does not change.
			ControlToFindInLayout oRequiredOptionalRuntimeColumnsManager = ControlToFindHtmlDiv("K2BSectionRuntimeColumnsManagerContainer");
			if (xmlDocumentWebForm.SelectSingleNode(oRequiredOptionalRuntimeColumnsManager.XPath()) == null)
			{
				outputMessages.Add(new OutputError(string.Format(Messages.ControlNotFoundInLayoutValidationWarning, webPanel.Name, oRequiredOptionalRuntimeColumnsManager.FriendlyToString()), MessageLevel.Warning));
			}
			// This is the same optional check as above, except that the warning carries a help
			// position.
			ControlToFindInLayout oRequiredOptionalMessageBox = ControlToFindHtmlDiv("K2BSection_ConditionalConfirm");
			if (xmlDocumentWebForm.SelectSingleNode(oRequiredOptionalMessageBox.XPath()) == null)
			{
				outputMessages.Add(new OutputError(string.Format(Messages.ControlNotFoundInLayoutValidationWarning, webPanel.Name, oRequiredOptionalMessageBox.FriendlyToString()), MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20957", Messages.HowToSolveThisProblem)));
			}
			// The result here is whatever the hook returns, so only a subclass override can make
			// this step fail.
			return ValidateLayoutRelated2(webPanel, xmlDocumentWebForm, outputMessages);
		}
		/// <summary>
		/// The default hook adds no checks, so a grid layout passes once the shared checks do.
		/// </summary>
		protected virtual bool ValidateLayoutRelated2(WebPanel webPanel, System.Xml.XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
		{ 
			return true; ;
		}

	}
}
