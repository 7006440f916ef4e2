/*
 * Defines a designer node for a titled separator in a web panel that can collapse and expand the
 * controls nested inside it. Each setting is kept in the node's property bag. The Open and Close
 * theme classes are derived from a base class name in GetDefaultValue, and IsVisibleProperty shows
 * or hides settings depending on whether the root form uses the SPA generator and whether the node
 * has children. GetAbstractWebForm builds the responsive layout and GetWebForm builds the classic
 * one, where a clickable header swaps classes through a script call.
 * AppendLineSeparatorInitializtionCode and GenerateTitleClickEvent emit the event code that
 * collapses the content at start and toggles it on each click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Environment;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.UI;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.AssignmentWizard;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids declared here ("LineSeparatorContainer", "LineSeparatorContent",
	/// "LineSeparatorHeader", "LineSeparatorTitleTextblock") are the ones passed to
	/// GetControlNameFromId below. The TitleClick method name matches the
	/// BaseDesignerNodeMethodImplementer attribute on GenerateTitleClickEvent.
	/// </summary>
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Tag, ControlVisibilityType_Enum.Design, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Tag, ControlVisibilityType_Enum.Design, "LineSeparatorContent_{InternalName}", false)]
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Tag, ControlVisibilityType_Enum.Design, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Tag, ControlVisibilityType_Enum.Design, "LineSeparatorHeader_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// When no Label is set, GetDefaultValue's "Label" case splits InternalName at each
		/// lower-to-upper case boundary. InternalCaption also shows Label once it is non-empty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		[NodePropertyDefinition()]
		public string Label
		{
			get { return base.GetPropertyValue<string>("Label"); }
			set { this.SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Shown only for non-SPA forms (see IsVisibleProperty). GetWebForm writes it as the
		/// header's title attribute.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return base.GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Shown only when the node has children. When true, GetWebForm renders the Close classes,
		/// and AppendLineSeparatorInitializtionCode emits code that hides the content.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return base.GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only for SPA forms. Its default comes from
		/// WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection, and GetAbstractWebForm
		/// passes it on to lay out the children.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Base name for both label variants: GetDefaultValue appends "Open" or "Close" to its
		/// string form. With the default "TextBlock_LineSeparator", LabelOpenTheme becomes
		/// "TextBlock_LineSeparatorOpen".
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Class")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { this.SetPropertyValue("LabelTheme", value); }
		}
		/// <summary>
		/// This property has no setter, so only the default derived from LabelTheme can supply its
		/// value.
		/// </summary>
		[Description("Label Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Opoen Class")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { this.SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// GetWebForm uses this class for the plain section only when the node has no children.
		/// Otherwise it serves only as the base name for SectionOpenTheme and SectionCloseTheme.
		/// </summary>
		[Description("Section Class")]
		[Category("Theme")]
		[NodePropertyDefinition()]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Style)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { this.SetPropertyValue("SectionTheme", value); }
		}

		[Description("Section Open Class")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { this.SetPropertyValue("SectionOpenTheme", value); }
		}
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { this.SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base name for the class of the content section that wraps the children.
		/// "Section_LineSeparatorContent" yields "Section_LineSeparatorContentOpen" and
		/// "Section_LineSeparatorContentClose".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.Style)]
		[NodePropertyDefinition()]
		[Description("Section Content Class")]
		[Category("Theme")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { this.SetPropertyValue("SectionContentTheme", value); }
		}
		[Description("Section Content Open Class")]
		[ReadOnly(true)]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { this.SetPropertyValue("SectionContentOpenTheme", value); }
		}
		[Description("Section Content Closed Class")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { this.SetPropertyValue("SectionContentCloseTheme", value); }
		}
		#endregion

		#region IPropertyDesignerVisibleResolver implementation
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The SPA check is evaluated on every call, so visibility follows the root form's
			// current generator setting.
			bool spaPanel = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusSPA;
			switch (propertyName)
			{
				case "StartCollapsed":
					// Collapsing only makes sense when there is content to hide, so this setting
					// is hidden for a childless separator.
					return this.Children.Count > 0;
				case "Tooltip":
				case "SectionTheme":
				case "SectionContentTheme":
				case "LabelTheme":
					return !spaPanel;
				case "ResponsiveSizes":
					return spaPanel;
				case "SectionOpenTheme":
				case "LabelOpenTheme":
				case "SectionCloseTheme":
				case "LabelCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// The Open and Close variants are used only by GetWebForm's collapsible
					// branch, which is non-SPA and runs only when the node has children.
					return this.Children.Count > 0 && !spaPanel;
				default:
					// Any name without a case here throws, so each property that carries a
					// visibility resolver needs a case in this switch.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Derived class names are formatted from the base value in the given property bag, not
		/// from this node's own getters. For example, SectionTheme "Section_LineSeparator" gives
		/// SectionCloseTheme "Section_LineSeparatorClose". If the base value is null, string.Format
		/// treats it as empty, giving just "Close".
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SectionCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "LabelCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "Label":
					// The pattern inserts a space between a lowercase letter and the uppercase
					// letter that follows it. For example, "OrderHeaderInfo" becomes "Order Header
					// Info", while runs of capitals such as "SDTData" stay unsplit before "Data".
					value = System.Text.RegularExpressions.Regex.Replace((string)properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					// Every property with a default-value resolver needs a case here, or asking
					// for its default throws.
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// Reports false only when the chosen case produced null, for example if the
			// responsive-sizes helper returns null.
			return value != null;
		}

		#endregion

		#region IGetRowsCells Members


		public string[][] GetRowsCells()
		{
			// Rows and cells are computed entirely by WebFormHelper from this node.
			return WebFormHelper.GetRowsCells(this);	
		}

		#endregion

		#region BasePartNode members

		protected override bool InternalValidateData(OutputMessages output)
		{
			// A childless separator is rejected only under the SPA generator. In non-SPA forms it
			// is allowed, and GetWebForm renders it as a plain titled section.
			if (this.Children.Count == 0)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusSPA)
				{
					output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, Label),
						MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Allowed child types depend on the node's ancestors. Under FiltersNode only simple
		/// controls are allowed. Under AttributesNode, field-level controls are added to the
		/// general set. The four container types at the end are allowed in every case, including
		/// nesting another LineSeparatorNode.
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
				// Inside an AttributesNode, TextBlockNode is yielded here and again in the general
				// list below.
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
				// SDT variable children are offered only when this node sits inside an SDT
				// structure, as judged by CommonHelpers.IsInsideSDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion

		#region IGetCommands members
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Grid, attribute, SDT and multiple-selection wizards are offered only outside
			// attribute and filter sections. Inside those sections the sequence is empty.
			if (!IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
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
		#endregion

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while Label is null or empty, so the tree never
				// shows a blank caption.
				if (string.IsNullOrEmpty(Label))
				{
					return base.InternalCaption;
				}
				return Label;
			}
		}

		#region IHelpContextIdProvider Members

		public override int GetHelpPageId()
		{
			return 19917;
		}
		#endregion

		#region Internal
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			// When StartCollapsed is false, nothing is appended and the content starts visible.
			// The class names are fixed literals rather than the theme properties, and they match
			// the collapse branch of GenerateTitleClickEvent, so the first click reopens the
			// content.
			if (StartCollapsed)
			{
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
			}
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Builds the responsive layout as a container section with two items: a header section
		/// holding the title text block, and the content generated from ResponsiveSizes. The fixed
		/// Open classes are used here, so a collapsed start depends on the initialization code.
		/// Each Begin call is paired with an End call, and the appends must keep this nesting
		/// order.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			string id = null;
			WebFormNode table = (this.FormDesignerPart.RootElement as WebFormNode);
			id = this.GetControlNameFromId("LineSeparatorContent");
			// Registers the content control's id with the root form as a table that must not be
			// deleted, before any markup is built.
			table.NonDeletableTables.Add(id);

			StringBuilder html = new StringBuilder();
			html.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
			html.Append(WebLayoutHelper.BeginSectionItem());

			// header
			html.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			html.Append(WebLayoutHelper.BeginSectionItem());
			html.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
			html.Append(WebLayoutHelper.EndSectionItem());
			html.Append(WebLayoutHelper.EndSection());
			html.Append(WebLayoutHelper.EndSectionItem());

			// content
			html.Append(WebLayoutHelper.BeginSectionItem());
			// The content section is emitted by the helper under the same id registered above,
			// with the children laid out by ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(id, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref html, webFormPart);
			html.Append(WebLayoutHelper.EndSectionItem());
			html.Append(WebLayoutHelper.EndSection());
			return html.ToString();
		}

		#endregion

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder html = new StringBuilder();

			// With children, a clickable header and a collapsible content section are produced.
			// Without children, only a plain section with the title is produced, with no click
			// handler.
			if (this.Children.Count > 0)
			{
				if (StartCollapsed)
				{
					Dictionary<string, string> attributesSectionHeader = new Dictionary<string, string>();
					attributesSectionHeader.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					// While collapsed, the header starts with the Close class. A null theme
					// becomes an empty class string.
					attributesSectionHeader.Add("class", (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty));
					attributesSectionHeader.Add("title", Tooltip);
					// The script arguments are passed in a fixed order: header open, header close,
					// content open, content close. The expanded branch passes the same order, so
					// the script toggles between the same pairs either way.
					attributesSectionHeader.Add("onclick", string.Concat(new string[] { "ChangeDivClassAndColapseDiv(event, '", (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty), "', '", (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty), "', '", (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty), "', '", (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty), "')" }));
					html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesSectionHeader, this.FormDesignerPart.Model));
					// The label uses the Close class to match the collapsed header.
					html.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
					html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					// The content section is left open here and closed after the children are
					// generated. Each branch must therefore leave exactly one section open.
					html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
				}
				else
				{
					Dictionary<string, string> attributesSection = new Dictionary<string, string>();
					attributesSection.Add("onclick", string.Concat(new string[] { "ChangeDivClassAndColapseDiv(event, '", (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty), "', '", (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty), "', '", (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty), "', '", (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty), "')" }));
					attributesSection.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					attributesSection.Add("class", (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty));
					attributesSection.Add("title", Tooltip);
					html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesSection, this.FormDesignerPart.Model));
					html.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
					html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
				}
				// Generates the child controls inside the still-open content section.
				WebFormHelper.GenerateAttributesInFormSection(this, ref html, webFormPart);
				html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			else
			{
				// Childless rendering uses the base SectionTheme and LabelTheme, because there is
				// nothing to collapse.
				html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				html.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
				html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			return html.ToString();
		}
		#endregion

		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			// With no children there is nothing to toggle, so null is returned instead of event
			// code.
			if (this.Children.Any())
			{
				StringBuilder sb = new StringBuilder();

				// The event branches on the content's current Visible value. It hides the content
				// and applies the Close classes, or shows it and applies the Open classes, to the
				// header and content together.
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

			return null;
		}

		#region IMethodsGenerator Members
		/// <summary>
		/// The TitleClick event takes no parameters, and user-edited parameters are not kept when
		/// the event is regenerated.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion


	}
}
