/*
 * Builds the web form markup for a variable node bound to an item of an SDT (structured data
 * type). The node's properties point to an SDT and a field path, which resolve to the item whose
 * type decides themes. GetWebForm checks the parent node first. Under a GridColumnsNode it emits
 * one grid column. Otherwise it emits the variable, with optional left and right text blocks. Both
 * paths fill a property dictionary through a path-specific builder and then the shared
 * AppendWebFormSpecificProperties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using Helper = Jalnora.Genexus.Common.Helpers.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates here use {InternalName}. GenerateWebDescription and GetWebForm build
	// control names with literal strings in the same patterns, such as "TextBlock_var_" and
	// "_var_LeftText", so renaming a template means changing those strings too.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Variable", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "SDTVar_{InternalName}")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Local, "IsVisibleSDTVar_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "TextBlock_var_{InternalName}")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "TextBlock_var_Required_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "{InternalName}_var_LeftText")]
	[ControlDef("RightText", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "{InternalName}_var_RightText")]
	[ControlDef("ContextHelpImage", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "{InternalName}_var_ContextHelpImage")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDef("TableContainer", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "Table_Container_{InternalName}")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "{InternalName}_GridSettingsContainer")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WorkWithPlusControl, ControlVisibilityType_Enum.hidden, "{InternalName}_ColumnsFilterSection")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Local, "GridKey_{InternalName}")]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValue")]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValues")]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Local, "{InternalName}_SourceDPItem")]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboCategoryValue")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Local, "SelectionSummary_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Local, "S_{InternalName}")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.DynamicComboSourceSetValues, MethodVisibilityType_Enum.Local, "'{InternalName}_SetValues'")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.DynamicComboSourceGetValue, MethodVisibilityType_Enum.Local, "&{InternalName}.CreateItem")]
	public partial class SDTVariableNode : BaseDesignerNode,
		IElementRelativePosition,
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
		#region Private methods

		// Resolves the SDT item from any property bag, not only this node's own properties.
		// Returns null when the "SDT" reference does not resolve to an SDT or when
		// "FieldSpecifier" is null. Otherwise the path lookup result is cast directly, so a
		// non-SDTItem result throws instead of returning null.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

			if (sdt == null)
				return null;

			if (properties.GetPropertyValue<string>("FieldSpecifier") == null)
				return null;

			return (SDTItem)sdt.GetItemByPath(properties.GetPropertyValue<string>("FieldSpecifier"));
		}

		// Returns true only when the reference resolves to an Attribute or a Domain whose database
		// type is BLOB. A null reference, or an object of any other kind, gives false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject baseObject = null;

			if (basedOnRef != null)
				baseObject = model.GetObject(basedOnRef.GetKey());

			if (baseObject is Attribute && ((Attribute)baseObject).Type.DBType == eDBType.BLOB)
			{
				return true;
			}
			else if (baseObject is Domain && ((Domain)baseObject).DomainDataType.DBType == eDBType.BLOB)
			{
				return true;
			}

			return false;
		}

		// Both branches return true, so DATE and DATETIME are treated alike. A null reference
		// leaves baseObject null, and every type test then fails, giving false.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject baseObject = null;

			if (basedOnRef != null)
				baseObject = model.GetObject(basedOnRef.GetKey());
			if ((baseObject is Attribute && ((Attribute)baseObject).Type.DBType == eDBType.DATE) ||
			   (baseObject is Domain && ((Domain)baseObject).DomainDataType.DBType == eDBType.DATE))
			{
				return true;
			}
			else if ((baseObject is Attribute && ((Attribute)baseObject).Type.DBType == eDBType.DATETIME) ||
			   (baseObject is Domain && ((Domain)baseObject).DomainDataType.DBType == eDBType.DATETIME))
			{
				return true;
			}
			return false;
		}

		// The return type is object because the date, datetime and checkbox cases return a
		// ClassType, while the fallback returns the defaultTheme string unchanged. The date checks
		// run before the control check, so a DATE field shown as a checkbox still gets dateTheme.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem sdtItm = (SDTItem)this.GetSDTFromReference(SDT).GetItemByPath(FieldSpecifier);

			if (sdtItm.Type.DBType == eDBType.DATE)
				return new ClassType(model, dateTheme);
			else if (sdtItm.Type.DBType == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);
			else if (IsControlInfo(LanviRaControlType_Enum.LanviRaCheckBox) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
				return new ClassType(model, checkBoxTheme);

			return defaultTheme;
		}

		public string GenerateWebDescription
		{
			get
			{
				// The required-symbol text block is appended only when the variable is editable
				// and required. A read-only required field shows just the description.
				return Helper.TextBlock($"TextBlock_var_{this.Id()}", DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description)
					   + (!this.Readonly && this.Required ? Helper.TextBlock($"TextBlock_var_Required_{this.Id()}", RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
			}
		}

		// The checks run in priority order, and the first match wins. The transaction generator
		// always gets "Label", whatever the layout. Below it, a DescriptionLayout of "Top" adds
		// "_Block": inside a FiltersNode with "Top" the theme is "TextBlock_FilterDesc_Block", and
		// with any other layout it is "TextBlock_FilterDesc".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (this.GetWebFormGenerator() == WebFormGenerators_Enum.Transaction)
				return new ClassType(this.Model(), "Label");

			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(this.Model(), $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");

			var attrsNode = this.GetParent<AttributesNode>();

			if (attrsNode != null)
			{
				// Only an AttributesNode whose direct parent is a multiple-selection or grid node
				// gets the box-title theme. Any other ancestor falls through to the transaction
				// attribute description theme.
				if (attrsNode.GetParent() is MultipleSelectionNode || attrsNode.GetParent() is BaseGridNode)
					return new ClassType(this.Model(), $"TextBlock_BoxTitle{(DescriptionLayout == "Top" ? "_Block" : "")}");
			}

			return new ClassType(this.Model(), $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
		}

		#endregion

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> varProperties;
			string themeStr;

			// The grid branch returns early, so LeftText and RightText are never rendered for grid
			// columns. The description becomes the column caption, with " *" appended when the
			// field is editable and required.
			if (this.GetParent() is GridColumnsNode)
			{
				Dictionary<string, object> edtProperties;
				GetPropertiesForGridVariable(out edtProperties, out themeStr);
				AppendWebFormSpecificProperties(edtProperties);

				return Helper.GridVariable(this.GetVariableSDT(), themeStr, Description + (!Readonly && Required ? " *" : ""), Visible, null, edtProperties);
			}
			else
			{
				GetPropertiesForAttributesSectionVariable(out varProperties, out themeStr);
				AppendWebFormSpecificProperties(varProperties);
			}

			StringBuilder resultWebForm = new StringBuilder();

			if (!string.IsNullOrEmpty(LeftText))
				resultWebForm.Append(Helper.TextBlock($"{this.Id()}_var_LeftText", LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, this.LeftText));

			// The order of the appends sets the layout: the left text block first, then the
			// variable, then the right text block.
			resultWebForm.Append(Helper.Variable(this.GetVariableSDT(), themeStr, null, varProperties));

			if (!string.IsNullOrEmpty(this.RightText))
				resultWebForm.Append(Helper.TextBlock($"{this.Id()}_var_RightText", RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, this.RightText));
			
			return resultWebForm.ToString();
		}

		// The invite message and the line limit apply only to editable variables. They are written
		// through the indexer, so they replace any value set earlier, such as one added by
		// ControlInfo. "title" uses Add, which throws ArgumentException if that key is already
		// present.
		void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// The property keys differ from the grid version ("GxWidth", "GxHeight" and "AutoResize"
		// here, against "ColWidth", "Height" and "ColAutoResize"). Edits to one builder usually
		// need the matching key in the other. Width, Height and AutoResize are added only when
		// set, while Format and ReadOnly are always added.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ControlName", this.NameForControlType("Variable"));
			properties.Add("FieldSpecifier", FieldSpecifier);

			if (!string.IsNullOrEmpty(this.Width))
				properties.Add("GxWidth", Width);

			if (!string.IsNullOrEmpty(this.Height))
				properties.Add("GxHeight", Height);

			if (AutoResize)
				properties.Add("AutoResize", AutoResize);

			// The Format enum is cast to int and mapped to its string form through
			// EnumStringValues.
			properties.Add("GxFormat", EnumStringValues.GetValue<Format_Enum>((int)Format));
			properties.Add("ReadOnly", Readonly);

			ControlInfoNode controlInfoProperties;

			// ControlInfo properties are merged after the base keys, so they see and extend the
			// same dictionary.
			if ((controlInfoProperties = this.GetChild("ControlInfo") as ControlInfoNode) != null)
				controlInfoProperties.GetControlInfoProperties(properties);

			// A null Theme becomes an empty string, not null, before it is passed to the helper.
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ControlName", this.NameForControlType("Variable"));
			// Unlike the attributes-section builder, this one takes the field specifier from
			// GetFieldSpecifier(), not from the FieldSpecifier property.
			properties.Add("FieldSpecifier", GetFieldSpecifier());

			if (!string.IsNullOrEmpty(this.Width))
				properties.Add("ColWidth", Width);

			if (!string.IsNullOrEmpty(this.Height))
				properties.Add("Height", Height);

			if (AutoResize)
				properties.Add("ColAutoResize", AutoResize);

			properties.Add("ColReadOnly", Readonly);

			ControlInfoNode controlInfoProperties;

			if ((controlInfoProperties = this.GetChild("ControlInfo") as ControlInfoNode) != null)
				controlInfoProperties.GetControlInfoProperties(properties);

			themeStr = Theme != null ? Theme.ToString() : string.Empty;

			// "ReturnOnClick" is always added, and only after ControlInfo has run, so a
			// ControlInfo entry with the same key would make this Add throw.
			properties.Add("ReturnOnClick", ReturnOnClick);
		}

		// labelPosition and labelWidth are passed on only for the attributes-section layout. The
		// grid form ignores them.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (this.GetParent() is GridColumnsNode)
				return GetAbstractWebFormForGrid();
			else
				return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
		}

		// Delegates with null label position and width, which the grid path does not use anyway.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		#endregion
	}
}
