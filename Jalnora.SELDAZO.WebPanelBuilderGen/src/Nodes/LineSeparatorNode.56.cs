/*
 * Defines a designer node that groups child controls under a titled, collapsible header and turns
 * them into web-form markup and generated load code. Property values are read and written through
 * the base node's named property bag. Properties that carry resolver attributes get their
 * visibility from IsVisibleProperty and their computed defaults from GetDefaultValue, so every
 * case name in those switches must match a property name exactly. The Open and Close theme classes
 * are derived by appending a suffix to a base theme. GetWebForm, GetAbstractWebForm and
 * AppendUserControlLoadCode all resolve the same "LineSeparatorContent" control name, which links
 * the rendered content section to the generated runtime item.
 */
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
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
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef names match the ids later passed to GetControlNameFromId. Each name
	/// pattern embeds {InternalName}, so the header and content controls are named after this
	/// node's own InternalName.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="Label")]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Standard, ControlVisibilityType_Enum.DesignTimeVisible, "LineSeparatorContent_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Standard, ControlVisibilityType_Enum.DesignTimeVisible, "LineSeparatorHeader_{InternalName}", false)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// The default is computed from InternalName in GetDefaultValue. InternalCaption shows this
		/// label in place of the base caption whenever it is non-empty.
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
		/// Visibility comes from IsVisibleProperty: the property is hidden when the root generator
		/// is ConfirmationPanel. The value becomes the title attribute of the clickable header in
		/// GetWebForm.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}


		/// <summary>
		/// Visible only once the node has children. The flag selects which GetWebForm branch
		/// renders, and AppendUserControlLoadCode copies it into the load code.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		
		/// <summary>
		/// Visible only under the ConfirmationPanel generator. Its default comes from
		/// WebFormHelper, and GetAbstractWebForm is the only method here that reads it.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region LabelThemes

		/// <summary>
		/// Base class for LabelOpenTheme and LabelCloseTheme, which GetDefaultValue builds by
		/// appending "Open" or "Close". For example, the default "TextBlock_LineSeparator" yields
		/// "TextBlock_LineSeparatorOpen" and "TextBlock_LineSeparatorClose".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("TextBlock_LineSeparator")]
		[Description("Label Class")]
		[BaseClassType(BaseClassTypesEnum.WorkWithDevicesStyleClass)]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// The value always comes from the default resolver, so it tracks LabelTheme. GetWebForm
		/// uses it for the label when StartCollapsed is true.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Label Closed Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		[NodePropertyDefinition]
		[Description("Label Opoen Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		#endregion


		#region SectionThemes

		/// <summary>
		/// Base class for the clickable header section. With the default "Section_LineSeparator",
		/// the derived header classes are "Section_LineSeparatorOpen" and
		/// "Section_LineSeparatorClose".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparator")]
		[Description("Section Class")]
		[BaseClassType(BaseClassTypesEnum.WorkWithDevicesLayoutClass)]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		[NodePropertyDefinition]
		[Description("Section Open Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[Description("Section Closed Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class for the section that wraps the children. With the default value, the derived
		/// classes are "Section_LineSeparatorContentOpen" and "Section_LineSeparatorContentClose".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparatorContent")]
		[Description("Section Content Class")]
		[BaseClassType(BaseClassTypesEnum.WorkWithDevicesLayoutClass)]
		[Category("Theme")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		[NodePropertyDefinition]
		[Description("Section Content Open Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[Description("Section Content Closed Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

		#endregion

		/// <summary>
		/// The generator is read from the root web form on every call, so visibility follows the
		/// current root setting. A property name with no case here throws, so any new property
		/// given a visible resolver needs a case in this switch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			WebFormGenerators_Enum generator = ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator;
			bool isDevices = generator == WebFormGenerators_Enum.ConfirmationPanel;
			switch (propertyName)
			{
				case "LabelTheme":
				case "Tooltip":
				case "SectionTheme":
				case "SectionContentTheme":
					return !isDevices;
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// The derived theme classes matter only for the collapsible layout, which
					// GetWebForm emits only when there are children, so they stay hidden while the
					// node is empty.
					return Children.Count > 0 && !isDevices;
				case "ResponsiveSizes":
					return isDevices;
				case "StartCollapsed":
					return Children.Count > 0;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		/// <summary>
		/// Returns true when a non-null value was computed. Base values are read from the supplied
		/// property bag rather than from this node, which lets defaults be worked out against the
		/// bag being edited. An unknown name throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SectionCloseTheme":
					// string.Format turns the base ClassType into text and appends the suffix. The
					// new ClassType is bound to the current model.
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}{1}", properties.GetPropertyValue<ClassType>("SectionTheme"), "Close"));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}{1}", properties.GetPropertyValue<ClassType>("SectionContentTheme"), "Close"));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}{1}", properties.GetPropertyValue<ClassType>("SectionContentTheme"), "Open"));
					break;
				case "LabelCloseTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}{1}", properties.GetPropertyValue<ClassType>("LabelTheme"), "Close"));
					break;
				case "LabelOpenTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}{1}", properties.GetPropertyValue<ClassType>("LabelTheme"), "Open"));
					break;
				case "SectionOpenTheme":
					value = new ClassType(FormDesignerPart.Model, string.Format("{0}{1}", properties.GetPropertyValue<ClassType>("SectionTheme"), "Open"));
					break;
				case "Label":
					// The regex inserts a space at each lowercase-to-uppercase boundary, so an
					// InternalName of "CustomerData" gives the label "Customer Data".
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// value is assigned in every non-throwing branch, so the result reports only whether
			// that value is null.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		
		/// <summary>
		/// Only the ConfirmationPanel generator forbids an empty separator. When it applies, an
		/// error pointing at this node's designer position is added and validation fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (Children.Count == 0 && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ConfirmationPanel)
			{	
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Allowed children depend on the ancestor. Inside a FiltersNode, only four field-level
		/// types are allowed. Inside an AttributesNode, the field-level types are added to the
		/// general list. Elsewhere, only the general list applies, and SDTVariableNode joins it
		/// when the node sits inside an SDT.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (IsInsideParentType<AttributesNode>())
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
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container types are yielded on every path, so groups, columns, tabs and
			// nested separators are allowed under any ancestor.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Inside an AttributesNode or FiltersNode the sequence is empty, so none of these add-grid
		/// or add-attributes commands are offered there.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!IsInsideParentType<AttributesNode>() && !IsInsideParentType<FiltersNode>())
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

		#region LabelCaption
		/// <summary>
		/// A null or empty Label falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Label))
					return base.InternalCaption;
				else
					return Label;
			}
		}		
		#endregion


		/// <summary>
		/// Registers the content control name in the root's NonDeletableTables before emitting
		/// anything. The helper then appends responsive attribute markup to the same builder
		/// through the ref parameter.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebFormNode rootElement = (WebFormNode)FormDesignerPart.RootElement;
			string renderTableId = (string)GetControlNameFromId("LineSeparatorContent");
			rootElement.NonDeletableTables.Add(renderTableId);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(renderTableId, ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// With no children there is nothing to collapse. Only a plain section holding the
			// label text block is emitted, with no header id, tooltip or onclick handler. A null
			// theme becomes an empty class string.
			if (Children.Count <= 0)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, LabelTheme != null ? LabelTheme.ToString() : string.Empty, this.Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				return sb.ToString();
			}
			Dictionary<string, string> headerAttributes;
			// The collapsed branch starts the header with the close class, the label with
			// LabelCloseTheme and the content section with SectionContentCloseTheme. In both
			// branches, the onclick call passes the four class names in the order header-open,
			// header-close, content-open, content-close.
			if (StartCollapsed)
			{
				headerAttributes = new Dictionary<string, string>();
				headerAttributes.Add("id", (string)GetControlNameFromId("LineSeparatorHeader"));
				headerAttributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
				headerAttributes.Add("title", Tooltip);
				headerAttributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty, SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty, SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty, SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, FormDesignerPart.Model));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, this.Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
			}
			else
			{
				// Builds the same four header attributes as the collapsed branch, in a different
				// insertion order. The header, label and content section use the Open classes
				// here.
				headerAttributes = new Dictionary<string, string>();
				headerAttributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty, SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty, SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty, SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
				headerAttributes.Add("id", (string)GetControlNameFromId("LineSeparatorHeader"));
				headerAttributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
				headerAttributes.Add("title", Tooltip);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, FormDesignerPart.Model));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, this.Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
			}
			// Children are rendered inside the content section that was just opened. The header
			// section was already closed by its own EndSection, so this EndSection closes the
			// content section.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19917;
		}

		/// <summary>
		/// Emits load-code statements that create a list item, set its attached control, collapse
		/// flag and title, and add it to the list variable. For an item variable X and list
		/// variable L, the last statement is "&amp;L.Add(&amp;X)".
		/// </summary>
		internal void AppendUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode rootElement = (WebFormNode)FormDesignerPart.RootElement;
			string controlName = ((string)rootElement.GetVariableNameFromId("LineSeparatorControlsListItem"));
			sb.AppendLine(string.Format("&{0} = new()", controlName));
			// The attached control is the same "LineSeparatorContent" control that GetWebForm
			// renders, so the runtime item targets the content section.
			sb.AppendLine(string.Format("&{0}.AttachedControl = {1}.InternalName", controlName, (string)GetControlNameFromId("LineSeparatorContent")));
			// Formatting the bool writes the text "True" or "False" into the generated statement.
			sb.AppendLine(string.Format("&{0}.StartCollapsed = {1}", controlName, StartCollapsed));
			sb.AppendLine(string.Format("&{0}.Title = \"{1}\"", controlName, Label));
			// The format indexes are swapped, so {1} is the list variable and {0} is the item
			// variable.
			sb.AppendLine(string.Format("&{1}.Add(&{0})", controlName, rootElement.GetVariableNameFromId("LineSeparatorControlsList")));
		}

	}
}
