/*
 * Classic work-with layout helper. Its rules layout lookup searches WorkWithRulesLayouts by layout
 * key. In ReplaceSecondChildContent it builds the program-description, first-row fixed-data and
 * bottom fixed-data HTML and adds each to its K2BSection container. HasBottomFixedData and
 * HasFirstRowFixedData decide from the element's fixed data whether each section has content. The
 * sections array gives the container ids in the order documented above it, and a protected
 * constructor with GetInstance keeps a single shared instance.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Jalnora.SELDAZO.Common;
using System.Xml;
using System.Xml.XPath;

using LanviRa.Resources;
namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    public class WorkWithObjectLayoutHelper : GridObjectObjectLayoutHelper
    {
        #region Singleton
        private static WorkWithObjectLayoutHelper _workWithObjectLayoutHelper;

        /// <summary>
        /// Container ids for each layout section; the three last ones are also the ids targeted by
        /// ReplaceSecondChildContent.
        /// </summary>
        public const string ActionsLeftSection                  = "K2BSectionActionsLeftContainer";
        public const string ActionsRightSection                 = "K2BSectionActionsRightContainer";
        public const string ActionsTopSection                   = "K2BSectionActionsTopContainer";
        public const string ActionsBottomSection                = "K2BSectionActionsBottomContainer";
        public const string FormSectionTopSection               = "K2BSectionFormSectionTopContainer";
        public const string FormSectionBottomSection            = "K2BSectionFormSectionBottomContainer";
        public const string FormSectionRightSection             = "K2BSectionFormSectionRightContainer";
        public const string FormSectionLeftSection              = "K2BSectionFormSectionLeftContainer";
        public const string HiddenItemsSection                  = "K2BSectionHiddenItemsContainer";
        public const string ErrorViewerSection                  = "K2BSectionErrorViewerContainer";
        public const string GridSection                         = "K2BSectionGridContainer";
        public const string FiltersSection                      = "K2BSectionFiltersContainer";
        public const string OrderBySection                      = "K2BSectionOrderedByContainer";
        public const string PagingPageCountSection              = "K2BSectionPagingPageCountContainer";
        public const string PagingRightSection                  = "K2BSectionPagingRightContainer";
        public const string PagingLeftSection                   = "K2BSectionPagingLeftContainer";
        public const string PgmDescriptionSection               = "K2BSectionPgmDescriptionContainer";
        public const string FirstRowFixedDataSection            = "K2BSectionFirstRowFixedDataContainer";
        public const string BottomFixedDataSection              = "K2BSectionBottomFixedDataContainer";

        /// <summary>
        /// Order of the elements in the array is: Bottom fixed data - First row fixed data - Pgm description - Paging footer(... <<<< 1 2 3 4 >>>>...) - Order by - Filters - Grid - Error viewer - Actions Top - Actions Bottom - Actions left - Actions right - Form section top - Form section bottom - Form section right - Form section left - Hidden section
        /// </summary>
        public static readonly string[] sections = new string[] { BottomFixedDataSection, FirstRowFixedDataSection, PgmDescriptionSection, PagingLeftSection, PagingRightSection, PagingPageCountSection, OrderBySection, FiltersSection, GridSection, ErrorViewerSection, ActionsTopSection, ActionsBottomSection, ActionsLeftSection, ActionsRightSection, FormSectionTopSection, FormSectionBottomSection, FormSectionRightSection, FormSectionLeftSection, HiddenItemsSection };
        /// <summary>
        /// Protected so that instances come from GetInstance or from subclasses such as the
        /// two-pane helper.
        /// </summary>
        protected WorkWithObjectLayoutHelper()
        {
        }

        public static WorkWithObjectLayoutHelper GetInstance()
        {
            if (_workWithObjectLayoutHelper == null)
            {
                _workWithObjectLayoutHelper = new WorkWithObjectLayoutHelper();
            }
            return _workWithObjectLayoutHelper;
        }
		#endregion

		#region Public Methods
		
		/// <summary>
		/// Returns the first entry whose LayoutObject key equals the layout's key, or null when
		/// nothing matches. An entry with a null LayoutObject throws as soon as the loop reaches
		/// it, even if a later entry would match.
		/// </summary>
		public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
		{
			foreach (SettingsWorkWithRulesLayoutElement item in (instance as GarroTixInstance).Settings.Layout.WorkWithRulesLayouts)
			{
				if (item.LayoutObject == null)
				{
				    throw new PatternApplicationException(Messages.WWLayoutObjectNotFoundExceptionMessage);
				}
				if (layout.Layout.Key == item.LayoutObject.Key)
				{
					return item;
				}
			}

			return null;
		}

        /// <summary>
        /// Builds each section's HTML string and passes it to AddXmlNode. Each call has a lowercase
        /// div selector and an uppercase DIV selector, because XPath compares element names
        /// case-sensitively. The ids equal PgmDescriptionSection, FirstRowFixedDataSection and
        /// BottomFixedDataSection.
        /// </summary>
        protected override void ReplaceSecondChildContent(GarroTixInstance esInstance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, WebPanel layoutObject)
        {
            WorkWithObject workWithObject = replaceWebFormObject as WorkWithObject;

            AddXmlNode(xmlDocumentForm, @"//div[@id=""K2BSectionPgmDescriptionContainer""]", @"//DIV[@id=""K2BSectionPgmDescriptionContainer""]", PgmDescriptionContent(esInstance, workWithObject), layoutObject);
            AddXmlNode(xmlDocumentForm, @"//div[@id=""K2BSectionFirstRowFixedDataContainer""]", @"//DIV[@id=""K2BSectionFirstRowFixedDataContainer""]", FirstRowFixedDataContent(workWithObject), layoutObject);
            AddXmlNode(xmlDocumentForm, @"//div[@id=""K2BSectionBottomFixedDataContainer""]", @"//DIV[@id=""K2BSectionBottomFixedDataContainer""]", BottomFixedDataContent(workWithObject), layoutObject);
        }

        /// <summary>
        /// True only when fixed data exists and GetRemovingFirstRow returns at least one item.
        /// </summary>
        public override bool HasBottomFixedData(IReplaceObjectLayoutObject baseAllObject)
        {
            WorkWithObject workWithObject = baseAllObject as WorkWithObject;
            return (workWithObject.WorkWithElement.FixedData != null) && (workWithObject.WorkWithElement.FixedData.GetRemovingFirstRow().Count > 0);
        }

        /// <summary>
        /// True when fixed data exists and GetRemovingFirstRow returns fewer items than the
        /// attribute list holds. For example, with 5 attributes and 3 returned, both checks are
        /// true; with 5 returned, only bottom data is reported; with 2 attributes and 0 returned,
        /// only the first row is reported.
        /// </summary>
        public override bool HasFirstRowFixedData(IReplaceObjectLayoutObject baseAllObject)
        {
            WorkWithObject workWithObject = baseAllObject as WorkWithObject;
            return (workWithObject.WorkWithElement.FixedData != null) && (workWithObject.WorkWithElement.FixedData.GetRemovingFirstRow().Count < workWithObject.WorkWithElement.FixedData.Attributes.Items.Count);
        }

        /// <summary>
        /// Returns the textblock markup as a plain string, with the theme's work-with title setting
        /// and the element's description; parsing is left to AddXmlNode.
        /// </summary>
        private string PgmDescriptionContent(GarroTixInstance esInstance, WorkWithObject workWithObject)
        {
            return WebForm.TextBlock("PgmDescriptorTextBlock", esInstance.Settings.Theme.WorkWith.Title, workWithObject.WorkWithElement.Description);
        }
        private string FirstRowFixedDataContent(WorkWithObject workWithObject)
        {
            if (workWithObject.WorkWithElement.FixedData != null)
            {
                return workWithObject.WorkWithElement.FixedData.ToHtmlFirstRow(true, "_FixedDataWW");
            }
            // Without fixed data the section gets an empty string, not null.
            return string.Empty;
        }
        private string BottomFixedDataContent(WorkWithObject workWithObject)
        {
            if (workWithObject.WorkWithElement.FixedData != null)
            {
                // Uses the same "_FixedDataWW" argument as the first-row conversion; an empty
                // string is returned when there is no fixed data.
                return workWithObject.WorkWithElement.FixedData.ToHtml(AttAsVarItemInForm.GetAttAsVarItemInForm("_FixedDataWW"));
            }
            return string.Empty;
        }
		#endregion
    }
}
