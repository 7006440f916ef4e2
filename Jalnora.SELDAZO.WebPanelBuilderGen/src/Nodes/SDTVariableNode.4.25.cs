/*
 * Describes a designer node bound to one field of a structured data type variable and turns it
 * into web form markup. Its class attributes declare the controls, variables and methods created
 * for each node, with names built from InternalName. GetWebForm and GetAbstractWebForm first check
 * whether the parent AttributesNode is a GridColumnsNode, which selects the grid path; any other
 * parent selects the attributes-section path. Each path fills a new property dictionary, adds the
 * settings specific to its form through an append helper, and passes the dictionary and theme
 * string to a WebForm or WebLayoutHelper builder. The theme helpers choose class names from the
 * field's data type, its control kind and where the node sits in the tree.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.ObjectDesigner.HelpersUI;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Gx.Web;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.Generic;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.Style;
using Jalnora.Common.Framework.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region class definition

	// The {InternalName} placeholders use the same patterns that GenerateWebDescription and
	// GetWebForm build by hand. For example, the Label pattern matches "TextBlock_var_{0}", so for
	// InternalName "Amount" both give "TextBlock_var_Amount".
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "SDTVar_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "{InternalName}_var_RightText", true)]
	//Control To SELDAZODynamicCombo
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Global, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Global, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Global, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Global, "{InternalName}_DynamicComboValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.OnParmNodeSetItems, MethodVisibilityType_Enum.Global, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.NodeSubRoutine, MethodVisibilityType_Enum.Global, "&{InternalName}.CreateItem", true)]
	//Control To SELDAZODynamicCombo
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Global, "IsVisibleSDTVar_{InternalName}", true)]
	//GridSDTVariable
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Global, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Global, "SelectionSummary_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Global, "S_{InternalName}", true)]
	//GridSDTVariable
	public partial class SDTVariableNode :
		BaseDesignerNode,
		INoSkip,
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
		IVariablesDefinitionGenerator
	{
		#region Properties

		// Looks up basedOnRef.KBName in model and returns true only when it resolves to a Domain
		// or an Attribute whose DBType is IMAGE. A null reference, or a name that does not
		// resolve, returns false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject kbObject = model.Objects.Get(basedOnRef.KBName);
				if (kbObject != null)
				{
					if (kbObject is Domain && (kbObject as Domain).DBType == eDBType.IMAGE)
						return true;
					if (kbObject is Jalnora.Genexus.Common.Objects.Attribute && (kbObject as Jalnora.Genexus.Common.Objects.Attribute).DBType == eDBType.IMAGE)
						return true;
				}
			}
			return false;
		}

		// Uses the same lookup as IsImageVariable, but matches DATE or DATETIME. A Domain of
		// another type falls through to the Attribute check; because it is not an Attribute, it
		// ends at the final false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject kbObject = model.Objects.Get(basedOnRef.KBName);
				if (kbObject != null)
				{
					if (kbObject is Domain)
					{
						eDBType domainType = (kbObject as Domain).DBType;
						if (domainType == eDBType.DATE || domainType == eDBType.DATETIME)
							return true;
					}
					if (kbObject is Jalnora.Genexus.Common.Objects.Attribute)
					{
						eDBType attributeType = (kbObject as Jalnora.Genexus.Common.Objects.Attribute).DBType;
						return attributeType == eDBType.DATE || attributeType == eDBType.DATETIME;
					}
				}
			}
			return false;
		}


		// Resolves the SDT item named by FieldSpecifier and picks a theme in a fixed order: DATE,
		// then DATETIME, then checkbox or dynamic combo controls. A DATE field shown as a checkbox
		// therefore still gets dateTheme. Matches are returned as ClassType, but the fallback is
		// the raw defaultTheme string, so callers receive either type.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem item = GetSDTFromReference(SDT).Items.Get(FieldSpecifier);
			if (item.DBType == eDBType.DATE)
				return new ClassType(model, dateTheme);
			if (item.DBType == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);
			if (this.IsControlInfo(LanviRaControlType_Enum.CheckBox) || this.IsControlInfo(LanviRaControlType_Enum.DynamicCombo))
				return new ClassType(model, checkBoxTheme);
			return defaultTheme;
		}

		// The abstract web form always gets "Label". Otherwise the filter check comes before the
		// grid check, so a node inside filters never receives the BoxTitle class.
		// DescriptionLayout "Top" adds "_Block", so a filter description gives
		// "TextBlock_FilterDesc_Block", and any other layout gives "TextBlock_FilterDesc".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (this.GetWebFormGenerator() == WebFormGenerators_Enum.AbstractWebForm)
				return new ClassType(this.GetModel(), "Label");
			if (base.IsInsideParentType<FiltersNode>())
				return new ClassType(this.GetModel(), string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : string.Empty));
			AttributesNode attributesNode = base.GetParent<AttributesNode>();
			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
				return new ClassType(this.GetModel(), string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : string.Empty));
			return new ClassType(this.GetModel(), string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : string.Empty));
		}

		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Joins the control name, the optional theme and the caption. The required-symbol
				// block is added only for editable required fields. For example, InternalName
				// "Amount", Description "Total", no theme and not required give
				// "TextBlock_var_AmountTotal".
				return string.Format("TextBlock_var_{0}", this.InternalName) + ((this.DescriptionTheme != null) ? this.DescriptionTheme.ToString() : string.Empty) + this.Description
					+ (!this.Readonly && this.Required
						? string.Format("TextBlock_var_Required_{0}", this.InternalName) + ((this.RequiredSymbolTheme != null) ? this.RequiredSymbolTheme.ToString() : string.Empty) + this.RequiredSymbol
						: string.Empty);
			}
		}
		#endregion

		#region IWebFormGenerator Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = null;
			string themeStr = string.Empty;
			// A parent of GridColumnsNode means the node is a grid column; every other parent,
			// including none, produces the left text / variable / right text sequence.
			if (!(this.GetParent<AttributesNode>() is GridColumnsNode))
			{
				StringBuilder stringBuilder = new StringBuilder();
				GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// The left text is written before the variable control and the right text after
				// it; each is skipped when empty.
				if (!string.IsNullOrEmpty(this.LeftText))
				{
					stringBuilder.Append(string.Format("{0}_var_LeftText", this.InternalName) + ((this.LeftTextTheme != null) ? this.LeftTextTheme.ToString() : string.Empty) + this.LeftText);
				}
				stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(base.GetVariableSDT(), themeStr, null, properties));
				if (!string.IsNullOrEmpty(this.RightText))
				{
					stringBuilder.Append(string.Format("{0}_var_RightText", this.InternalName) + ((this.RightTextTheme != null) ? this.RightTextTheme.ToString() : string.Empty) + this.RightText);
				}
				return stringBuilder.ToString();
			}
			GetPropertiesForGridVariable(out properties, out themeStr);
			AppendWebFormSpecificProperties(properties);
			// A grid column has no separate label, so the required marker is appended to the
			// description itself. For example, an editable required "Total" becomes "Total *".
			return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(base.GetVariableSDT(), themeStr, base.Description + (!this.Readonly && this.Required ? " *" : string.Empty), new bool?(this.Visible), null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			// The invite message and line limit are set only for editable fields. The indexer
			// replaces any value an earlier step stored under the same key.
			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
			{
				properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
			}
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
			}
			// Add throws if "title" is already in the dictionary, so no earlier step may set that
			// key.
			if (!string.IsNullOrEmpty(base.Tooltip))
			{
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(base.Tooltip));
			}
		}
		#endregion

		#region Properties

		// Builds the attributes-section dictionary from scratch on every call, so the two form
		// paths never share state.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			ControlInfoNode controlInfoNode = null;
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", this.FieldSpecifier);
			properties.Add("ControlName", base.GetProperty("Variable"));
			// The explicit width and height are sent only when AutoResize is off, and only when
			// they are non-empty.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}
			// The Format enum is converted to its string form through its TypeConverter instead of
			// being stored as the enum value.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString(Format));
			// Properties from a ControlInfo child, if one exists, are added after the base keys.
			if ((controlInfoNode = this.GetAssociatedChildNode("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			// A null Theme produces an empty theme string rather than null.
			themeStr = (Theme != null) ? Theme.ToString() : string.Empty;
		}


		// Mirrors the attributes-section builder but uses the grid column keys: ColReadOnly,
		// ColAutoResize and ColWidth. The height key is plain "Height". It takes the field from
		// GetFieldSpecifier() and also adds ReturnOnClick.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			ControlInfoNode controlInfoNode = null;
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", base.GetProperty("Variable"));
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}
			themeStr = (Theme != null) ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);
			if ((controlInfoNode = this.GetAssociatedChildNode("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// Uses the same GridColumnsNode test as GetWebForm, so both generators agree on which
		// layout a node uses.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (base.GetParent<AttributesNode>() is GridColumnsNode)
				return this.GetAbstractWebFormForGrid();
			return this.GetAbstractWebFormForAttributesSection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties = null;
			string str = null;
			GetPropertiesForAttributesSectionVariable(out properties, out str);
			AppendAbstractSpecificProperties(properties);
			// The required class is added whenever Required is set, even for read-only fields,
			// whereas the web form path checks Readonly. A theme "Attribute" becomes "Attribute
			// Attribute_Required"; with no theme the result is " Attribute_Required".
			if (this.Required)
				str += " Attribute_Required";
			string name = str;
			string description = base.Description;
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(base.GetVariableSDT(), name, description, null, properties);
		}

		#endregion
		#region Abstract Web Panel Properties

		// This is the abstract-form counterpart of AppendWebFormSpecificProperties. Here the
		// invite message goes under "inviteMessage" unescaped, and label, alternate text and date
		// picker settings are also set.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
			{
				properties["inviteMessage"] = this.InviteMessage;
			}
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
			}
			// With no description, or when the description is generated as a separate control, the
			// built-in label is hidden so the caption does not appear twice.
			if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}
			if (!string.IsNullOrEmpty(base.Tooltip))
			{
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(base.Tooltip));
			}
			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.AlternateText);
			}
			// The date picker settings are applied last, after every other property has been set.
			this.AppendDatePickerProperties(properties);
		}
		#endregion
	}
	#endregion
}
