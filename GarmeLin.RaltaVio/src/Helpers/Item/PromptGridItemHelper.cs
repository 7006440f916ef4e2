/*
 * Gives theme class names for items shown in a prompt's grid. Only the description and attribute
 * classes are supported, and both come from the AttributeInGrid value of the Prompt theme settings
 * of the item's RaltaVioInstance. getInstance creates one shared object on first use and keeps no
 * other state. Every other method of the theme helper interface throws
 * PatternApplicationException, so callers must ask this helper only for those two classes.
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
    public class PromptGridItemHelper : ITabularSectionThemeHelper
    {
        /// <summary>
        /// Shared instance; it stays null until getInstance first creates it.
        /// </summary>
        private static PromptGridItemHelper _selectionGridItemHelper;
        /// <summary>
        /// The constructor is private, so getInstance is the only way to obtain this helper.
        /// </summary>
        private PromptGridItemHelper() { }

        /// <summary>
        /// Builds the object on the first call and returns that same object on every later call.
        /// </summary>
        public static PromptGridItemHelper getInstance()
        {
            if (_selectionGridItemHelper == null)
                _selectionGridItemHelper = new PromptGridItemHelper();
            return _selectionGridItemHelper;

        }
        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Expects an IK2BInstanceElement whose instance is a RaltaVioInstance. If either cast
            // gives null, the next line throws NullReferenceException.
            RaltaVioInstance raltaVioInstance = (item as IK2BInstanceElement).Instance as RaltaVioInstance;
            bool isPreviousWebFormsDefaults = (raltaVioInstance.WebFormDefaults == "Previous versions compatible");
            // All three must hold for the suffix: the item implements
            // IElementRelativePositionItem, its layout is Top, and WebFormDefaults exactly equals
            // the previous-versions text.
            if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top && isPreviousWebFormsDefaults)
            {
                // The description reuses the attribute's own class, so "X" here becomes "X_Block".
                // Without the three conditions, the method returns the same class as
                // StandardThemeClass.
                return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributeInGrid + "_Block";
            }
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributeInGrid;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<RaltaVioInstance>().Settings.Theme.Prompt.AttributeInGrid;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // Throws PatternApplicationException without a message, while the other unsupported
            // methods here pass InvalidInvocationExceptionMessage.
            throw new PatternApplicationException();
        }

        /// <summary>
        /// Grid items have no left or right text, group, line-separator, section or collapse
        /// classes. Each of these methods throws with the invalid-invocation message.
        /// </summary>
        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }


        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        /// <summary>
        /// Required-field classes are not defined for grid items either. This method and the next
        /// two always throw.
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
