/*
 * Defines a designer node for a titled, collapsible section in a web panel form; its children are
 * rendered inside a content div. Each property is stored in the base property bag.
 * IsVisibleProperty and GetDefaultValue are the resolvers that the property attributes point to:
 * they decide which settings are shown, based on the root form's generator and on whether the node
 * has children, and they derive the open and closed theme classes from the base themes. GetWebForm
 * emits a clickable header div and a content div holding the children, while GetAbstractWebForm
 * takes the responsive layout path. AppendUserControlLoadCode writes script lines that register
 * the section in a list variable on the root.
 */
using Jalnora.Architecture.UI.Framework.Drag;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.UI;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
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
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef entries declare the header and content divs. GetWebForm,
	/// GetAbstractWebForm and AppendUserControlLoadCode look these up by the ids
	/// LineSeparatorHeader and LineSeparatorContent through GetControlNameFromId.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorContent", ControlType_Enum.DIV, ControlVisibilityType_Enum.BOTH, "LineSeparatorContent_{InternalName}")]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.DIV, ControlVisibilityType_Enum.BOTH, "LineSeparatorHeader_{InternalName}")]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Node Properties

		/// <summary>
		/// With no stored value, GetDefaultValue builds the title from InternalName by inserting a
		/// space between each lowercase letter and the uppercase letter after it.
		/// </summary>
		[NodePropertyDefinition()]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}
		/// <summary>
		/// Emitted as the title attribute of the header div. IsVisibleProperty hides it under the
		/// default generator.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}
		/// <summary>
		/// Shown only when the node has children. It selects the closed classes in GetWebForm and
		/// is copied into the generated load code.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Its default comes from WebFormHelper for attributes sections. GetAbstractWebForm passes
		/// it on to lay out the content control.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion Properties

		#region Themes
		/// <summary>
		/// An empty section uses this class directly for its label. It is also the prefix for
		/// LabelOpenTheme and LabelCloseTheme.
		/// </summary>
		[NodePropertyDefinition()]
		[Description("Label Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.AttributeLabel)]
		[Category("Theme")]
		[DefaultValue("TextBlock_LineSeparator")]
		public ClassType LabelTheme
		{
			get { return (ClassType)GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}
		/// <summary>
		/// Read-only in the designer; the default resolver sets it to LabelTheme's text plus Open,
		/// so TextBlock_LineSeparator becomes TextBlock_LineSeparatorOpen.
		/// </summary>
		[NodePropertyDefinition()]
		[Description("Label Opoen Class")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		public ClassType LabelOpenTheme
		{
			get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}
		[NodePropertyDefinition()]
		[Description("Label Closed Class")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		public ClassType LabelCloseTheme
		{
			// Has only a getter. Its value comes from the default resolver as LabelTheme's text
			// plus Close.
			get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
		}
		/// <summary>
		/// Used as the class of the single div of an empty section, and as the prefix for the
		/// header's Open and Close classes.
		/// </summary>
		[NodePropertyDefinition()]
		[Description("Section Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.AttributesSection)]
		[Category("Theme")]
		[DefaultValue("Section_LineSeparator")]
		public ClassType SectionTheme
		{
			get { return (ClassType)GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		[NodePropertyDefinition()]
		[Description("Section Open Class")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		public ClassType SectionOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}
		[NodePropertyDefinition()]
		[Description("Section Closed Class")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		public ClassType SectionCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}
		/// <summary>
		/// Prefix for the Open and Close classes of the content div that wraps the children.
		/// </summary>
		[NodePropertyDefinition()]
		[Description("Section Content Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.AttributesSection)]
		[Category("Theme")]
		[DefaultValue("Section_LineSeparatorContent")]
		public ClassType SectionContentTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}
		[NodePropertyDefinition()]
		[Description("Section Content Open Class")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		public ClassType SectionContentOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}
		[NodePropertyDefinition()]
		[Description("Section Content Closed Class")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		public ClassType SectionContentCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}
		#endregion Themes

		#region IBaseDesignerNode Members

		#region Visibility Default Value
		/// <summary>
		/// Each property whose visible resolver points here needs a case below, because any other
		/// name ends in the throw.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Assumes the root element is a WebFormNode. Most theme and layout settings depend on
			// whether the form uses the Jalnora generator.
			bool isDefaultGenerator = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Jalnora;
			switch (propertyName)
			{
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// The open and closed theme variants only matter while the section has
					// children and the generator is not Jalnora. An empty section renders as a
					// plain header with no collapse behaviour.
					return Children.Count > 0 && !isDefaultGenerator;
				case "ResponsiveSizes":
					// Responsive sizes apply only under the Jalnora generator. The base themes
					// and tooltip are shown only for the other generators.
					return isDefaultGenerator;
				case "SectionTheme":
				case "SectionContentTheme":
				case "LabelTheme":
				case "Tooltip":
					return !isDefaultGenerator;
				// Unlike the theme variants, this ignores the generator and depends only on
				// whether there are children.
				case "StartCollapsed":
					return Children.Count > 0;
			}
			// Reached only for a property name with no case, which is reported with the node's
			// Path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion

		#region Default Value Resolvers
		/// <summary>
		/// Returns true only when a non-null value was produced. Any unlisted name throws, so value
		/// is always assigned before the return.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "LabelCloseTheme":
					// The base theme is read from the same property bag; its text is formatted
					// with the suffix, so Section_X becomes Section_XClose.
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelOpenTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "Label":
					// The regex only splits a lowercase-to-uppercase boundary, so CustomerData
					// becomes Customer Data while HTMLPage stays unchanged.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					// Computed from this node by the helper rather than stored as a constant.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "SectionOpenTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return value != null;
		}
		#endregion
		#endregion


		#region IGetRowsCells
		/// <summary>
		/// Delegates the row and cell layout entirely to WebFormHelper for this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region IBaseDesignerNode Overrides
		/// <summary>
		/// Returns false after adding an error that names InternalName and Label and carries this
		/// node's designer position.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// An empty section is an error only under the Jalnora generator. Other generators
			// render it as a plain titled header.
			if (Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Jalnora)
			{
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The allowed child types depend on which ancestor holds this node. The container types at
		/// the end are allowed in every case.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// FiltersNode is tested first, so a node with both kinds of ancestor gets only the
			// filter field types.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an AttributesNode, field-level types are allowed on top of the general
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
				// SDTVariableNode is offered only when the node sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			#region Containers
			// Containers, including another LineSeparatorNode, may be nested whatever the branch
			// above.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			#endregion
		}
		#endregion IBaseDesignerNode Overrides

		#region IGetCommands Members

		/// <summary>
		/// Offers no commands inside an attributes or filters section. Otherwise it returns the
		/// eight grid, attributes, SDT and multiple-selection commands.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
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

		#region Atributes
		/// <summary>
		/// Falls back to the base caption when Label is null or empty, so the designer still shows
		/// a name.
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
		/// <summary>
		/// Adds the content control's name to the root's NonDeletableTables on every call before
		/// writing the responsive layout for it.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
			string contentControlName = GetControlNameFromId("LineSeparatorContent");
			root.NonDeletableTables.Add(contentControlName);
			StringBuilder sb = new StringBuilder();
			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentControlName, ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// With children, this writes a header div, then a content div holding the children's
		/// markup. Without children, it writes a single div with the title and no collapse
		/// behaviour.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, string> attributes;
			StringBuilder sb = new StringBuilder();
			if (Children.Count > 0)
			{
				// A collapsed start uses the Close variants for the header class, the label class
				// and the content class. Otherwise the Open variants are used.
				if (StartCollapsed)
				{
					attributes = new Dictionary<string, string>();
					attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					attributes.Add("class", SectionCloseTheme?.ToString() ?? string.Empty);
					attributes.Add("title", this.Tooltip);
					// The onclick passes four class names in a fixed order: header open, header
					// closed, content open, content closed. A null theme becomes an empty string
					// here.
					attributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme?.ToString() ?? string.Empty, SectionCloseTheme?.ToString() ?? string.Empty, SectionContentOpenTheme?.ToString() ?? string.Empty, SectionContentCloseTheme?.ToString() ?? string.Empty));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, LabelCloseTheme?.ToString() ?? string.Empty, Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					// The content div is left open so the children can be generated inside it. It
					// is closed after GenerateAttributesInFormSection.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme?.ToString() ?? string.Empty));
				}
				else
				{
					attributes = new Dictionary<string, string>();
					attributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme?.ToString() ?? string.Empty, SectionCloseTheme?.ToString() ?? string.Empty, SectionContentOpenTheme?.ToString() ?? string.Empty, SectionContentCloseTheme?.ToString() ?? string.Empty));
					attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					attributes.Add("class", SectionOpenTheme?.ToString() ?? string.Empty);
					attributes.Add("title", this.Tooltip);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, LabelOpenTheme?.ToString() ?? string.Empty, Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme?.ToString() ?? string.Empty));
				}
				// Writes the children's markup into the same builder, between the content div's
				// begin and end.
				WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			else
			{
				// This path uses the base SectionTheme and LabelTheme, with no id, tooltip or
				// onclick.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme?.ToString() ?? string.Empty));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, LabelTheme?.ToString() ?? string.Empty, Label));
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
		/// Writes five script lines that create a list item for this section, fill in its fields,
		/// and then add it to the list variable on the root.
		/// </summary>
		internal void AppendUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
			string varName = root.GetVariableNameFromId("LineSeparatorControlsListItem");
			sb.AppendLine(string.Format("&{0} = new()", varName));
			// Ties the item to the content div, the same control whose id GetWebForm uses for the
			// collapsible part.
			sb.AppendLine(string.Format("&{0}.AttachedControl = {1}.InternalName", varName, GetControlNameFromId("LineSeparatorContent")));
			// The bool is formatted by string.Format, so it is written as True or False.
			sb.AppendLine(string.Format("&{0}.StartCollapsed = {1}", varName, StartCollapsed));
			sb.AppendLine(string.Format("&{0}.Title = \"{1}\"", varName, Label));
			// The format indexes are swapped, so the list variable comes first and the item
			// variable is the argument of Add.
			sb.AppendLine(string.Format("&{1}.Add(&{0})", varName, root.GetVariableNameFromId("LineSeparatorControlsList")));
		}
		#endregion
	}
}
