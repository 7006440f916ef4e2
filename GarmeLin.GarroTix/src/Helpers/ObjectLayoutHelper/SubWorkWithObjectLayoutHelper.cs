/*
 * Classic sub work-with layout helper. Its rules layout lookup matches the layout object's key
 * against the instance's SubWorkWithRulesLayouts, and it publishes the K2BSection container ids
 * that its layouts use. The sections array lists those ids in a fixed order. A protected
 * constructor and GetInstance keep creation to this class and its subclasses, with one lazily
 * built shared instance.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Jalnora.SELDAZO.Common;
using System.Xml.XPath;

using LanviRa.Resources;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    public class SubWorkWithObjectLayoutHelper : GridObjectObjectLayoutHelper
    {

        #region Singleton
        private static SubWorkWithObjectLayoutHelper _subWorkWithWebFormHelper;

        /// <summary>
        /// Each constant is a container element id; the order in which they are processed comes
        /// from the sections array, not from the order declared here.
        /// </summary>
        public const string ActionsLeftSection          = "K2BSectionActionsLeftContainer";
        public const string ActionsRightSection         = "K2BSectionActionsRightContainer";
        public const string ActionsTopSection           = "K2BSectionActionsTopContainer";
        public const string ActionsBottomSection        = "K2BSectionActionsBottomContainer";
        public const string FormSectionTopSection       = "K2BSectionFormSectionTopContainer";
        public const string FormSectionBottomSection    = "K2BSectionFormSectionBottomContainer";
        public const string FormSectionRightSection     = "K2BSectionFormSectionRightContainer";
        public const string FormSectionLeftSection      = "K2BSectionFormSectionLeftContainer";
        public const string HiddenItemsSection          = "K2BSectionHiddenItemsContainer";
        public const string ErrorViewerSection          = "K2BSectionErrorViewerContainer";
        public const string GridSection                 = "K2BSectionGridContainer";
        public const string FiltersSection              = "K2BSectionFiltersContainer";
        public const string OrderBySection              = "K2BSectionOrderedByContainer";
        public const string PagingPageCountSection      = "K2BSectionPagingPageCountContainer";
        public const string PagingRightSection          = "K2BSectionPagingRightContainer";
        public const string PagingLeftSection           = "K2BSectionPagingLeftContainer";

        /// <summary>
        /// Order of the elements in the array is: Paging footer(... <<<< 1 2 3 4 >>>>...) - Order by - Filters - Grid - Error viewer - Actions Top - Actions Bottom - Actions left - Actions right - Form section top - Form section bottom - Form section right - Form section left - Hidden section
        /// </summary>
        public static readonly string[] sections = new string[] { PagingLeftSection, PagingRightSection, PagingPageCountSection, OrderBySection, FiltersSection, GridSection, ErrorViewerSection, ActionsTopSection, ActionsBottomSection, ActionsLeftSection, ActionsRightSection, FormSectionTopSection, FormSectionBottomSection, FormSectionRightSection, FormSectionLeftSection, HiddenItemsSection };
        /// <summary>
        /// Protected, so outside code obtains the object through GetInstance while subclasses can
        /// still construct themselves.
        /// </summary>
        protected SubWorkWithObjectLayoutHelper()
        {
        }

        public static SubWorkWithObjectLayoutHelper GetInstance()
        {
            if (_subWorkWithWebFormHelper == null)
            {
                _subWorkWithWebFormHelper = new SubWorkWithObjectLayoutHelper();
            }
            return _subWorkWithWebFormHelper;
        }
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Walks the settings entries in order and returns the first whose LayoutObject key equals
        /// the layout's key, or null if none matches or the list is empty. An entry with a null
        /// LayoutObject throws as soon as it is reached. For example, with entries [A, null, B] and
        /// layout B, the lookup throws at the second entry before B is checked.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            // The cast assumes a GarroTixInstance; any other instance type makes the cast null and
            // the Settings access throw.
            foreach (SettingsSubWorkWithRulesLayoutElement item in (instance as GarroTixInstance).Settings.Layout.SubWorkWithRulesLayouts)
            {
                if (item.LayoutObject == null)
                {
                    throw new PatternApplicationException(Messages.SubWWLayoutObjectNotFoundExceptionMessage);
                }
                if (layout.Layout.Key == item.LayoutObject.Key)
                {
                    return item;
                }
            }

            return null;
        }
        #endregion
    }
}
