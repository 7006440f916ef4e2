/*
 * Describes a form item with an element relative position. It renders the value, the variable
 * value and the description as HTML or abstract layout from a property map, and the variable
 * variants take a suffix used in naming. It also exposes left and right texts, whether the item is
 * required or visible, the relative-position enum and the description layout. Further members give
 * theme and control names for the container table and labels, and responsive sizes computed for a
 * given model.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Resolvers;
namespace GarmeLin.SELDAZO.Common.Item
{
    public interface IElementRelativePositionItem : IBaseItem
    {
        string HtmlValue(Dictionary<string, object> properties);
        string AbstractLayoutValue(Dictionary<string, object> properties);

        string HtmlVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName);
        string AbstractLayoutVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName);
        string HtmlDescription(Dictionary<string, object> properties);
        string GetLeftText();
        string GetRightText();
        bool IsRequired();
        Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum GetElementRelativePosition();

        DescriptionLayoutValue DescriptionLayout();
        string GetResponsiveSizesDescription(KBModel model);
        string GetTableContainerControlName();
        string GetDescriptionTheme();
        string GetLabelControlName();
        string GetLeftTextControlName();
        string GetLeftTextTheme();
        string GetRightTextControlName();
        string GetRightTextTheme();
        bool GetIsVariable();
        bool GetVisible();
        string GetDescription();
        bool ForceGenerateSeparateDescription();
        string GetContextualHelpImageControlName();

        bool ShouldBeIncludedInForm();
    }
}
