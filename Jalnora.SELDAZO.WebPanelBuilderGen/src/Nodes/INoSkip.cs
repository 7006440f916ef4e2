/*
 * Internal contract for web form generator nodes. It exposes everything a form layout needs for
 * one item: skip and visibility flags, the description and its layout, left and right texts, the
 * required flag, contextual help, themes, and the control names for the container, label, texts
 * and help image.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	internal interface INoSkip: IWebFormGenerator, IAbstractWebFormGenerator
	{
		bool NoSkip { get; }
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
	}
}
