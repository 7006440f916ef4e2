/*
 * Contract for a form element with a settable relative position that extends both web form
 * generator interfaces. It exposes visibility, a required flag, description, left and right texts
 * and contextual help, along with the control names and themes for those pieces. It also takes a
 * settable label width and builds an abstract web form for a given label position and width.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public interface IElementRelativePosition : IWebFormGenerator, IAbstractWebFormGenerator 
    {
        ElementRelativePositionEnum ElementRelativePosition { get; set; }
        bool Visible { get; }
        string Description { get; }
        string DescriptionLayout { get; }
        string GenerateWebDescription { get; }
        string LeftText { get; }
        string RightText { get; }
        bool Required { get; }

        string GetContextualHelpValue();
        bool ForceGenerateSeparateDescription { get; }
        bool ShouldBeIncludedInForm();

        bool IsVariableControl { get; }
        string GetDescriptionTheme();

        string GetTableContainerControlName();
        string GetLabelControlName();
        string GetLeftTextControlName();
        string GetRightTextControlName();
        string GetContextualHelpImageControlName();

        string GetLeftTextTheme();
        string GetRightTextTheme();

        void SetLabelWidth(string width);

        string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth);
    }
}
