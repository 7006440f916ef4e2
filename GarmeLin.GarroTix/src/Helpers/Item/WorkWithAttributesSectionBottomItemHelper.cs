/*
 * Each call finds the GarroTixInstance that owns the item or element passed in and returns one
 * theme class name from its WorkWith settings, so one shared helper serves items of any instance.
 * Callers get the object through getInstance and may then call the Standard* members in any order,
 * since none of them keeps state between calls. Only the description member chooses between two
 * results, adding a suffix for stacked labels. The Required* members throw instead of returning a
 * name.
 */
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Resources;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Helpers.Item
{
    /// <summary>
    /// Theme-class provider for the bottom attributes section of WorkWith screens; names come from
    /// Settings.Theme.WorkWith.
    /// </summary>
    public class WorkWithAttributesSectionBottomItemHelper : ITabularSectionThemeHelper
    {
        /// <summary>
        /// Lazily created shared instance; first-use creation is not thread-safe.
        /// </summary>
        private static WorkWithAttributesSectionBottomItemHelper _itemHelper = null;

        /// <summary>
        /// Empty because the class has no instance fields; every answer is read from the argument
        /// passed to each member.
        /// </summary>
        private WorkWithAttributesSectionBottomItemHelper()
        {

        }

        /// <summary>
        /// Returns the shared helper; the private constructor forbids direct creation.
        /// </summary>
        public static WorkWithAttributesSectionBottomItemHelper getInstance()
        {
            // Two threads that both see null each build and store an object, and the last store
            // wins; results match either way, since no instance carries data.
            if (_itemHelper == null)
            {
                _itemHelper = new WorkWithAttributesSectionBottomItemHelper();
            }

            // After the first call, every later call returns the same stored reference.
            return _itemHelper;
        }

        /// <summary>
        /// Worked example with a hypothetical setting value "Desc": a relative-position item whose
        /// DescriptionLayout() is Top, under WebFormDefaults "Previous versions compatible", gets
        /// "Desc_Block"; the same item under any other WebFormDefaults value gets "Desc". The flag
        /// line runs before the type test, so it must succeed even for items that end on the plain
        /// path.
        /// </summary>
        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // True only for the exact WebFormDefaults value "Previous versions compatible"; the
            // cast fails for items whose owner is not a GarroTixInstance.
            bool newWebPanel = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";

            // "_Block" is added only for relative-position items with Block description layout
            // while the flag holds; otherwise the base class is returned unchanged.
            if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top && newWebPanel)
            {
                // Reached only when DescriptionLayout() returns DescriptionLayoutValue.Top; if the
                // setting is null, string concatenation gives just "_Block".
                return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionBottomDescription + "_Block";
            }

            // Items that do not implement IElementRelativePositionItem end here, as do Top-layout
            // items while the flag is false.
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionBottomDescription;
        }

        /// <summary>
        /// An item that is not an IK2BInstanceElement makes the as-cast give null, and the chained
        /// access then throws NullReferenceException; the same holds for every item-based member
        /// below.
        /// </summary>
        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // One value class for every attribute in the section; parameters are not read.
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionBottomAttribute;
        }

        /// <summary>
        /// Neither the item's type nor its layout is examined, so every item of one instance gets
        /// the same container class.
        /// </summary>
        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // The container uses the NoSkipItems table variant for the bottom section.
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.TableAttributesSectionBottomNoSkipItems;
        }

        /// <summary>
        /// Left and right texts read separate settings, so either side can be restyled without
        /// touching the other.
        /// </summary>
        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionBottomLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionBottomRightText;
        }

        /// <summary>
        /// The element is used as given; a null element throws NullReferenceException at the
        /// GetInstance call, as in every element-based member below.
        /// </summary>
        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionBottomGroup;
        }

        /// <summary>
        /// The separator members read settings named with AttributesSection rather than the
        /// AttributesSectionBottom prefix used by the value, text and group classes above.
        /// </summary>
        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorAttributesSectionSection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorAttributesSectionTitle;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.SectionAttributesSectionTabularSectionComponent;
        }

        /// <summary>
        /// Collapse members come in open/close pairs for the title, the content and the section,
        /// and each member of a pair reads its own setting.
        /// </summary>
        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseOpenAttributesSectionTitle ;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseCloseAttributesSectionTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseContentOpenAttributesSection;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseContentCloseAttributesSection;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseOpenAttributesSectionSection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseCloseAttributesSectionSection;
        }

        #region ITabularSectionThemeHelper Members - Not Need It

        /// <summary>
        /// Present only for interface completeness; each Required* call throws
        /// PatternApplicationException.
        /// </summary>
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // The exception is created at call time with the text from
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
