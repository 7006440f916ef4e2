/*
 * Gives theme class names for items in a prompt's top attributes section. Each name is read from
 * the Prompt part of the theme settings of the RaltaVioInstance that the item belongs to.
 * getInstance creates one shared object on first use. The object keeps no state of its own, so
 * each answer comes only from the item or element passed in. Description classes get a "_Block"
 * suffix when three conditions hold, as set out in StandardDescriptionThemeClass. The three
 * Required methods throw PatternApplicationException, so callers must not ask this helper for
 * required-field classes.
 */
using System.Collections.Generic;
using Artech.Common.Framework.Commands;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns;
using LanviRa.Resources;
using Artech.Genexus.Common;


namespace GarmeLin.RaltaVio.Helpers.Item
{
    public class PromptAttributesSectionTopItemHelper : ITabularSectionThemeHelper
    {
        /// <summary>
        /// Shared instance; it stays null until the first getInstance call creates it.
        /// </summary>
        private static PromptAttributesSectionTopItemHelper _itemHelper;
        /// <summary>
        /// The constructor is private, so getInstance is the only way to obtain this helper.
        /// </summary>
        private PromptAttributesSectionTopItemHelper() { }

        /// <summary>
        /// Creates the object on the first call and returns that same object on every later call.
        /// </summary>
        public static PromptAttributesSectionTopItemHelper getInstance()
        {
            if (_itemHelper == null)
                _itemHelper = new PromptAttributesSectionTopItemHelper();
            return _itemHelper;

        }
        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Assumes the item is an IK2BInstanceElement whose instance is a RaltaVioInstance. A
            // null from either cast throws when WebFormDefaults is read.
            RaltaVioInstance raltaVioInstance = (item as IK2BInstanceElement).Instance as RaltaVioInstance;
            // Exact, case-sensitive string comparison; any other value, including null, gives
            // false.
            bool isPreviousWebFormsDefaults = (raltaVioInstance.WebFormDefaults == "Previous versions compatible");
            // All three tests must pass to get the suffixed class: the item implements
            // IElementRelativePositionItem, its description layout is Top, and the instance uses
            // the previous-versions defaults. The type test comes first, so DescriptionLayout is
            // only called on items that implement it.
            if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top && isPreviousWebFormsDefaults)
            {
                // Appends the suffix to the theme value; for example "X" becomes "X_Block".
                return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributesSectionTopDescription + "_Block";
            }
            // Any other case, such as a layout other than Top or a different WebFormDefaults
            // value, returns the theme class unchanged.
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributesSectionTopDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // The item is cast with as, so an item that is not an IK2BInstanceElement makes this
            // throw NullReferenceException. The same holds for the other IBaseItem methods here.
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributesSectionTopAttribute;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.TableAttributesSectionTop;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributesSectionTopLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributesSectionTopRightText;
        }

        /// <summary>
        /// Takes the instance element directly, so no cast is needed; the methods below work the
        /// same way.
        /// </summary>
        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributesSectionTopGroup;
        }

        /// <summary>
        /// Each line-separator and section method maps to exactly one AttributesSection property of
        /// the Prompt theme.
        /// </summary>
        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorAttributesSectionSection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorAttributesSectionTitle;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.SectionAttributesSectionTabularSectionComponent;
        }

        /// <summary>
        /// The collapse methods come in Open/Close pairs that give separate classes for the
        /// expanded and collapsed states of the title, the content and the section.
        /// </summary>
        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseOpenAttributesSectionTitle;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseCloseAttributesSectionTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseContentOpenAttributesSection;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseContentCloseAttributesSection;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseOpenAttributesSectionSection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseCloseAttributesSectionSection;
        }

        /// <summary>
        /// Required-field classes are not defined for this section. This method and the two after
        /// it throw with the invalid-invocation message.
        /// </summary>
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);

        }

        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);

        }
    }
}
