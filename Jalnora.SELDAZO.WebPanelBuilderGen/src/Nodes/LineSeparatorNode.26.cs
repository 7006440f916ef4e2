/*
 * Defines a designer node for a titled separator that can fold its child controls away in a web
 * panel form. The class attributes declare the header, content, container and title controls and a
 * TitleClick event, and the properties keep their values in the node's property bag. Two
 * name-keyed resolvers, IsVisibleProperty and GetDefaultValue, decide which properties show and
 * how the open and closed class names are derived. GetAbstractWebForm builds the responsive layout
 * for the Horizontal generator, and GetWebForm builds plain sections. The initialization and
 * click-event generators emit code that switches visibility and classes on the same controls, and
 * it applies only when the node has children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;

using LanviRa.Resources;
using System.ComponentModel;
using Artech.Genexus.Common.Parts;
using System.Text.RegularExpressions;


using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;

using System.IO;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each ControlDef is the id that GetControlNameFromId receives below, so
	/// renaming an id here means changing every such call in this class.
	/// </summary>
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visual, "LineSeparatorContainer_{InternalName}", ShowTableGeneratedCode=false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visual, "LineSeparatorContent_{InternalName}", ShowTableGeneratedCode = false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visual, "LineSeparatorHeader_{InternalName}", ShowTableGeneratedCode = false)]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visual, "LineSeparatorTitle_{InternalName}", ShowTableGeneratedCode = false)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visual, "LineSeparatorTitle_{InternalName}.Click", true)]
	[NodeDefinition("LineSeparator", false, @"LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="Label")]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// The default comes from the "Label" case of GetDefaultValue, which splits the
		/// InternalName at lowercase-to-uppercase boundaries. InternalCaption falls back to the
		/// base caption when this value is empty.
		/// </summary>
		[Description("Title")]
		[NodePropertyDefinition,BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label {get { return this.GetPropertyValue<string>(); } set { this.SetPropertyValue(value); }}

		/// <summary>
		/// Shown only when the form generator is not Horizontal. The value goes into the header's
		/// title attribute in GetWebForm.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip { get { return this.GetPropertyValue<string>(); } set { this.SetPropertyValue(value); } }
        
		/// <summary>
		/// Shown only when the node has children. GetWebForm and
		/// AppendLineSeparatorInitializtionCode read it only when Children.Count &gt; 0.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[DefaultValue(false)]
		public bool StartCollapsed { get { return this.GetPropertyValue<bool>(); } set { this.SetPropertyValue(value); } }

		/// <summary>
		/// Shown only for the Horizontal generator. The default comes from WebFormHelper in
		/// GetDefaultValue, and GetAbstractWebForm is the only reader here.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes { get { return this.GetPropertyValue<ResponsiveSizes>(); } set { this.SetPropertyValue(value); } }	

		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Class")]
		public ClassType LabelTheme { get { return (ClassType)GetClassType(this, "LabelTheme"); } set { this.SetPropertyValue("LabelTheme", value); } }

		/// <summary>
		/// Read-only. Its default is the LabelTheme value with "Close" appended, so a LabelTheme of
		/// TextBlock_LineSeparator gives TextBlock_LineSeparatorClose. GetWebForm uses it for the
		/// title when StartCollapsed is set.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Closed Class")]
		public ClassType LabelCloseTheme { get { return (ClassType)GetClassType(this, "LabelCloseTheme"); } }

		/// <summary>
		/// Derived from LabelTheme by appending "Open" in GetDefaultValue. GetWebForm uses it for
		/// the title when the section starts expanded.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Opoen Class")]
		public ClassType LabelOpenTheme { get { return (ClassType)GetClassType(this, "LabelOpenTheme"); } set { this.SetPropertyValue("LabelOpenTheme", value); } }

		[NodePropertyDefinition]
		[Category("Theme")]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Class")]
		public ClassType SectionTheme { get { return (ClassType)GetClassType(this, "SectionTheme"); } set { this.SetPropertyValue("SectionTheme", value); } }

		/// <summary>
		/// Defaults to the SectionTheme value plus "Open". It becomes the header's class when the
		/// section starts expanded and the first argument of the onclick call.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Open Class")]
		public ClassType SectionOpenTheme { get { return (ClassType)GetClassType(this, "SectionOpenTheme"); } set { this.SetPropertyValue("SectionOpenTheme", value); } }

		/// <summary>
		/// Defaults to the SectionTheme value plus "Close". It is the header's class when the
		/// section starts collapsed and the second argument of the onclick call.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Closed Class")]
		public ClassType SectionCloseTheme { get { return (ClassType)GetClassType(this, "SectionCloseTheme"); } set { this.SetPropertyValue("SectionCloseTheme", value); } }

		[NodePropertyDefinition]
		[Category("Theme")]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Class")]
		public ClassType SectionContentTheme { get { return (ClassType)GetClassType(this, "SectionContentTheme"); } set { this.SetPropertyValue("SectionContentTheme", value); } }

		/// <summary>
		/// Defaults to the SectionContentTheme value plus "Open". It is the content section's class
		/// when the section starts expanded and the third onclick argument.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Open Class")]
		public ClassType SectionContentOpenTheme { get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); } set { this.SetPropertyValue("SectionContentOpenTheme", value); } }


		/// <summary>
		/// Defaults to the SectionContentTheme value plus "Close". It is the content section's
		/// class when the section starts collapsed and the fourth onclick argument.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Closed Class")]
		public ClassType SectionContentCloseTheme { get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); } set { this.SetPropertyValue("SectionContentCloseTheme", value); } }

		// INodeIsVisibleProperty implementation
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The root element is expected to be a WebFormNode. With any other root the as-cast
			// yields null and the member access throws.
			bool IsHorizontal = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Horizontal;

			switch (propertyName)
			{
				// Collapsing only makes sense when a content section exists, and GetWebForm emits
				// one only for nodes with children.
				case "StartCollapsed":
					return this.Children.Count > 0;
				case "LabelCloseTheme":
				case "LabelOpenTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// These open and closed variants appear only in GetWebForm's children branch.
					// That branch serves the non-Horizontal layout, so both conditions must hold.
					return (this.Children.Count > 0) && !IsHorizontal;

				case "LabelTheme":
				case "Tooltip":
				case "SectionTheme":
				case "SectionContentTheme":
					return !IsHorizontal;

				// This is the reverse of the group above. Responsive sizes matter only to the
				// Horizontal layout built in GetAbstractWebForm.
				case "ResponsiveSizes":
					return IsHorizontal;

				// An unlisted name throws. Any property given a BaseDesignerNodeVisibleResolver
				// attribute therefore needs a case here.
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Fills value for the named property and returns whether a value was produced. Each
		/// derived class name is built from the current value of its base theme property in the
		/// bag, so changing LabelTheme changes the defaults of LabelOpenTheme and LabelCloseTheme.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "LabelCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close",properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "Label":
					// The pattern inserts a space only where a lowercase letter is directly
					// followed by an uppercase one. "OrderDetails" becomes "Order Details", and
					// "myHTMLPart" becomes "my HTMLPart".
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;

				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// False only when the chosen case produced null, which here can happen only if the
			// responsive-sizes helper returns null.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Under the Horizontal generator an empty separator is rejected. The error names the
		/// InternalName and Label and points at this node's designer position.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Horizontal)
				&& (this.Children.Count == 0))
			{
				output.Add(new OutputError(String.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

        /// <summary>
        /// The allowed child types depend on the node's ancestors, and the FiltersNode test runs
        /// first. A separator under both a FiltersNode and an AttributesNode therefore gets the
        /// filter set.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                // Inside filters, only these field-level nodes plus the four containers at the end
                // are allowed.
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (this.IsInsideParentType<AttributesNode>())
                {
                    // Inside an attributes section, attribute-level nodes are added to the general
                    // set that follows.
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ActionGroupNode);
                    yield return typeof(TextBlockNode);
                }

                yield return typeof(ActionsNode);
                yield return typeof(AttributesNode);
                yield return typeof(WebComponentNode);
                yield return typeof(EmbeddedPageNode);
                yield return typeof(ImageNode);
                yield return typeof(TextBlockNode);
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(LayoutContentNode);
                yield return typeof(FreeStyleGridNode);
                yield return typeof(MultipleSelectionNode);
                yield return typeof(UserRegionNode);
                yield return typeof(QueryViewerNode);
                yield return typeof(WizardMainNode);

                // SDTVariableNode is offered only when this node sits inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four containers are yielded on every path, including LineSeparatorNode itself,
            // so separators can nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside attributes or filters no commands are offered at all. Elsewhere the eight
            // commands below are offered.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
            {
                yield break;
            }

            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

		public override string InternalCaption
		{
			get { return (string.IsNullOrEmpty(this.Label)) ? base.InternalCaption : Label; }
		}

		/// <summary>
		/// Builds the Horizontal layout as an outer container section with two items: a header
		/// section holding the title, and a content item that the responsive helper fills.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The content table is added to the root's NonDeletableTables before any markup is
			// built. The call reads FormDesignerPart.RootElement through an as-cast, so it expects
			// a WebFormNode root.
			string requiredAttributeTable = GetControlNameFromId("LineSeparatorContent");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(requiredAttributeTable);

            StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginSection($"{GetControlNameFromId("LineSeparatorContainer")}"));
			sb.Append(WebLayoutHelper.BeginSectionItem());

			// The header and title use fixed open class names here, not the theme properties, and
			// StartCollapsed is not consulted.
			sb.Append(WebLayoutHelper.BeginSection($"{GetControlNameFromId("LineSeparatorHeader")}", "Section_LineSeparatorOpen"));
			sb.Append(WebLayoutHelper.BeginSectionItem());

            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock") , "TextBlock_LineSeparatorOpen", Label));

			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
			// The helper appends through the ref StringBuilder. It must run between the
			// BeginSectionItem and EndSectionItem around it so that the section nesting stays
			// balanced.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(requiredAttributeTable, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Produces one of three shapes. With children and StartCollapsed set, the header and
		/// content use the closed classes. With children and StartCollapsed clear, they use the
		/// open classes. With no children, a plain titled section is emitted with no id, no click
		/// handler and no content section.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();
            if (this.Children.Count > 0)
            {
                if (StartCollapsed)
                {
                    // The header carries an id, a class, a title taken from Tooltip, and an
                    // onclick handler. The handler passes the four classes in the order section
                    // open, section close, content open, content close, and a null theme becomes
                    // an empty string.
                    Dictionary<string, string> styleAttrCloseSection = new Dictionary<string, string>();
                    styleAttrCloseSection.Add("id", $"{GetControlNameFromId("LineSeparatorHeader")}");
                    styleAttrCloseSection.Add("class", (SectionCloseTheme != null) ? SectionCloseTheme.ToString() : string.Empty);
                    styleAttrCloseSection.Add("title", Tooltip);
                    styleAttrCloseSection.Add("onclick", $"ChangeDivClassAndColapseDiv(event, '{ ((SectionOpenTheme != null) ? SectionOpenTheme.ToString() : string.Empty)}', '{ ((SectionCloseTheme != null) ? SectionCloseTheme.ToString() : string.Empty)}', '{ ((SectionContentOpenTheme != null) ? SectionContentOpenTheme.ToString() : string.Empty)}', '{ ((SectionContentCloseTheme != null) ? SectionContentCloseTheme.ToString() : string.Empty)}')");
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(styleAttrCloseSection, FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"{GetControlNameFromId("LineSeparatorTitleTextblock")}" , (LabelCloseTheme != null) ? LabelCloseTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    // The content section is named after the LineSeparatorContent control, the
                    // same name that the generated event code toggles.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection($"{GetControlNameFromId("LineSeparatorContent")}", (SectionContentCloseTheme != null) ? SectionContentCloseTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    // Same attributes as the collapsed branch in a different insertion order. Here
                    // the header class and the title class are the open variants.
                    Dictionary<string, string> styleAttrOpenSection = new Dictionary<string, string>();
                    styleAttrOpenSection.Add("onclick", $"ChangeDivClassAndColapseDiv(event, '{ ((SectionOpenTheme != null) ? SectionOpenTheme.ToString() : string.Empty)}', '{ ((SectionCloseTheme != null) ? SectionCloseTheme.ToString() : string.Empty)}', '{ ((SectionContentOpenTheme != null) ? SectionContentOpenTheme.ToString() : string.Empty)}', '{ ((SectionContentCloseTheme != null) ? SectionContentCloseTheme.ToString() : string.Empty)}')");
                    styleAttrOpenSection.Add("id", $"{GetControlNameFromId("LineSeparatorHeader")}");
                    styleAttrOpenSection.Add("class", (SectionOpenTheme != null) ? SectionOpenTheme.ToString() : string.Empty);
                    styleAttrOpenSection.Add("title", Tooltip);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(styleAttrOpenSection, FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"{GetControlNameFromId("LineSeparatorTitleTextblock")}" , (LabelOpenTheme != null) ? LabelOpenTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection($"{GetControlNameFromId("LineSeparatorContent")}", (SectionContentOpenTheme != null) ? SectionContentOpenTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // Only SectionTheme and LabelTheme apply here, which matches IsVisibleProperty
                // hiding the open and closed variants for childless nodes.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((SectionTheme != null) ? SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"{GetControlNameFromId("LineSeparatorTitleTextblock")}" , (LabelTheme != null) ? LabelTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19917;
		}

		/// <summary>
		/// Emits start-up code only when the section should start collapsed and actually has
		/// children, the same condition as GetWebForm's collapsed branch. The code hides the
		/// content and sets fixed closed class names rather than the theme properties.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (StartCollapsed && this.Children.Count > 0)
			{
				sb.AppendLine($"{GetControlNameFromId("LineSeparatorContent")}.Visible = False");
				sb.AppendLine($"{GetControlNameFromId("LineSeparatorContent")}.Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine($"{GetControlNameFromId("LineSeparatorHeader")}.Class = StyleClass:Section_LineSeparatorClose");
			}
		}

		/// <summary>
		/// Emits an If/Else/EndIf that reads the content's Visible flag, flips it, and sets
		/// matching fixed closed or open classes on both the content and the header. For a node
		/// without children it returns null, because no content section exists to toggle.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (Children.Any())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine($"If {GetControlNameFromId("LineSeparatorContent")}.Visible");
				sb.AppendLine($"{GetControlNameFromId("LineSeparatorContent")}.Visible = False");
				sb.AppendLine($"{GetControlNameFromId("LineSeparatorContent")}.Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine($"{GetControlNameFromId("LineSeparatorHeader")}.Class = StyleClass:Section_LineSeparatorClose");

				sb.AppendLine("Else");
				sb.AppendLine($"{GetControlNameFromId("LineSeparatorContent")}.Visible = True");
				sb.AppendLine($"{GetControlNameFromId("LineSeparatorContent")}.Class = StyleClass:Section_LineSeparatorContentOpen");
				sb.AppendLine($"{GetControlNameFromId("LineSeparatorHeader")}.Class = StyleClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}

			return null;
		}

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
	}
}
