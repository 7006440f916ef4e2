/*
 * Returns theme class names for the fixed data area of WorkWith screens, each read from the
 * WorkWith settings of the GarroTixInstance that owns the item or element passed in. Callers reach
 * the one shared object through getInstance and can call the Standard* members in any order, since
 * nothing is stored between calls. The description member alone picks between two results, the
 * other Standard* members each return a single setting, and the Required* members throw rather
 * than return.
 */
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Resources;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Helpers.Item
{
    /// <summary>
    /// Theme-class provider for fixed data areas of WorkWith screens; names come from
    /// Settings.Theme.WorkWith.
    /// </summary>
    public class WorkWithFixedDataItemHelper : ITabularSectionThemeHelper
    {
        /// <summary>
        /// Lazily created shared instance; creation is not synchronized between threads.
        /// </summary>
        private static WorkWithFixedDataItemHelper _itemHelper = null;

        /// <summary>
        /// Nothing to set up: the class has no instance fields.
        /// </summary>
        private WorkWithFixedDataItemHelper()
        {

        }

        /// <summary>
        /// Only access point, since the constructor is private.
        /// </summary>
        public static WorkWithFixedDataItemHelper getInstance()
        {
            // Concurrent first calls may each build an object; whichever is stored last is kept,
            // and all behave alike because none holds data.
            if (_itemHelper == null)
            {
                _itemHelper = new WorkWithFixedDataItemHelper();
            }

            // The stored reference is returned unchanged on every later call.
            return _itemHelper;
        }


        /// <summary>
        /// Example with a hypothetical setting value "Fix": an IElementRelativePositionItem whose
        /// DescriptionLayout() is Top, with WebFormDefaults exactly "Previous versions compatible",
        /// yields "Fix_Block"; with WebFormDefaults null or different it yields "Fix". The flag
        /// reads Instance, while the returns use GetInstance&lt;GarroTixInstance&gt;().
        /// </summary>
        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // True only for the exact WebFormDefaults text "Previous versions compatible"; a
            // non-GarroTixInstance owner makes this line throw.
            bool newWebPanel = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";

            // Appends "_Block" to the bottom description class only for relative-position items
            // laid out as Block and when the flag is set, so stacked labels can be styled apart.
            if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top && newWebPanel)
            {
                // Taken only when DescriptionLayout() equals DescriptionLayoutValue.Top; a null
                // setting here concatenates to "_Block".
                return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.FixedDataBottomDescription + "_Block";
            }

            // Items that are not relative-position, other layouts and a false flag all return the
            // plain class.
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.FixedDataBottomDescription;
        }

        /// <summary>
        /// The as-cast gives null for items that are not IK2BInstanceElement, so the chained access
        /// throws NullReferenceException; every item-based member here shares that precondition.
        /// </summary>
        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // The parameters argument is not consulted; the class is the same for every item.
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributeInBottomFixedData;
        }

        /// <summary>
        /// The item's type and layout play no part, so one container class applies per instance.
        /// </summary>
        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // The container class is the fixed-data table variant named NoSkipItems.
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.TableFixedDataNoSkipItems;
        }

        /// <summary>
        /// A null element throws NullReferenceException at GetInstance, as in every element-based
        /// member of this class.
        /// </summary>
        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.FixedDataGroup;
        }

        /// <summary>
        /// Description, left text and right text all use the FixedDataBottom prefix, whereas the
        /// value class is AttributeInBottomFixedData.
        /// </summary>
        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.WorkWith.FixedDataBottomLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.FixedDataBottomRightText;
        }

        /// <summary>
        /// The separator members use the FixedData prefix without Bottom.
        /// </summary>
        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorFixedDataSection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorFixedDataTitle;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.SectionFixedDataTabularSectionComponent;
        }

        /// <summary>
        /// Collapse members come as open and close pairs for the title, the content and the
        /// section, and each pair reads two distinct settings.
        /// </summary>
        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseOpenFixedDataTitle;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseCloseFixedDataTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseContentOpenFixedData;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseContentCloseFixedData;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseOpenFixedDataSection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseCloseFixedDataSection;
        }
        #region ITabularSectionThemeHelper Members - Not Need It

        /// <summary>
        /// Kept to complete the interface; any call throws PatternApplicationException.
        /// </summary>
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Built on each call with the resource text
            // Messages.InvalidInvocationExceptionMessage.
            throw new Artech.Packages.Patterns.PatternApplicationException(Messages.InvalidInvocationExceptionMessage); // No capaz de invocarse 
        }

        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new Artech.Packages.Patterns.PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new Artech.Packages.Patterns.PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        #endregion
    }
}
