/*
 * Describes a designer node bound to one field of a structured data type variable and turns it
 * into web form markup. GetWebForm chooses a path from the parent node. Under a GridColumnsNode it
 * builds column-style properties and emits a grid variable. Anywhere else it builds
 * attribute-section properties and wraps the variable in optional left and right text blocks. On
 * both paths a fresh property dictionary is filled first, and AppendWebFormSpecificProperties runs
 * after it to add invite message, line count and tooltip. GetAbstractWebForm makes the same
 * grid-or-section choice for the abstract form generator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper.Methods;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Variables;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts.Visual;

using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable names declared here are templates in which {InternalName} stands
	// for the node's name. Code that builds names by hand must produce the same strings. For
	// example, GenerateWebDescription formats "TextBlock_var_{0}", which matches the Label
	// control.
	[NodeDefinition( "SDTVariable", false,
		"LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field",
		ImageProperties = "ElementRelativePosition:Visible:Required" )]

	[IconDef( "InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons) )]
	[IconDef( "SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons) )]
	[IconDef( "SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons) )]
	[IconDef( "SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons) )]
	[IconDef( "SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons) )]


	[MethodDef( "LanviRaDynamicComboSetValues", MethodType_Enum.NotifiesChanged, MethodVisibilityType_Enum.ShowOnErrors, @"'{InternalName}_SetValues'", generateHeaderType: true )]
	[MethodDef( "LanviRaDynamicComboCreateItem", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.ShowOnErrors, @"&{InternalName}.CreateItem", generateHeaderType: true )]

	[ControlDef( "Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "SDTVar_{InternalName}", true )]
	[ControlDef( "Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "TextBlock_var_{InternalName}", true )]
	[ControlDef( "RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "TextBlock_var_Required_{InternalName}", true )]

	[ControlDef( "LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "{InternalName}_var_LeftText", true )]
	[ControlDef( "RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "{InternalName}_var_RightText", true )]
	[ControlDef( "ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "{InternalName}_var_ContextHelpImage", true )]
	[ControlDef( "TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "Table_Container_{InternalName}", true )]
	[ControlDef( "GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "{InternalName}_GridSettingsContainer", true )]

	[ControlDef( "ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "{InternalName}_ColumnsFilterSection", true )]
	[ControlDef( "RunTimeSelectorTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.ShowOnErrors, "RunTimeSelector_TextBlock_{InternalName}", true )]

	[VariableDef( "SelectionSummaryVariable", VariableVisibilityType_Enum.ShowOnErrors, "SelectionSummary_{InternalName}", true )]
	[VariableDef( "RowSelectionVariable", VariableVisibilityType_Enum.ShowOnErrors, "S_{InternalName}", true )]
	[VariableDef( "MatchCount", VariableVisibilityType_Enum.ShowOnErrors, "{InternalName}_MatchCount", true )]
	[VariableDef( "Iterator", VariableVisibilityType_Enum.ShowOnErrors, "{InternalName}_Iterator", true )]
	[VariableDef( "GridKeySDT", VariableVisibilityType_Enum.ShowOnErrors, "GridKey_{InternalName}", true )]
	[VariableDef( "IsVisibleSDTVariable", VariableVisibilityType_Enum.ShowOnErrors, "IsVisibleSDTVar_{InternalName}", true )]
	[VariableDef( "K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.ShowOnErrors, "{InternalName}_SourceDPItem", true )]
	[VariableDef( "K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.ShowOnErrors, "{InternalName}_DynamicComboCategoryValue", true )]
	[VariableDef( "K2BDynamicComboValues", VariableVisibilityType_Enum.ShowOnErrors, "{InternalName}_DynamicComboValues", true )]
	[VariableDef( "K2BDynamicComboValue", VariableVisibilityType_Enum.ShowOnErrors, "{InternalName}_DynamicComboValue", true )]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
																				IWebFormGenerator,
																				IAbstractWebFormGenerator,
																				INodeIsVisibleProperty,
																				INodeGetDefaultValue,
																				IVariablesGenerator,
																				IGridSDTVariableNode,
																				IGridItem,
																				IGetAvailableConditionalColumnClasses,
																				ICustomizableColumn,
																				IMethodsGenerator,
																				IVariablesDefinitionGenerator,
																				IStandardGridDataColumn,
																				IStandardGridColumn
	{
		// Returns null in two cases: when the bag has no FieldSpecifier, or when the SDT reference
		// does not resolve to an object. Otherwise it looks the field up in the SDT's type
		// definition and casts the result to SDTItem.
		private Jalnora.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				Jalnora.Genexus.Common.Objects.SDT sdtObject = GetSDTFromReference(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"));
				if (sdtObject != null)
					return (SDTItem)sdtObject.Part<SDTObject>().SDT.TypeDefinition.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}

		// Resolves the based-on object by its id. Only an Attribute or a Domain can answer true,
		// and only when its type is IMAGE. A null reference or any other object kind gives false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject basedOn = model.Objects.Get(basedOnRef.Id);
				if (basedOn is Jalnora.Genexus.Common.Objects.Attribute)
					return ((Jalnora.Genexus.Common.Objects.Attribute)basedOn).Type == eDBType.IMAGE;
				else if (basedOn is Jalnora.Genexus.Common.Objects.Domain)
					return ((Jalnora.Genexus.Common.Objects.Domain)basedOn).Type == eDBType.IMAGE;
			}
			return false;
		}

		// Applies the same Attribute/Domain lookup as IsImageVariable, but counts both DATE and
		// DATE_TIME as dates.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject basedOn = model.Objects.Get(basedOnRef.Id);
				if (basedOn is Jalnora.Genexus.Common.Objects.Attribute && (((Jalnora.Genexus.Common.Objects.Attribute)basedOn).Type == eDBType.DATE || ((Jalnora.Genexus.Common.Objects.Attribute)basedOn).Type == eDBType.DATE_TIME))
					return true;
				else if (basedOn is Jalnora.Genexus.Common.Objects.Domain && (((Jalnora.Genexus.Common.Objects.Domain)basedOn).Type == eDBType.DATE || ((Jalnora.Genexus.Common.Objects.Domain)basedOn).Type == eDBType.DATE_TIME))
					return true;
			}
			return false;
		}

		// Unlike PropertyToSDTITem, this does no null checks, so SDT and FieldSpecifier must
		// resolve to an item. Date types are tested before control types, so a DATE field shown as
		// a checkbox still gets dateTheme. Options groups and checkboxes share checkBoxTheme. The
		// return type is object: the special cases yield a ClassType, while the fallback returns
		// the defaultTheme string unchanged.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem item = (SDTItem)GetSDTFromReference(SDT).Part<SDTObject>().SDT.TypeDefinition.GetItem(FieldSpecifier);
			if (item.Type == eDBType.DATE)
				return new ClassType(model, dateTheme);
			if (item.Type == eDBType.DATE_TIME)
				return new ClassType(model, dateTimeTheme);

			if (IsControlInfo(LanviRaControlType_Enum.WebOptionsGroup))
				return new ClassType(model, checkBoxTheme);
			if (IsControlInfo(LanviRaControlType_Enum.WebCheckbox))
				return new ClassType(model, checkBoxTheme);

			return defaultTheme;
		}

		// Picks the first matching rule. An abstract form gets "Label". A node inside a
		// FiltersNode gets FilterDesc. An AttributesNode whose parent is a grid or multiple
		// selection gets BoxTitle. Anything else gets TrnAttDesc. The "_Block" suffix is added
		// only when DescriptionLayout is exactly "Top", e.g. "TextBlock_BoxTitle_Block". Any other
		// layout leaves no suffix.
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if ((Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
				return new ClassType(Instance.Model, "Label");
			else if (IsInsideParentType<FiltersNode>())
				return new ClassType(Instance.Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));

			AttributesNode containerNode = GetParent<AttributesNode>();
			if (containerNode != null && (containerNode.Parent is BaseGridNode || containerNode.Parent is MultipleSelectionNode))
				return new ClassType(Instance.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			else
				return new ClassType(Instance.Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Concatenates the description text block with a second text block holding the required
		// symbol. The second block appears only for editable required fields, so marking the node
		// Readonly hides the marker. A null theme becomes an empty class string.
		public string GenerateWebDescription
		{
			get
			{
				return new WebText(string.Format("TextBlock_var_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description) +
						(!Readonly && Required ? new WebText(string.Format("TextBlock_var_Required_{0}", InternalName), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
			}
		}


		// The grid branch puts the description into the column caption. For an editable required
		// field " *" is appended, so a Description of "Name" becomes "Name *".
		public string GetWebForm(WebFormPart webFormPart)
		{
			string controlName;
			Dictionary<string, object> properties;
			if (GetParent() is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out controlName);
				AppendWebFormSpecificProperties(properties);
				return WebForm.GridVariable(GetVariableSDT(), controlName, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), Visible, null, properties);
			}

			// The attribute-section branch emits, in order, the left text block (if LeftText is
			// non-empty), the variable, then the right text block (if RightText is non-empty).
			GetPropertiesForAttributesSectionVariable(out properties, out controlName);
			AppendWebFormSpecificProperties(properties);

			StringBuilder sb = new StringBuilder();

			if (!string.IsNullOrEmpty(LeftText))
				sb.Append(new WebText(string.Format("{0}_var_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

			sb.Append(WebForm.Variable(GetVariableSDT(), controlName, properties: properties));

			if (!string.IsNullOrEmpty(RightText))
				sb.Append(new WebText(string.Format("{0}_var_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));

			return sb.ToString();
		}

		// Invite message and line limit are added only for editable fields, and only a
		// MaxNumbersOfLines above zero is sent. Both go through the indexer, so they overwrite any
		// earlier value. The tooltip uses Add, which throws if "title" is already in the
		// dictionary.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// The out value named themeStr receives the Theme text, or empty when Theme is null, and
		// GetWebForm passes it as the control name. Width and height are sent only when AutoResize
		// is off, and empty strings are skipped.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", this.GetFirstChild("Variable"));

			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);

				if (!String.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}

			// Format is converted to text through the enum's type converter, so the value sent is
			// its string form rather than a number.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString(Format));

			// Control info properties are merged last and receive the same theme text, with empty
			// standing in for a null Theme.
			ControlInfoNode controlInfo;
			if ((controlInfo = this.GetChild("ControlInfo") as ControlInfoNode) != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme == null ? "" : Theme.ToString());

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// Mirrors the attribute-section builder with grid-column keys: ColReadOnly, ColAutoResize
		// and ColWidth. It uses GetFieldSpecifier() rather than the FieldSpecifier property and
		// adds ReturnOnClick. The height key stays plain "Height".
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetFirstChild("Variable"));

			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);

				if (!String.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode controlInfo;
			if ((controlInfo = this.GetChild("ControlInfo") as ControlInfoNode) != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme == null ? "" : Theme.ToString());
		}

		// Uses the same GridColumnsNode test as GetWebForm. labelPosition and labelWidth are
		// passed on only for the attribute-section layout; the grid path ignores them.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (GetParent() is GridColumnsNode)
				return GetAbstractWebFormForGrid();
			else
				return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
		}
	}
}
