/*
 * Defines a web panel designer node that draws a titled separator line and, once it has children,
 * a collapsible section with a header and a content area. The properties are stored in the node's
 * property bag: IsVisibleProperty and GetDefaultValue resolve their visibility and their defaults,
 * and several theme classes are derived from base classes by adding an Open or Close suffix.
 * GetWebForm and GetAbstractWebForm build markup from these values, with the content area named
 * after the LineSeparatorContent control. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit event code that shows or hides that content area and
 * swaps its classes. GetSupportChildsTypes and GetCommands limit what can be placed inside the
 * node, depending on which parent nodes enclose it.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Reflection;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each ControlDef matches an id passed to GetControlNameFromId below.
	/// The MethodDef name matches the BaseDesignerNodeMethodImplementer on GenerateTitleClickEvent.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.HtmlOnly, "LineSeparatorContainer_{InternalName}", false)]	
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Div, ControlVisibilityType_Enum.HtmlOnly, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Div, ControlVisibilityType_Enum.HtmlOnly, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Div, ControlVisibilityType_Enum.HtmlOnly, "LineSeparatorContent_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.HtmlOnly, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region NodeProperties
		/// <summary>
		/// The default comes from the Label case of GetDefaultValue, which splits InternalName into
		/// words.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Label
		{
			get {return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Hidden in Smart mode. It is emitted as the header's title attribute only when the node
		/// has children.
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
		/// Only shown when the node has children. It selects the closed classes in GetWebForm and
		/// makes AppendLineSeparatorInitializtionCode emit its collapse lines.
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
		/// Visible only in Smart mode. Its default comes from WebFormHelper, and GetAbstractWebForm
		/// passes it to the responsive content generator.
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
		/// Used directly when the node has no children. It is also the base of LabelOpenTheme and
		/// LabelCloseTheme.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseClassType(BaseClassTypesEnum.TEXTBLOCK)]
		[DefaultValue("TextBlock_LineSeparator")]
		[Description("Label Class")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Has no setter, so it only ever holds its resolved default, which is LabelTheme plus
		/// Close.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[ReadOnly(true)]	
		[Description("Label Closed Class")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]	
		[Description("Label Opoen Class")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Wraps the whole separator only in the childless form of GetWebForm.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseClassType(BaseClassTypesEnum.TABSECTION)]
		[DefaultValue("Section_LineSeparator")]
		[Description("Section Class")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// If SectionTheme prints as Section_LineSeparator, the default becomes
		/// Section_LineSeparatorOpen.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]	
		[Description("Section Open Class")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base of the content Open and Close classes, which are applied to the
		/// LineSeparatorContent section.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseClassType(BaseClassTypesEnum.TABSECTION)]
		[DefaultValue("Section_LineSeparatorContent")]
		[Description("Section Content Class")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		[Description("Section Content Open Class")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		[Description("Section Content Closed Class")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}
		#endregion
		#region Designer Properties Visibility
		/// <summary>
		/// Reads the generator mode from the form's root, which this code assumes is a WebFormNode.
		/// Any property that has a visible resolver but is not listed here throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isSmart = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smart;
			switch (propertyName)
			{
				case "SectionTheme":
				case "SectionContentTheme":
				case "LabelTheme":
				case "Tooltip":
					return !isSmart;
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
				case "LabelOpenTheme":
				// The derived classes are used only by the collapsible markup that GetWebForm
				// builds for a node with children, so they are hidden when the node is empty.
				case "LabelCloseTheme":
					if (Children.Count <= 0)
						return false;
					return !isSmart;
				case "ResponsiveSizes":
					return isSmart;
				case "StartCollapsed":
					return Children.Count > 0;
				// Reaching this branch means a property was given a visibility resolver without a
				// matching case here.
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		#endregion
		#region Designer Properties Default Values

		/// <summary>
		/// Fills value and returns true when a value was produced. A null result, for example from
		/// the ResponsiveSizes helper, returns false. Unknown names throw instead of returning
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Label":
					// Inserts a space only where a lowercase letter meets an uppercase one.
					// CustomerInfo becomes "Customer Info", while HTMLView stays unchanged because
					// no lowercase letter comes before an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "SectionOpenTheme":
					// The suffix is added to the base class's string form. A SectionTheme of
					// Section_LineSeparator gives Section_LineSeparatorOpen, and the Close cases
					// below give Section_LineSeparatorClose in the same way.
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
				case "LabelOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;	
				case "LabelCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return value != null;
		}
		
		#endregion
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#region Base Methods Overrides

		/// <summary>
		/// Only Smart mode rejects an empty separator. It adds a warning that points at this node
		/// and reports the node as invalid.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smart)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows the Label in the designer tree and falls back to the base caption when the Label
		/// is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get 
			{
				if (string.IsNullOrEmpty(this.Label))
					return base.InternalCaption;
				return Label; 
			}
		}

		/// <summary>
		/// The result depends on the enclosing nodes. Inside a FiltersNode only four simple types
		/// are offered, and this check comes first, so it also wins when an AttributesNode encloses
		/// the node too. Otherwise an enclosing AttributesNode adds attribute-level types to the
		/// general list, and SDTVariableNode is offered only inside an SDT. The last four container
		/// types, including LineSeparatorNode itself, are offered in every case, so separators can
		/// nest.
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
		#region Menu Commands
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside attribute or filter sections no commands are offered at all.
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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
		#endregion

		/// <summary>
		/// Does nothing unless StartCollapsed is set. It then emits the same three statements as
		/// the collapse branch of GenerateTitleClickEvent, using the same literal class names
		/// rather than the theme properties.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (StartCollapsed)
			{
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
			}
		}

		#region Abstract Web Form
		/// <summary>
		/// Registers the content control name in NonDeletableTables before it builds anything. The
		/// markup is an outer container section with two items: a header section holding the title
		/// text block, then the responsive content area. It always uses the Open classes, whatever
		/// StartCollapsed holds.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			string rootAttribute = GetControlNameFromId("LineSeparatorContent");
			webFormNode.NonDeletableTables.Add(rootAttribute);

			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			sb.Append(WebLayoutHelper.BeginSectionItem());

			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));	
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// Lays out the children inside the content section, named rootAttribute, according to
			// ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(rootAttribute, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}
		#endregion
		/// <summary>
		/// With children, emits a header div whose click handler swaps classes, followed by a
		/// content section that holds the children. Without children, emits only a themed section
		/// around the title.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, string> header;

			if (Children.Count > 0)
			{
				if (StartCollapsed)
				{
					header = new Dictionary<string, string>();
					header.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					// A null theme is emitted as an empty class instead of throwing.
					header.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					header.Add("title", Tooltip);
					// The four handler arguments are always section open, section close, content
					// open and content close, in that order. The label classes are not passed to
					// it.
					header.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(header, FormDesignerPart.Model));
					sb.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					// The content section starts with the closed class to match the closed header.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
				}
				else
				{
					header = new Dictionary<string, string>();
					header.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					header.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					header.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					header.Add("title", Tooltip);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(header, FormDesignerPart.Model));
					sb.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
				}
				// The children are written into whichever content section was just opened, and the
				// following EndSection closes it.
				WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			else
			{
				// The childless form has no id, no tooltip and no click handler, so it cannot
				// collapse.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				sb.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			return sb.ToString();
		}

		#region Help Properties 
		public override int GetHelpPageId()
		{
			return 19917;
		}
		#endregion 
		#region Event Methods
		/// <summary>
		/// Returns null when the node has no children, since there is no content to toggle.
		/// Otherwise it emits an If on the content's current Visible value: a visible area is
		/// hidden and given the Close classes, and a hidden one is shown and given the Open
		/// classes.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{

			if (Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns null for every method definition, so no parameters are generated.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion
	}
}
