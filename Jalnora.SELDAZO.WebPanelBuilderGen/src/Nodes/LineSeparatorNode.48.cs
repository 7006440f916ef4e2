/*
 * Defines a designer node for a titled separator that can show its child controls in a content
 * area the user can collapse and expand. It exposes title, tooltip, start-collapsed,
 * responsive-size and theme-class properties, and decides when each is visible and what its
 * default is. It also checks that it has children under the WorkWithForWebProject generator, and
 * lists the child node types and commands it accepts. GetWebForm writes HTML-attribute sections
 * whose header onclick swaps open and close classes in the browser. GetAbstractWebForm writes a
 * layout with fixed open-state class names. AppendLineSeparatorInitializtionCode and
 * GenerateTitleClickEvent emit the start-up and click event code that hide or show the content and
 * switch its classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using System.ComponentModel;
using LanviRa.Utils;
using System.Text;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The generated control and event names come from templates that contain {InternalName}, so
	/// each separator instance gets its own names. The ids in these attributes, such as
	/// "LineSeparatorContent", are the keys that later calls pass to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "LineSeparatorTitle_{InternalName}.Click", true)]
	[ControlDef("LineSeparatorContainer", default(ControlType_Enum), ControlVisibilityType_Enum.Generated, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorTitleTextblock", default(ControlType_Enum), ControlVisibilityType_Enum.Generated, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", default(ControlType_Enum), ControlVisibilityType_Enum.Generated, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", default(ControlType_Enum), ControlVisibilityType_Enum.Generated, "LineSeparatorContent_{InternalName}", false)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region NodeProperties

		/// <summary>
		/// With no value set, the title comes from GetDefaultValue, which splits the camel-case
		/// InternalName into words.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the root form does not use the
		/// WorkWithForWebProject generator. GetWebForm writes it as the header's title attribute.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Only shown when the node has children. When true, GetWebForm renders the Close classes,
		/// and AppendLineSeparatorInitializtionCode emits code that hides the content.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Only shown under WorkWithForWebProject. Its default comes from WebFormHelper for this
		/// node, and GetAbstractWebForm passes it on to size the content section.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// GetWebForm uses this class directly only when there are no children. It is also the base
		/// for LabelOpenTheme and LabelCloseTheme.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseClassType(BaseClassTypesEnum.Text)]
		[DefaultValue("TextBlock_LineSeparator")]
		[Description("Label Class")]
		[Category("Theme")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Has no setter, so it always holds its derived default of LabelTheme plus "Close". For
		/// example, "TextBlock_LineSeparator" gives "TextBlock_LineSeparatorClose". GetWebForm uses
		/// it for the title when StartCollapsed is true.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]
		[Description("Label Closed Class")]
		[Category("Theme")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		/// <summary>
		/// Defaults to LabelTheme plus "Open", such as "TextBlock_LineSeparatorOpen". GetWebForm
		/// uses it for the title while the section starts expanded.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]
		[Description("Label Opoen Class")]
		[Category("Theme")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Used as the only section class when the separator has no children. With children, it is
		/// the base from which the header's Open and Close classes are derived.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseClassType(BaseClassTypesEnum.ContainerControls)]
		[DefaultValue("Section_LineSeparator")]
		[Description("Section Class")]
		[Category("Theme")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// Defaults to SectionTheme plus "Open", for example "Section_LineSeparatorOpen". It is the
		/// header class when the section starts expanded, and it is the first class passed to the
		/// client onclick script.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]
		[Description("Section Open Class")]
		[Category("Theme")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Defaults to SectionTheme plus "Close". It is the header class when StartCollapsed is
		/// true, and the second class passed to the onclick script.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[Category("Theme")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class for the content area that holds the child controls. Only its Open and Close
		/// variants are written into the markup.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseClassType(BaseClassTypesEnum.ContainerControls)]
		[DefaultValue("Section_LineSeparatorContent")]
		[Description("Section Content Class")]
		[Category("Theme")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		/// <summary>
		/// Defaults to SectionContentTheme plus "Open". It is the content class when the section
		/// starts expanded, and the third onclick argument.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		[Description("Section Content Open Class")]
		[Category("Theme")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		/// <summary>
		/// Defaults to SectionContentTheme plus "Close". It is the content class when
		/// StartCollapsed is true, and the fourth onclick argument.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		[Description("Section Content Closed Class")]
		[Category("Theme")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}
		#endregion //NodeProperties

		/// <summary>
		/// The Open and Close theme variants are only shown when there are children to collapse and
		/// the generator is not WorkWithForWebProject. Any property name not listed falls through
		/// to the throw, so every property with a visible resolver must have a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			bool isWorkWithForWebProject = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithForWebProject;

			switch (propertyName)
			{
				case "ResponsiveSizes":
					return isWorkWithForWebProject;

                case "Tooltip":
                case "SectionTheme":
                case "SectionContentTheme":
                case "LabelTheme":
                    return !isWorkWithForWebProject;

                case "StartCollapsed":
                    return Children.Count > 0;

                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                    return Children.Count > 0 && !isWorkWithForWebProject;
            }

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// The derived theme defaults read their base theme from the given property bag rather than
        /// from this node. If a base theme is null, string.Format writes it as empty, so the result
        /// is just "Open" or "Close".
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one.
                    // "CustomerInfo" becomes "Customer Info", and "HTMLPage" stays as it is
                    // because no lowercase letter comes before an uppercase one. A null
                    // InternalName makes Regex.Replace throw.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;

                case "SectionOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;

                case "SectionCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;

                case "SectionContentOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;

                case "SectionContentCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;

                case "LabelOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;

                case "LabelCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;

                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }

            // Reports success only when a value was produced. Only the ResponsiveSizes helper
            // result can be null here, because every other case builds a string or a new
            // ClassType.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Under WorkWithForWebProject a separator with no children is an error, reported at this
        /// node with its InternalName and Label. Under other generators an empty separator is
        /// valid, and GetWebForm renders it as a plain title.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithForWebProject)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The FiltersNode check comes first, so a separator that is inside both a filters node and
        /// an attributes node gets the filters list. Inside an attributes node, the field-level
        /// types are added and the general container types still follow. The last four types are
        /// always allowed, so separators can nest in groups, columns, tabs and other separators.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ComboNode);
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
                if (this.IsInsideSDT())
                    yield return typeof(SDTVariableNode);
            }
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Inside an attributes or filters node, the sequence is empty, so none of these commands
        /// are offered there.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
                yield return new CommandAddSDT();
                yield return new CommandAddMultipleSelection();
            }
        }

		/// <summary>
		/// An empty or null Label falls back to the base caption, so the node still shows a name in
		/// the designer.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
                if (!String.IsNullOrEmpty(Label))
                {
                    return Label;
                }

                return base.InternalCaption;
			}
		}

        /// <summary>
        /// Builds an outer container section with two items: a header section that holds the title
        /// text block, and the content section for the children. Every Begin call is matched by an
        /// End call in nesting order, and edits must keep them balanced. Class names here are fixed
        /// open-state names, and StartCollapsed and the theme properties are not read.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            String contentName = (string)this.GetControlNameFromId("LineSeparatorContent");
            webFormNode.NonDeletableTables.Add(contentName);

            StringBuilder code = new StringBuilder();

            code.Append(WebLayoutHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContainer"), null));
            code.Append(WebLayoutHelper.BeginSectionItem());
            String headerName = (string)this.GetControlNameFromId("LineSeparatorHeader");
            code.Append(WebLayoutHelper.BeginSection(headerName, "Section_LineSeparatorOpen"));
            code.Append(WebLayoutHelper.BeginSectionItem());
            code.Append(WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            code.Append(WebLayoutHelper.EndSectionItem());
            code.Append(WebLayoutHelper.EndSection());
            code.Append(WebLayoutHelper.EndSectionItem());
            code.Append(WebLayoutHelper.BeginSectionItem());

            // The helper writes the child controls into the content section, sizes them with
            // ResponsiveSizes and appends the result to code through the ref parameter.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref code, webFormPart);

            code.Append(WebLayoutHelper.EndSectionItem());
            code.Append(WebLayoutHelper.EndSection());

            return code.ToString();
        }

		#region IWebFormGenerator

		/// <summary>
		/// With children, the header section (id, class, tooltip, onclick) holds only the title and
		/// is closed before the content section opens, so header and content are siblings.
		/// StartCollapsed only decides whether the Close or the Open classes are written. Without
		/// children, there is no id, no onclick and no content area.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder code = new StringBuilder();
            Dictionary<string, string> htmlAttributes;
            Dictionary<string, string> htmlAttributesClose;

            if (Children.Count > 0)
            {
                if (this.StartCollapsed)
                {
                    htmlAttributesClose = new Dictionary<string, string>();
                    htmlAttributesClose.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    // A null theme becomes an empty class instead of failing.
                    htmlAttributesClose.Add("class", this.SectionCloseTheme?.ToString() ?? string.Empty);
                    htmlAttributesClose.Add("title", this.Tooltip);
                    // Both branches pass the four classes in the same order: section open, section
                    // close, content open, content close. The client script can then swap them
                    // whichever state the page starts in. Null themes are written as empty quoted
                    // strings.
                    htmlAttributesClose.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + this.SectionOpenTheme + "', '" + this.SectionCloseTheme + "', '" + this.SectionContentOpenTheme + "', '" + this.SectionContentCloseTheme + "')");

                    code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(htmlAttributesClose, this.FormDesignerPart.Model));
                    code.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme?.ToString() ?? string.Empty, this.Label));
                    code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme?.ToString() ?? string.Empty));
                }
                else
                {
                    htmlAttributes = new Dictionary<string, string>();
                    htmlAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + this.SectionOpenTheme + "', '" + this.SectionCloseTheme + "', '" + this.SectionContentOpenTheme + "', '" + this.SectionContentCloseTheme + "')");
                    htmlAttributes.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    htmlAttributes.Add("class", this.SectionOpenTheme?.ToString() ?? string.Empty);
                    htmlAttributes.Add("title", this.Tooltip);

                    code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(htmlAttributes, this.FormDesignerPart.Model));
                    code.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme?.ToString() ?? string.Empty, this.Label));
                    code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme?.ToString() ?? string.Empty));
                }

                // The children's markup goes inside the content section, which is then closed.
                WebFormHelper.GenerateAttributesInFormSection(this, ref code, webFormPart);
                code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // No children: only the title inside a section that uses the base SectionTheme and
                // LabelTheme.
                code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme?.ToString() ?? string.Empty));
                code.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme?.ToString() ?? string.Empty, this.Label));
                code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

			return code.ToString();
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19917;
		}

		/// <summary>
		/// Emits the code only when StartCollapsed is true, using fixed Close class names rather
		/// than the theme properties. This matches the Close branch of GenerateTitleClickEvent, so
		/// the first title click takes the Else path and opens the section.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
            if (this.StartCollapsed)
            {
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
		}

		#region IMethodsGenerator

		/// <summary>
		/// Returns null when there are no children, so no TitleClick body is produced. Otherwise
		/// the emitted code checks the content's Visible flag and flips it. It sets the content and
		/// header classes to the matching fixed Open or Close names, and the If, Else and EndIf
		/// lines must stay paired.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public String GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("If " + (string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
				sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns null for every method definition, TitleClick included.
		/// </summary>
		public String GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false regardless of the method definition passed in.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion IMethodsGenerator

	}
}
