/*
 * Defines a designer node that renders a titled, collapsible separator section in a generated web
 * panel, with child nodes placed beneath a clickable title. The designer reads the property
 * definitions. IsVisibleProperty shows or hides them depending on the form's generator and on
 * whether the node has children, and GetDefaultValue builds open and closed style classes by
 * adding suffixes to the base themes. GetWebForm and GetAbstractWebForm emit form markup through
 * the shared layout helpers. AppendLineSeparatorInitializtionCode and GenerateTitleClickEvent emit
 * event code that hides or shows the content section. All of them address controls through
 * GetControlNameFromId using the ids declared in the ControlDef attributes, so the markup and the
 * event code refer to the same control names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Controls.Common;
using Jalnora.SELDAZO.Common.Const;
using Jalnora.SELDAZO.Common;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{   
	/// <summary>
	/// The first argument of each ControlDef is an id that is passed to GetControlNameFromId below.
	/// The title textblock id maps to the LineSeparatorTitle_{InternalName} pattern, which is the
	/// control whose Click event the TitleClick MethodDef names.
	/// </summary>
	[ControlDef("LineSeparatorContent", ControlType_Enum.None,  ControlVisibilityType_Enum.VisibleWhenParentExists, "LineSeparatorContent_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.None,  ControlVisibilityType_Enum.VisibleWhenParentExists, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleWhenParentExists, "LineSeparatorContainer_{InternalName}",false )]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleWhenParentExists, "LineSeparatorTitle_{InternalName}",false )]
	[MethodDef("TitleClick", MethodType_Enum.None, MethodVisibilityType_Enum.VisibleWhenControlExists, "LineSeparatorTitle_{InternalName}.Click", true)]
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator",typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]

    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
		/// <summary>
		/// When unset, the default comes from the Label case of GetDefaultValue, which spaces out
		/// the node's InternalName. InternalCaption also displays this value.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
        {
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// GetWebForm writes this as the title attribute of the clickable header. IsVisibleProperty
		/// shows it only when the form does not use the UI builder generator.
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
		/// Chooses the closed classes in GetWebForm and makes AppendLineSeparatorInitializtionCode
		/// emit hiding code. IsVisibleProperty shows it only while the node has children, because a
		/// childless separator has no content section to collapse.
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
		/// Only GetAbstractWebForm reads this, and it is visible only with the UI builder
		/// generator. Its default comes from WebFormHelper through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
        {
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Base class for the title textblock. GetWebForm also uses it on its own when the node has
		/// no children, and the LabelOpenTheme and LabelCloseTheme defaults are built from it.
		/// </summary>
		[NodePropertyDefinition]
        [Category("Theme")]
        [BaseClassType(BaseClassTypesEnum.Label)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("TextBlock_LineSeparator")]
        [Description("Label Class")]
        public ClassType LabelTheme
        {
            get { return GetClassType("LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Read-only. Defaults to LabelTheme plus the suffix Close, so the default
        /// TextBlock_LineSeparator becomes TextBlock_LineSeparatorClose. GetWebForm uses it for the
        /// title when the node starts collapsed.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [ReadOnly(true)]
        [Description("Label Closed Class")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType("LabelCloseTheme"); }
        }

        /// <summary>
        /// Read-only in the grid. Defaults to LabelTheme plus Open, for example
        /// TextBlock_LineSeparatorOpen, and styles the title when the node starts expanded.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Description("Label Opoen Class")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType("LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Header section class. It is used directly only for a childless node and is the base for
        /// SectionOpenTheme and SectionCloseTheme.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseClassType(BaseClassTypesEnum.Container)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Section_LineSeparator")]
        [Description("Section Class")]
        public ClassType SectionTheme
        {
            get { return GetClassType("SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionTheme plus Open, for example Section_LineSeparatorOpen. It is the
        /// class of an expanded header and the first class passed to the click script.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [Description("Section Open Class")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType("SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionTheme plus Close, for example Section_LineSeparatorClose. It is the
        /// class of a collapsed header and the second class passed to the click script.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [ReadOnly(true)]
        [Description("Section Closed Class")]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType("SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base for the content section's open and closed classes. The content section is emitted
        /// only when the node has children.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseClassType(BaseClassTypesEnum.Container)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Section_LineSeparatorContent")]
        [Description("Section Content Class")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType("SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionContentTheme plus Open, for example Section_LineSeparatorContentOpen.
        /// It is the class of an expanded content section and the third argument of the click
        /// script.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [ReadOnly(true)]
        [Description("Section Content Open Class")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType("SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionContentTheme plus Close. It is the fourth argument of the click
        /// script and the class of the content section when the node starts collapsed.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [ReadOnly(true)]
        [Description("Section Content Closed Class")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType("SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }

		/// <summary>
		/// Decides designer visibility for each property name. TranslationEnabled is true when the
		/// root form uses the UI builder generator: then ResponsiveSizes is shown, and otherwise
		/// the tooltip and theme classes are. A name with no case throws, so every property that
		/// names a visibility resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool TranslationEnabled =(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Generator_UI_Builder;
			switch(propertyName)
            {
				case "ResponsiveSizes":
					return TranslationEnabled;
				case "Tooltip":
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
					return !TranslationEnabled;
				case "StartCollapsed":
					return this.Children.Count > 0;
				case "LabelCloseTheme":
				case "LabelOpenTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// Open and closed classes only matter when there is content to toggle, so a
					// childless node hides them whatever the generator.
					if (this.Children.Count <= 0)
						return false;
					return !TranslationEnabled;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		
		/// <summary>
		/// Computes defaults for properties whose value is resolved here and returns true whenever
		/// the resulting value is not null. A name with no case throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "Label":
					// Inserts a space between each lowercase letter and a following uppercase
					// letter. An InternalName of customerAddressLine gives customer Address Line,
					// while runs of capitals such as ABCDef stay unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "LabelOpenTheme":
					// Each derived class takes the current base theme's text and appends Open or
					// Close, so it follows the base theme until set explicitly. If the base theme
					// is null, String.Format yields just the suffix, for example Open.
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));						
					break;
				case "LabelCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));	
					break;
				case "SectionOpenTheme":
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));			
					break;
				case "SectionCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));			
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));					
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "ResponsiveSizes":
					// If the helper yields null, the method returns false.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return (value != null);
		}
		
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// A childless separator is an error only under the UI builder generator. With other
		/// generators GetWebForm renders it as a plain title. The error message carries
		/// InternalName and Label, and its position points the designer at this node.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count != 0)
                return true;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Generator_UI_Builder)
				return true;

			output.Add(new OutputError(String.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
			return false;
        }

		/// <summary>
		/// Lists the child node types the designer accepts here. The FiltersNode check comes first,
		/// so a separator inside both a filters and an attributes parent gets the filter list.
		/// Group, columns, tabs and nested separators are accepted in every context.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
        {
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-like children such as variables, attributes
				// and actions are added before the general list.
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
				}
				yield return typeof(ActionsNode);
				yield return typeof(AttributesNode);
				yield return typeof(WebComponentNode);
				yield return typeof(EmbeddedPageNode);
				yield return typeof (ImageNode);
				yield return typeof(TextBlockNode);
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(LayoutContentNode);
				yield return typeof(FreeStyleGridNode);
				yield return typeof(MultipleSelectionNode);
				yield return typeof(UserRegionNode);
				yield return typeof(QueryViewerNode);
				yield return typeof(WizardMainNode);
				// SDT variable nodes are offered only when CommonHelpers finds the separator
				// inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

		/// <summary>
		/// Yields nothing inside attributes or filters sections. Elsewhere it yields the eight add
		/// commands below, in this order.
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

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when Label is null or empty, so the caption is
				// never blank because of an empty Label.
				return string.IsNullOrEmpty(Label) ? base.InternalCaption : Label;
			}
		}
		
		/// <summary>
		/// Builds the abstract layout as an outer container section with two items. The first item
		/// is a header section holding the title textblock, and the second is the content section
		/// produced by the responsive helper from ResponsiveSizes. Class names here are fixed
		/// open-state names, not the theme properties, and the content control name is registered
		/// in the root form's NonDeletableTables before any markup is built.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			var section = (this.FormDesignerPart.RootElement as WebFormNode);
			string contentName = GetControlNameFromId("LineSeparatorContent");
			section.NonDeletableTables.Add(contentName);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			// The helper appends the content section and its children to sb itself. It runs
			// between BeginSectionItem and EndSectionItem so the content lands inside the second
			// item of the container.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
			return sb.ToString();
		}
		
		/// <summary>
		/// Emits the classic form markup in one of three shapes: a collapsed header plus content,
		/// an expanded header plus content, or, with no children, a lone titled section. Any null
		/// theme property is written as an empty class string.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			if(this.Children.Count > 0)
			{
				// Both branches build a header whose onclick calls ChangeDivClassAndColapseDiv
				// with four classes in the same order: header open, header closed, content open,
				// content closed. Only the initial header, title and content classes differ
				// between the branches.
				if(this.StartCollapsed)
				{
					var anchorAttributes = new Dictionary<string, string>();
					anchorAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					anchorAttributes.Add("class", (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty));
					anchorAttributes.Add("title", this.Tooltip);
					anchorAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '"+(SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty)+"', '"+ (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '"+ (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '"+ (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");					
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(anchorAttributes, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty), this.Label));
					// The header section is closed before the content section opens, so the two
					// are siblings and the content section stays open for the children written
					// next.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty)));
				}
				else
				{
					var divAttributes = new Dictionary<string, string>();
					divAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '"+(SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty)+"', '"+ (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '"+ (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '"+ (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					divAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					divAttributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					divAttributes.Add("title", this.Tooltip);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divAttributes, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty), this.Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)));
				}
				// Children are written into the content section, which is closed here, matching
				// the BeginSection from whichever branch ran.
				WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			else
			{
				// Without children there is nothing to collapse, so this section has no id,
				// onclick or tooltip and uses only SectionTheme and LabelTheme.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((SectionTheme != null ? SectionTheme.ToString() : string.Empty)));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelTheme != null ? LabelTheme.ToString() : string.Empty), this.Label));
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
		/// When StartCollapsed is set, appends three statements that hide the content and apply
		/// closed classes; otherwise it appends nothing. The class names are fixed
		/// Section_LineSeparator names, not the theme properties.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if(this.StartCollapsed) 
			{
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent")+".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent")+".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader")+".Class = StyleClass:Section_LineSeparatorClose");
			}
		}

		/// <summary>
		/// Implements the TitleClick MethodDef by emitting an If/Else block. If the content is
		/// visible it is hidden and the closed classes are applied; otherwise it is shown and the
		/// open classes are applied. Returns null for a childless node, which GetWebForm renders
		/// without a content section.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if(Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If "+GetControlNameFromId("LineSeparatorContent")+".Visible");
				sb.AppendLine("" + GetControlNameFromId("LineSeparatorContent")+".Visible = False");
				sb.AppendLine("" + GetControlNameFromId("LineSeparatorContent")+".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine("" + GetControlNameFromId("LineSeparatorHeader")+".Class = StyleClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				sb.AppendLine("" + GetControlNameFromId("LineSeparatorContent")+".Visible = True");
				sb.AppendLine("" + GetControlNameFromId("LineSeparatorContent")+".Class = StyleClass:Section_LineSeparatorContentOpen");
				sb.AppendLine("" + GetControlNameFromId("LineSeparatorHeader")+".Class = StyleClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			return null;
		}


		
		/// <summary>
		/// Returns null for every method definition passed in.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition passed in.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
        {
			return false;
        }		
    }   
}
