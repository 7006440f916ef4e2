/*
 * Gives theme class names for filter items on a prompt. Each name is read from the Prompt theme
 * settings of the item's RaltaVioInstance. getInstance creates one shared object on first use and
 * keeps no other state. The attribute class depends on the item's database type: date and datetime
 * items get their own classes. Description classes get a "_Block" suffix only when the description
 * layout is Top and the instance uses the previous-versions web form defaults. The Required
 * methods always throw.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Framework.Commands;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns;
using LanviRa.Resources;
using Artech.Genexus.Common;


namespace GarmeLin.RaltaVio.Helpers.Item
{
    internal class PromptFilterItemHelper : ITabularSectionThemeHelper
    {
        /// <summary>
        /// Shared instance; it stays null until getInstance first runs.
        /// </summary>
        private static PromptFilterItemHelper _itemHelper;
        /// <summary>
        /// The constructor is private, so instances come only from getInstance.
        /// </summary>
        private PromptFilterItemHelper() { }

        /// <summary>
        /// Builds the object on the first call and then returns that same object every time.
        /// </summary>
        public static PromptFilterItemHelper getInstance()
        {
            if (_itemHelper == null)
                _itemHelper = new PromptFilterItemHelper();
            return _itemHelper;

        }
        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Assumes the item is an IK2BInstanceElement whose instance is a RaltaVioInstance. A
            // null from either cast throws on the next line.
            RaltaVioInstance raltaVioInstance = (item as IK2BInstanceElement).Instance as RaltaVioInstance;
            // Exact string match; a null or any other value makes this false.
            bool isPreviousWebFormsDefaults = (raltaVioInstance.WebFormDefaults == "Previous versions compatible");
            // The suffixed class needs all three: the item implements
            // IElementRelativePositionItem, its layout is Top, and the instance uses
            // previous-versions defaults. Short-circuit evaluation keeps DescriptionLayout from
            // being called on other items.
            if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top && isPreviousWebFormsDefaults)
            {
                // For example, a FilterAttributeDescription of "X" returns "X_Block".
                return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.FilterAttributeDescription + "_Block";
            }
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.FilterAttributeDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Picks the class by database type. A DATE item returns DateAttributeInFilter, and a
            // DATETIME item fails this test and returns DateTimeAttributeInFilter. Any other type,
            // such as a numeric or character item, falls through to AttributeInFilter. GetTypeInfo
            // can be called twice.
            if (item.GetTypeInfo().Type == eDBType.DATE)
            {
                return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.DateAttributeInFilter;
            }
            else if (item.GetTypeInfo().Type == eDBType.DATETIME)
            {
                return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.DateTimeAttributeInFilter;
            }
            else
            {
                return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributeInFilter;
            }
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // An item that is not an IK2BInstanceElement makes the as-cast null and this line
            // throw NullReferenceException.
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.TableFilterNoSkipItems;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.FilterAttributeLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.FilterAttributeRightText;
        }

        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.FilterGroup;
        }



        /// <summary>
        /// These two line-separator methods read the FixedData theme properties. They therefore
        /// return the same classes that PromptFixedDataItemHelper returns for its section and
        /// title.
        /// </summary>
        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorFixedDataSection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorFixedDataTitle;
        }

        /// <summary>
        /// From here on, the section and collapse methods read the Filter-specific Prompt
        /// properties.
        /// </summary>
        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.SectionFilterTabularSectionComponent;
        }

        /// <summary>
        /// The collapse methods come in Open/Close pairs for the expanded and collapsed states of
        /// the title, the content and the section.
        /// </summary>
        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseOpenFilterTitle;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseCloseFilterTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseContentOpenFilter;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseContentCloseFilter;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseOpenFilterSection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.LineSeparatorColapseCloseFilterSection;
        }

        /// <summary>
        /// Required-field classes are not defined for filters. This method and the next two throw
        /// with the invalid-invocation message.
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
