/*
 * Defines a web panel designer node that renders a titled header above a content section holding
 * its child nodes. When it has children, clicking the header hides or shows the content and swaps
 * "Open"/"Close" theme classes. Without children it renders only the title. Theme and layout
 * settings live in the node's property bag. GetDefaultValue builds each Open/Close class by
 * appending a suffix to a base class, and IsVisibleProperty shows or hides these settings
 * depending on the form's generator and on whether the node has children. GetWebForm and
 * GetAbstractWebForm produce the form markup, while GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit the event code that switches the same controls at run
 * time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Diagnostics;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Utils;
using LanviRa.Resources;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids passed to GetControlNameFromId below ("LineSeparatorContainer",
	/// "LineSeparatorContent", "LineSeparatorTitleTextblock", "LineSeparatorHeader") are the first
	/// arguments of these ControlDef declarations, so renaming one requires renaming the other.
	/// </summary>
	[ControlDef("LineSeparatorContainer", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "LineSeparatorContent_{InternalName}", false)]
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "LineSeparatorHeader_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.ClientSide,MethodVisibilityType_Enum.Hidden,"LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator,
		INodeGetDefaultValue, INodeIsVisibleProperty,
		IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// The "Label" case of GetDefaultValue supplies the default by inserting a space at each
		/// lowercase-to-uppercase boundary of InternalName. GetWebForm uses it as the title text,
		/// and InternalCaption prefers it when it is non-empty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinitionAttribute]
		[Description("Title")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Rendered as the header's title attribute in both collapsible branches of GetWebForm.
		/// IsVisibleProperty hides it under the Bootstrap generator.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Chooses whether GetWebForm starts with the Close or the Open classes, and whether
		/// AppendLineSeparatorInitializtionCode emits hiding code. It is visible only when the node
		/// has children, because without children there is nothing to collapse.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("OnAddOrRemoveNode")]
		[NodePropertyDefinitionAttribute]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only under the Bootstrap generator. Its default comes from
		/// WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection, and only
		/// GetAbstractWebForm consumes it.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Base class for the title text block. LabelOpenTheme and LabelCloseTheme derive from it,
		/// and GetWebForm applies it directly only when the node has no children.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.TextLeft)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[Description("Label Class")]
		[DefaultValue("TextBlock_LineSeparator")]
		public ClassType LabelTheme
		{
			get { return (ClassType)GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Has no setter; its default is the formatted LabelTheme followed by "Close". For example,
		/// a LabelTheme shown as TextBlock_LineSeparator yields TextBlock_LineSeparatorClose.
		/// </summary>
		[Description("Label Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public ClassType LabelCloseTheme
		{
			get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
		}

		/// <summary>
		/// Its default is the formatted LabelTheme followed by "Open". GetWebForm applies it to the
		/// title when StartCollapsed is false.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]
		[Description("Label Opoen Class")]
		public ClassType LabelOpenTheme
		{
			get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Used as the header section class only when the node has no children. It is also the base
		/// that SectionOpenTheme and SectionCloseTheme are derived from.
		/// </summary>
		[Description("Section Class")]
		[Category("Theme")]
		[NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.Section)]
		[DefaultValue("Section_LineSeparator")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get { return (ClassType)GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// Its default is SectionTheme followed by "Open". It is the header class when the form
		/// starts expanded, and the first argument of the onclick call.
		/// </summary>
		[Description("Section Open Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Its default is SectionTheme followed by "Close". It is the header class when
		/// StartCollapsed is true, and the second argument of the onclick call.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class for the content section that holds the children. The content Open/Close
		/// variants are derived from it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Section_LineSeparatorContent")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.Section)]
		[NodePropertyDefinition]
		[Description("Section Content Class")]
		[Category("Theme")]
		public ClassType SectionContentTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		/// <summary>
		/// Its default is SectionContentTheme followed by "Open". It is the starting content class
		/// when the form starts expanded, and the third onclick argument.
		/// </summary>
		[Description("Section Content Open Class")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		/// <summary>
		/// Its default is SectionContentTheme followed by "Close". It is the starting content class
		/// when StartCollapsed is true, and the fourth onclick argument.
		/// </summary>
		[Description("Section Content Closed Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		public ClassType SectionContentCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Decides property-grid visibility from two facts: whether the root form uses the
		/// Bootstrap generator, and whether this node has children. Any property name without a
		/// case throws, so a new property marked with a visibility resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isBoostrap4 = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;

			switch (propertyName)
			{
				case "ResponsiveSizes":
					return isBoostrap4;
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// The Open/Close classes matter only for the collapsible output that
					// GetWebForm builds when there are children, and they are hidden under
					// Bootstrap.
					return this.Children.Count > 0 && !isBoostrap4;
				case "StartCollapsed":
					return this.Children.Count > 0;
				case "Tooltip":
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
					return !isBoostrap4;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion
		#region INodeGetDefaultValue Members

		/// <summary>
		/// Computes the default for each property that declares a default resolver. Each Open/Close
		/// class wraps the base class's formatted value plus a suffix in a new ClassType. Unknown
		/// names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "LabelOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "Label":
					// For example, "CustomerOrderTotal" becomes "Customer Order Total", while
					// "ABC" stays "ABC" because it contains no lowercase letter followed by an
					// uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "LabelCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "SectionOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// The ClassType cases always create a value and Regex.Replace returns a string, so
			// only a null from the ResponsiveSizes helper makes this return false.
			return value != null;
		}
		#endregion

		#region IGetRowsCells Members
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region Validations
		/// <summary>
		/// Under the Bootstrap generator a node without children adds a warning, naming the node
		/// and its label, and fails validation. Under any other generator, or when the node has
		/// children, validation passes.
		/// </summary>
		override protected bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count == 0)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap)
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}
			return true;
		}
		#endregion

		/// <summary>
		/// The allowed child types depend on the enclosing section. The FiltersNode check runs
		/// first, so a node under both kinds of section gets the short filter list. Group, columns,
		/// tabs and nested separator nodes are allowed everywhere.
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
				// Inside an attributes section, field-level nodes are added to the general list
				// rather than replacing it.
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

				// SDT variables are offered only when the node sits inside an SDT.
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

		#region Commands
		/// <summary>
		/// Offers the grid, attribute, SDT and multiple-selection commands only outside attributes
		/// and filters sections. Inside either one the sequence is empty.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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
		#endregion

		#region IAbstractWebFormGenerator Members
		/// <summary>
		/// Builds the layout as an outer container section with two items. The first is a header
		/// section holding the title. The second is the responsive content section. Each Begin call
		/// is matched by an End call in reverse order, so reordering these appends breaks the
		/// nesting. The class names here are fixed "Open" names and ignore StartCollapsed and the
		/// theme properties.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
			string id = GetControlNameFromId("LineSeparatorContent");
			// Records the content section's name in the root form's NonDeletableTables before the
			// children are laid out into it.
			webForm.NonDeletableTables.Add(id);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(id, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
			return sb.ToString();
		}
		#endregion

		#region IWebFormGenerator Members
		/// <summary>
		/// With children, writes a header section whose onclick passes the four Open/Close classes
		/// to the client script ChangeDivClassAndColapseDiv, then a content section containing the
		/// children. The starting classes come from StartCollapsed. Without children, only a
		/// section with the title is written, and there is no toggle.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Children.Count > 0)
			{
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				if (this.StartCollapsed)
				{
					attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					attributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					attributes.Add("title", Tooltip);
					// Any null theme becomes an empty quoted argument. For example, with only
					// SectionCloseTheme set to X, the call reads
					// ChangeDivClassAndColapseDiv(event, '', 'X', '', '').
					attributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					// The content starts with the Close content class. The children are generated
					// into it by GenerateAttributesInFormSection.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					attributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					attributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					attributes.Add("title", Tooltip);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// No content section is written here, so a childless node has nothing to toggle,
				// which matches GenerateTitleClickEvent returning null.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			return sb.ToString();
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19917;
		}

		#region lineSeparator logic
		/// <summary>
		/// Emits startup statements only when StartCollapsed is true: it hides the content and sets
		/// the header and content to the fixed Close theme classes. Otherwise it appends nothing,
		/// and the rendered Open state stays as it is.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (this.StartCollapsed)
			{
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
			}
		}

		/// <summary>
		/// With children, emits an If/Else on the content's Visible flag. For example, visible
		/// content becomes hidden, and both the content and the header get the fixed "Close"
		/// classes; the Else branch restores visibility and the "Open" classes. Without children it
		/// returns null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns no parameters for any method definition.
		/// </summary>
		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition.
		/// </summary>
		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region Caption
		/// <summary>
		/// Uses Label when it is non-null and non-empty, and falls back to the base caption
		/// otherwise.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(this.Label))
				{
					return Label;
				}
				else
				{
					return base.InternalCaption;
				}
			}

		}
		#endregion


	}
}
