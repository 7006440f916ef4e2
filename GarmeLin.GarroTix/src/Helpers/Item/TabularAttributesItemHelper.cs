/*
 * Maps items of a tabular attribute section to theme class names. Callers share one helper object
 * obtained through getInstance, and every method resolves the item's GarroTixInstance and returns
 * one entry from its general theme settings. Editing a theme entry therefore changes every grid
 * that asks for it. Only the description class depends on the item: it gains a "_Block" suffix
 * when the description sits on top in a compatible web form. The three required-field members
 * throw instead of returning a class.
 */
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Resources;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Helpers.Item
{
    /// <summary>
    /// Theme-class provider for general tabular attribute grids; every name comes from
    /// Settings.Theme.General of the item's GarroTixInstance.
    /// </summary>
    public class TabularAttributesItemHelper: ITabularSectionThemeHelper
    {
        /// <summary>
        /// Holds the shared helper; it stays null until the first getInstance call and is reused
        /// afterward, since nothing here resets it.
        /// </summary>
        private static TabularAttributesItemHelper _itemHelper = null;

        /// <summary>
        /// Private so that getInstance is the only way to obtain the helper; it keeps no per-item
        /// state, because every method reads from the item or element it is passed.
        /// </summary>
        private TabularAttributesItemHelper()
        {

        }

        /// <summary>
        /// Creates the helper on the first call and returns that same object on every later call.
        /// </summary>
        public static TabularAttributesItemHelper getInstance()
        {
            if (_itemHelper == null)
            {
                _itemHelper = new TabularAttributesItemHelper();
            }

            return _itemHelper;
        }
        
        /// <summary>
        /// Both outcomes start from the same TabularAttributeDescription setting, either unchanged
        /// or with a suffix appended; the parameters dictionary is not read.
        /// </summary>
        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // The flag is true only when WebFormDefaults equals "Previous versions compatible"
            // exactly; any other value, including null, leaves it false. The cast throws if the
            // item is not an IK2BInstanceElement or its Instance is not a
            // GarroTixInstance.
            bool newWebPanel = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";

            // All three conditions are needed for the suffix: the item supports relative
            // positioning, its description layout is Top, and the flag above is true. For example,
            // with TabularAttributeDescription set to Attr, a top description in such an instance
            // yields Attr_Block, while a left description yields Attr. The type test comes first,
            // so DescriptionLayout is only called on items that implement it.
            if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top && newWebPanel)
            {
                return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.General.TabularAttributeDescription + "_Block";
            }

            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.General.TabularAttributeDescription;

        }


        /// <summary>
        /// Ignores both the parameters and the item's data type, so every tabular attribute gets
        /// the same class, unlike WorkWithFilterItemHelper, which picks a class for date and
        /// datetime items.
        /// </summary>
        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.General.Attribute;
        }

        /// <summary>
        /// No member from here on makes a decision: each resolves the GarroTixInstance and returns
        /// one Settings.Theme.General entry as it stands, so an unset entry reaches the caller as
        /// null.
        /// </summary>
        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.General.TableAttributeContainer;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.General.TabularLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.General.TabularRightText;
        }

        /// <summary>
        /// Group and line-separator members take the element directly, so they need no cast from an
        /// item interface.
        /// </summary>
        public string GroupThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.TabularGroup;
        }

        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorTabularSection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorTabularTitle;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.SectionAttributesSectionTabularSectionComponent;
        }

        /// <summary>
        /// The collapsible title, content and section each read separate open and close settings,
        /// so changing the class for one state leaves the other state untouched.
        /// </summary>
        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseOpenAttributesSectionTitle;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseCloseAttributesSectionTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseContentOpenTabular;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseContentCloseTabular;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseOpenTabularSection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseCloseTabularSection;
        }

        #region ITabularSectionThemeHelper Members - Not Need It

        /// <summary>
        /// These members exist only to satisfy the interface. Each fails with a
        /// PatternApplicationException carrying the invalid-invocation message, so callers must not
        /// request required-field classes from this helper.
        /// </summary>
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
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
