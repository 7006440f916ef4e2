/*
 * Defines a designer node for a titled section that can collapse in a web panel; its properties
 * supply a title, theme classes and a collapsed-on-start flag to form generation. The designer
 * asks IsVisibleProperty and GetDefaultValue about each property, so unless set, each Open or
 * Close theme class is built from its base theme. GetWebForm emits classic markup with a
 * client-side onclick toggle, while GetAbstractWebForm emits a responsive layout whose toggle
 * lives in the generated TitleClick event and in the start-up code from
 * AppendLineSeparatorInitializtionCode. Which child types and designer commands are offered
 * depends on whether the node sits inside a filters or attributes container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids declared here (title, header, container, content) are the ones the
	/// generators below pass to GetControlNameFromId, and the TitleClick MethodDef is bound to
	/// GenerateTitleClickEvent through BaseDesignerNodeMethodImplementer, so renaming an id on
	/// either side breaks the match.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.DIV, ControlVisibilityType_Enum.Visible, "LineSeparatorTitle_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "LineSeparatorTitle_{InternalName}.Click", true)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.DIV, ControlVisibilityType_Enum.Visible, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.DIV, ControlVisibilityType_Enum.Visible, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.DIV, ControlVisibilityType_Enum.Visible, "LineSeparatorContent_{InternalName}", false)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
		/// <summary>
		/// The title shown in the section header; its default is resolved by GetDefaultValue from
		/// InternalName, and InternalCaption also uses it in the designer.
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
        /// Hover text written as the header's title attribute in the classic form only;
        /// IsVisibleProperty hides it under the abstract generator, where it is not emitted.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Maximize/Minimize")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

		/// <summary>
		/// Chooses whether the section is first rendered closed; it is only shown in the designer
		/// while the node has at least one child, since an empty separator has nothing to collapse.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}
		
		/// <summary>
		/// Column sizes passed to the responsive content section in GetAbstractWebForm; shown only
		/// under the abstract generator.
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
		/// Base class of the title text block; LabelOpenTheme and LabelCloseTheme default to this
		/// name with "Open" or "Close" appended.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[Description("Label Class")]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Biog)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme") as ClassType; }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Read-only in the designer; its value comes from GetDefaultValue, for example
		/// "TextBlock_LineSeparator" gives "TextBlock_LineSeparatorClose".
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Closed Class")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme") as ClassType; }
		}

		/// <summary>
		/// Class used on the title while the section is open; derived from LabelTheme by appending
		/// "Open".
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Opoen Class")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme") as ClassType; }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Base class of the header section; in the classic form it is also the only class used
		/// when the node has no children.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.IntegratedPanel)]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Class")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme") as ClassType; }
			set { SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// Header class while open; passed as the first argument of the onclick toggle and used as
		/// the header class when StartCollapsed is false.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Open Class")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme") as ClassType; }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Header class while closed; passed as the second toggle argument and used as the starting
		/// header class when StartCollapsed is true.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Closed Class")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme") as ClassType; }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class of the section that holds the children; the Open and Close variants below
		/// derive from it.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.IntegratedPanel)]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Class")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme") as ClassType; }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		/// <summary>
		/// Content class while open; third argument of the onclick toggle.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Open Class")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme") as ClassType; }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		/// <summary>
		/// Content class while closed; fourth argument of the onclick toggle.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Closed Class")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme") as ClassType; }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

        /// <summary>
        /// Theme properties belong to the classic generator and ResponsiveSizes to the abstract
        /// one, so visibility flips when the root form's generator changes; the state-specific
        /// theme classes also need children because only a collapsible section uses them.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isAbstractWF = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
            switch (propertyName)
            {
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                case "Tooltip":
                    return !isAbstractWF;
                case "ResponsiveSizes":
                    return isAbstractWF;
                case "StartCollapsed":
                    return 0 < this.Children.Count;
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    return (0 < this.Children.Count) && !isAbstractWF;
                default:
                    // Every property carrying a visibility resolver must be listed above; an
                    // unlisted name is a programming error and stops with an exception naming the
                    // property and node path.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Supplies defaults for properties marked with a default-value resolver, reading sibling
        /// values from the supplied bag rather than this node; returns whether a value was
        /// produced.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "LabelOpenTheme":
                    // The base ClassType is formatted through its string form, e.g.
                    // "TextBlock_LineSeparator" becomes "TextBlock_LineSeparatorOpen"; if the base
                    // is null, string.Format yields just "Open".
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "Label":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // so "CustomerAddress" becomes "Customer Address"; runs of capitals such as
                    // "ABCDef" are left as they are.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                default:
                    // Any property with a default-value resolver not handled above ends here with
                    // an exception, so a new resolver attribute needs a matching case.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // All theme and label cases assign a new object, so false can only come from the
            // responsive-sizes helper returning null.
            return (value != null);
        }
		
		/// <summary>
		/// Delegates the row and cell layout of this node to the shared web form helper.
		/// </summary>
		public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

		/// <summary>
		/// Under the abstract generator an empty separator is rejected with an error at this node's
		/// designer position; under the classic generator an empty one is allowed and rendered as a
		/// plain titled section.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Inside a filters container only simple input and text controls are allowed; inside an
		/// attributes container those plus attributes are added to the general list; the layout
		/// containers at the end, including nested separators, are offered in every case.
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
				// Structured-data variables are offered only when the node sits inside an SDT
				// context.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Commands that add grids, attributes, SDTs and multiple selection are offered only at top
		/// level, since inside attributes or filters those blocks cannot be nested.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>())
				yield break;

			if (this.IsInsideParentType<FiltersNode>())
				yield break;

			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();

			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();

			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}

		/// <summary>
		/// The designer tree shows the label when one is set and otherwise falls back to the base
		/// caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Label))
					return base.InternalCaption;
				else
					return Label;
			}
		}
		
        /// <summary>
        /// Builds the responsive layout: an outer container section holding a header section with
        /// the title text block, then a second item whose content section is filled by the
        /// responsive helper from this node's children.
        /// </summary>
        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            string contentName = this.GetControlNameFromId("LineSeparatorContent");
            // The content section name is registered as non-deletable on the root form before the
            // markup that creates it is produced.
            webFormNode.NonDeletableTables.Add(contentName);

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // Class names here are fixed open-state names rather than the theme properties, which
            // are hidden under this generator; the collapsed start state is applied at runtime by
            // AppendLineSeparatorInitializtionCode.
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Produces classic markup; with children it writes a clickable header section, then an
        /// open content section, the children, and its closing tag, while without children it
        /// writes only a themed title section.
        /// </summary>
        public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Children.Count > 0)
            {
                // Collapsed start uses the Close classes for header, title and content; the same
                // onclick handler receives all four open and close class names so the client
                // script can swap between them.
                if (this.StartCollapsed)
                {
                    Dictionary<string, string> att = new Dictionary<string, string>();
                    att.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    // A missing theme class is written as an empty string rather than omitted, so
                    // each attribute and each of the four quoted handler arguments is always
                    // present.
                    att.Add("class", (this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty);
                    att.Add("title", this.Tooltip);
                    att.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + ((this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + ((this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + ((this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + ((this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");

                    // The header section is closed right after the title, so only the header
                    // carries the onclick handler and the content section follows it as a sibling.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(att, this.FormDesignerPart.Model));
                    sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), (this.LabelCloseTheme != null) ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), (this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty));
                }
                else
                {
                    Dictionary<string, string> attSection = new Dictionary<string, string>();
                    attSection.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + ((this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + ((this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + ((this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + ((this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    attSection.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    attSection.Add("class", (this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty);
                    attSection.Add("title", this.Tooltip);

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attSection, this.FormDesignerPart.Model));
                    sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), (this.LabelOpenTheme != null) ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), (this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty));
                }

                // Children are generated inside the content section opened by whichever branch
                // ran, and that section is closed by the following line.
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // With no children the section has no id, handler or tooltip, so it is a static
                // title bar using the base label and section themes.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((this.SectionTheme != null) ? this.SectionTheme.ToString() : string.Empty));
                sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), (this.LabelTheme != null) ? this.LabelTheme.ToString() : string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }
		
		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19917;
		}
		
		/// <summary>
		/// Appends start-up code that hides the content and applies the closed classes when
		/// StartCollapsed is true; it appends nothing otherwise, which leaves the open-state
		/// classes from GetAbstractWebForm in effect.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (this.StartCollapsed)
			{
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
			}
		}

		/// <summary>
		/// Generates the body of the title click event declared by the TitleClick MethodDef; the
		/// code checks the content's Visible flag and flips it together with the content and header
		/// classes, using the same fixed class names as the abstract layout.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
					sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
					sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
					sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
					sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
					sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
					sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			// With no children there is nothing to toggle, so null is returned instead of an event
			// body.
			return null;
		}
		
		/// <summary>
		/// The generated click event takes no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User-edited parameters are not kept when the event is regenerated.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
    }
}
