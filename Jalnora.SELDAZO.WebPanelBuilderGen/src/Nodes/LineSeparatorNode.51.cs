/*
 * Models a labelled separator in the form designer that can gather child nodes into a section the
 * user can collapse. Each property is read from and written to the node's property bag by name.
 * The resolver attributes route visibility and default-value questions to IsVisibleProperty and
 * GetDefaultValue, and both throw for any name they do not handle. The Open and Close theme
 * classes are derived by adding "Open" or "Close" to a base theme class. GetWebForm writes markup
 * with a header section and a content section. GetAbstractWebForm and AppendUserControlLoadCode
 * both refer to the same "LineSeparatorContent" control name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using System.Text.RegularExpressions;
using LanviRa.Resources;

using CommonWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the two cells whose ids, "LineSeparatorHeader" and "LineSeparatorContent", are
	/// later passed to GetControlNameFromId to name the header and content sections.
	/// </summary>
	[ControlDef("LineSeparatorHeader", ControlType_Enum.HtmlTd, ControlVisibilityType_Enum.TableCell, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.HtmlTd, ControlVisibilityType_Enum.TableCell, "LineSeparatorContent_{InternalName}", false)]
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName",
		CaptionProperties = "Label")]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// Has no default of its own: GetDefaultValue builds it from InternalName, and
		/// InternalCaption shows it in place of the base caption.
		/// </summary>
		[Description("Title")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { this.SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Written as the title attribute of the header section, and only in the branch of
		/// GetWebForm for nodes with children; IsVisibleProperty hides it in Theme mode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Chooses which of the two header branches GetWebForm takes and is also copied into the
		/// user control load code; it is shown only while the node has children.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Visible only when the root generator is Theme, the same mode in which
		/// InternalValidateData requires children; its default comes from the attributes-section
		/// helper.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#region Header

		/// <summary>
		/// Used directly on the label only when the node has no children; otherwise it is the base
		/// from which LabelOpenTheme and LabelCloseTheme are derived.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Class")]
		[Category("Theme")]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		public ClassType LabelTheme
		{
			get { return (ClassType)GetClassType(this, "LabelTheme"); }
			set { this.SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Has only a getter, so its value comes from GetDefaultValue; with the default LabelTheme
		/// "TextBlock_LineSeparator" it resolves to "TextBlock_LineSeparatorClose".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Closed Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public ClassType LabelCloseTheme
		{
			get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
		}

		/// <summary>
		/// Resolved from LabelTheme plus "Open", for example "TextBlock_LineSeparatorOpen";
		/// GetWebForm uses it for the label when the section starts expanded.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Opoen Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public ClassType LabelOpenTheme
		{
			get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
			set { this.SetPropertyValue("LabelOpenTheme", value); }
		}


		#endregion Header

		#region Section

		/// <summary>
		/// Class of the single section written when the node has no children, and the base for
		/// SectionOpenTheme and SectionCloseTheme.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Class")]
		[Category("Theme")]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		public ClassType SectionTheme
		{
			get { return (ClassType)GetClassType(this, "SectionTheme"); }
			set { this.SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// Defaults to SectionTheme plus "Open", for example "Section_LineSeparatorOpen"; it is the
		/// header class of an expanded section and the first class passed to the onclick handler.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[Description("Section Open Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public ClassType SectionOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
			set { this.SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Defaults to SectionTheme plus "Close"; it is the header class when StartCollapsed is
		/// true and the second class passed to the onclick handler.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[Description("Section Closed Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public ClassType SectionCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
			set { this.SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class for the content section that wraps the children; the content Open and Close
		/// classes are derived from it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Class")]
		[Category("Theme")]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		public ClassType SectionContentTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
			set { this.SetPropertyValue("SectionContentTheme", value); }
		}

		/// <summary>
		/// Content class of an expanded section and the third onclick argument; for example
		/// "Section_LineSeparatorContentOpen".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[Description("Section Content Open Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public ClassType SectionContentOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
			set { this.SetPropertyValue("SectionContentOpenTheme", value); }
		}

		/// <summary>
		/// Content class of a collapsed section and the fourth onclick argument.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[Description("Section Content Closed Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public ClassType SectionContentCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
			set { this.SetPropertyValue("SectionContentCloseTheme", value); }
		}

		#endregion Section

		/// <summary>
		/// isVisible holds whether the root generator is Theme, so despite its name it marks Theme
		/// mode: in that mode ResponsiveSizes is shown and the theme classes and tooltip are
		/// hidden. Every property whose visible resolver points here needs a case, or a
		/// WebPanelDesignerException names it and the node path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isVisible = ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Theme);
			switch (propertyName)
			{
				// Collapsing has a meaning only when there is content to hide.
				case "StartCollapsed":
					return Children.Count > 0;
				case "ResponsiveSizes":
					return isVisible;
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
				case "Tooltip":
					return !isVisible;
				// The derived classes are used only in the branch of GetWebForm for nodes with
				// children, so without children they stay hidden in either mode.
				case "LabelCloseTheme":
				case "LabelOpenTheme":
				case "SectionOpenTheme":
				case "SectionContentOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentCloseTheme":
					if (Children.Count <= 0)
						return false;
					return !isVisible;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Returns true whenever a value was produced; any unhandled name throws rather than
		/// returning false. The regex puts a space at each lower-to-upper boundary, so an
		/// InternalName of "CustomerData" becomes "Customer Data", while "LineSeparator1" becomes
		/// "Line Separator1".
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Label":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "LabelOpenTheme":
					// The ClassType is formatted through its string form; a null base theme
					// formats as an empty string, which yields the bare name "Open".
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelCloseTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "SectionOpenTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// A null from a helper or a constructor reports that no default was found.
			return (value != null);
		}

		/// <summary>
		/// Delegates the row and cell layout to the shared helper, passing this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// In Theme mode a separator with no children fails validation, with an error positioned on
		/// this node. In other modes it is accepted, and GetWebForm then writes only the label.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Theme)
			{
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The allowed children depend on the nearest matching ancestor. Inside FiltersNode, only
		/// field-like nodes plus the four containers at the end are allowed. Elsewhere the general
		/// set is allowed, and inside AttributesNode the field-like nodes are added as well. Group,
		/// Columns, Tabs and LineSeparator are always allowed, so separators can nest.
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
				// Reached both inside AttributesNode and at top level, because the AttributesNode
				// block above does not stop the sequence.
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
					yield return typeof(SDTVariableNode);
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Inside AttributesNode or FiltersNode the sequence is empty, so the grid, attribute and
		/// SDT commands appear only for separators placed outside those containers.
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

		/// <summary>
		/// An empty or null Label falls back to the base caption, so the tree never shows a blank
		/// name.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Label))
					return base.InternalCaption;
				return Label;
			}
		}

		#region IWebFormGenerator Members

		/// <summary>
		/// Adds the content control name to the root's NonDeletableTables on each call, then lets
		/// the helper write the responsive attributes for this node's children into the builder.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Assumes the root element is a WebFormNode, as every other root access in this class
			// does.
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			string contentControlName = GetControlNameFromId("LineSeparatorContent");
			webFormNode.NonDeletableTables.Add(contentControlName);
			StringBuilder sb = new StringBuilder();

			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentControlName, ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Produces one of three shapes. A collapsed section gets Close classes on its header,
		/// label and content. An expanded section gets Open classes in the same places. A node with
		/// no children gets a plain section with the base classes and no ids, content section or
		/// handler.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Generamos el grupo solo si tiene hijos
			if (Children.Count > 0)
			{
				if (StartCollapsed)
				{
					// The onclick string lists the same four classes in the same order as the
					// expanded branch, so the toggle receives identical arguments whichever state
					// the section starts in; a null class is passed as ''.
					Dictionary<string, string> divAttributes = new Dictionary<string, string>();
					divAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					divAttributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					divAttributes.Add("title", Tooltip);
					divAttributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty, SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty, SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty, SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
					sb.Append(CommonWebFormHelper.BeginSection(divAttributes, FormDesignerPart.Model));
					sb.Append(WebForm.TextBlock(string.Empty, LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
					sb.Append(CommonWebFormHelper.EndSection());
					// The content section opened here stays open until after the children are
					// written below.
					sb.Append(CommonWebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
				}
				else
				{
					// Mirrors the collapsed branch but uses the Open classes; only the order in
					// which the keys are added differs.
					Dictionary<string, string> hrAttributes = new Dictionary<string, string>();
					hrAttributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty, SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty, SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty, SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
					hrAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					hrAttributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					hrAttributes.Add("title", Tooltip);
					sb.Append(CommonWebFormHelper.BeginSection(hrAttributes, FormDesignerPart.Model));
					sb.Append(WebForm.TextBlock(string.Empty, LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
					sb.Append(CommonWebFormHelper.EndSection());
					sb.Append(CommonWebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
				}
				// Writing the children between the content section's begin and end places them
				// inside the part that the header toggles.
				WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
				// Closes the content section; each header section was already closed right after
				// its label.
				sb.Append(CommonWebFormHelper.EndSection());
			}
			else
			{
				// Has no id, tooltip or onclick, so a separator without children renders as a
				// static label.
				sb.Append(CommonWebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				sb.Append(WebForm.TextBlock(string.Empty, LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
				sb.Append(CommonWebFormHelper.EndSection());
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19917;
		}

		#endregion
		#region IGxUserControlLoadCode Members

		/// <summary>
		/// Writes statements that create an item, fill in its attached control, collapsed state and
		/// title, and add it to a list. The item and list variable names are taken from the root
		/// node. StartCollapsed is written through bool formatting as True or False, and Label is
		/// placed between quotes unchanged.
		/// </summary>
		internal void AppendUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			string controlVariable = webFormNode.GetVariableNameFromId("LineSeparatorControlsListItem");
			sb.AppendLine(string.Format("&{0} = new()", controlVariable));
			sb.AppendLine(string.Format("&{0}.AttachedControl = {1}.InternalName", controlVariable, GetControlNameFromId("LineSeparatorContent")));
			sb.AppendLine(string.Format("&{0}.StartCollapsed = {1}", controlVariable, StartCollapsed));
			sb.AppendLine(string.Format("&{0}.Title = \"{1}\"", controlVariable, Label));
			// The placeholders are reversed on purpose: {1} is the list variable and {0} the item,
			// giving a line of the form &List.Add(&Item).
			sb.AppendLine(string.Format("&{1}.Add(&{0})",
					controlVariable,
					webFormNode.GetVariableNameFromId("LineSeparatorControlsList")));
		}

		#endregion
	}
}
