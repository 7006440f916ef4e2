/*
 * Gives theme class names for items in a prompt's bottom fixed data section. Each name is read
 * from the Prompt theme settings of the item's RaltaVioInstance. getInstance creates one shared
 * object on first use and keeps no other state. The description class gets a "_Block" suffix only
 * for Top layout under the previous-versions web form defaults. The left and right text methods
 * and the Required methods throw PatternApplicationException, so callers must not request those
 * classes here.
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
    public class PromptFixedDataItemHelper : ITabularSectionThemeHelper
    {
        /// <summary>
        /// Shared instance; it stays null until the first getInstance call.
        /// </summary>
        private static PromptFixedDataItemHelper _itemHelper;
        /// <summary>
        /// The constructor is private, so getInstance is the only entry point.
        /// </summary>
        private PromptFixedDataItemHelper() { }

        /// <summary>
        /// Creates the object on the first call and returns the same one afterwards.
        /// </summary>
        public static PromptFixedDataItemHelper getInstance()
        {
            if (_itemHelper == null)
                _itemHelper = new PromptFixedDataItemHelper();
            return _itemHelper;

        }
        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Assumes the item is an IK2BInstanceElement whose instance is a RaltaVioInstance. If
            // either cast gives null, reading WebFormDefaults throws NullReferenceException.
            RaltaVioInstance raltaVioInstance = (item as IK2BInstanceElement).Instance as RaltaVioInstance;
            // Case-sensitive exact match; null or any other setting gives false.
            bool isPreviousWebFormsDefaults = (raltaVioInstance.WebFormDefaults == "Previous versions compatible");
            // All three tests must pass for the suffixed class: the item implements
            // IElementRelativePositionItem, its layout is Top, and the instance uses
            // previous-versions defaults. The type test guards the DescriptionLayout call.
            if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top && isPreviousWebFormsDefaults)
            {
                // For example, a FixedDataBottomDescription of "X" returns "X_Block". In any other
                // case the value is returned unchanged.
                return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.FixedDataBottomDescription + "_Block";
            }
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.FixedDataBottomDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Uses the as-cast, so an item that is not an IK2BInstanceElement throws
            // NullReferenceException here.
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributeInBottomFixedData;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.TableFixedDataNoSkipItems;
        }

        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.FixedDataGroup;
        }

        /// <summary>
        /// Fixed data items have no left or right text class. Both methods throw, unlike the filter
        /// and top attributes helpers, which return theme values.
        /// </summary>
        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            // Each line-separator, section and collapse method below maps to exactly one FixedData
            // property of the Prompt theme.
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorFixedDataSection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorFixedDataTitle;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.SectionFixedDataTabularSectionComponent;
        }

        /// <summary>
        /// Open/Close pairs give separate classes for the expanded and collapsed states of the
        /// title, the content and the section.
        /// </summary>
        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseOpenFixedDataTitle;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseCloseFixedDataTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseContentOpenFixedData;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseContentCloseFixedData;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseOpenFixedDataSection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseCloseFixedDataSection;
        }

        /// <summary>
        /// Required-field classes are not defined for fixed data. This method and the next two
        /// throw with the invalid-invocation message.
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
