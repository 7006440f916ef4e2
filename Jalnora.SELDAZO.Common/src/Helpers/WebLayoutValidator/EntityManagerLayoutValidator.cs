/*
 * Supplies the section divs that an entity manager layout must contain, with no atomic controls.
 * The base Validate then reports each missing div, and each listed div found nested inside another
 * listed div.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
	internal class EntityManagerLayoutValidator : BaseLayoutValidator
	{
		#region Singleton Implementation
		private static EntityManagerLayoutValidator _EntityManagerLayoutValidator = null;
		public static EntityManagerLayoutValidator GetInstance()
		{
			if (_EntityManagerLayoutValidator == null)
			{
				return new EntityManagerLayoutValidator();
			}
			else
			{
				return _EntityManagerLayoutValidator;
			}
		}
		protected EntityManagerLayoutValidator()
		{
			_atomicItems = new List<ControlToFindInLayout>();
			// Each entry matches a DIV by its id attribute. The base check searches every found
			// container for the other containers, so no two of these may be nested in the layout.
			_containerItems = new List<ControlToFindInLayout> 
                { 
                    ControlToFindHtmlDiv("K2BSectionPgmDescriptionContainer"),
					ControlToFindHtmlDiv("K2BSectionFirstRowFixedDataContainer"),
				    ControlToFindHtmlDiv("K2BSectionBottomFixedDataContainer"),
				    ControlToFindHtmlDiv("K2BSectionBackToWorkWithContainer"),
				    ControlToFindHtmlDiv("K2BSectionTabbedViewContainer"),
                    /*Containers*/ 
                    ControlToFindHtmlDiv("K2BSectionFormSectionTopContainer"), 
				    ControlToFindHtmlDiv("K2BSectionFormSectionBottomContainer"), 
				    ControlToFindHtmlDiv("K2BSectionFormSectionLeftContainer"), 
				    ControlToFindHtmlDiv("K2BSectionFormSectionRightContainer"), 
                    ControlToFindHtmlDiv("K2BSectionHiddenItemsContainer")
                };
		}
		#endregion
	}
}
