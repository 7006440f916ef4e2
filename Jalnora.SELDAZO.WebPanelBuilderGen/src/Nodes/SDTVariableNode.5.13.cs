/*
 * Turns an SDT-variable designer node into web form markup, either as a grid column or as a
 * standalone variable in an attributes section. GetWebForm and GetAbstractWebForm branch on
 * whether the parent is a GridColumnsNode. Each branch first fills a fresh property dictionary
 * from the node's settings and any ControlInfo child node. It then adds output-specific keys and
 * hands the dictionary, theme string and SDT variable to WebForm or WebLayoutHelper. The theme
 * helpers choose class names from the SDT item's base type, the chosen control and where the node
 * sits in the designer tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ColumnsDefinition.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Several name patterns declared here match strings built by hand below:
	// TextBlock_var_{InternalName}, TextBlock_var_Required_{InternalName},
	// {InternalName}_var_LeftText and {InternalName}_var_RightText match the names formatted from
	// VarName, so keep both sides in step.
	[
	//GENERATOR ATTRIBUTES
	ControlDef("Variable", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "SDTVar_{InternalName}", true),
	VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.WorkingVariable, "{InternalName}_SourceDPItem", wildCard: true),
	VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.WorkingVariable, "{InternalName}_DynamicComboCategoryValue", wildCard: true),
	ControlDef("RequiredTextBlock", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "TextBlock_var_Required_{InternalName}", true),
	VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WorkingVariable, "SelectionSummary_{InternalName}", wildCard: true),
	ControlDef("Label", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "TextBlock_var_{InternalName}", true),
	ControlDef("LeftText", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "{InternalName}_var_LeftText", true),
	VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.WorkingVariable, "{InternalName}_DynamicComboValues", wildCard: true),
	MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.DataManagement, MethodVisibilityType_Enum.InEvents, "&{InternalName}.CreateItem", wildCard: true),
	VariableDef("GridKeySDT", VariableVisibilityType_Enum.WorkingVariable, "GridKey_{InternalName}", wildCard: true),
	MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Master, MethodVisibilityType_Enum.InEvents, "'{InternalName}_SetValues'", wildCard: true),
	VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.WorkingVariable, "{InternalName}_DynamicComboValue", wildCard: true),
	VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.WorkingVariable, "IsVisibleSDTVar_{InternalName}", wildCard: true),
	VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WorkingVariable, "S_{InternalName}", wildCard: true),
	ControlDef("ContextHelpImage", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "{InternalName}_var_ContextHelpImage", true),
	ControlDef("GridSettingsContainer", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "{InternalName}_GridSettingsContainer", true),
	//DESIGNER ATTRIBUTES
	NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
					InternalNameDescription = "Name",
					InternalNameVisible = false,
					CaptionProperties = "SDT:Field")]
	[
	//GENERATOR ATTRIBUTES
	ControlDef("RightText", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "{InternalName}_var_RightText", true),
	ControlDef("TableContainer", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "Table_Container_{InternalName}", true),
	ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "RunTimeSelector_TextBlock_{InternalName}", true),
	ControlDef("ColumnsFilterSection", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.InEvent, "{InternalName}_ColumnsFilterSection", true)
	]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
		IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Generador

		#region Helper de funciones para la propiedad SDTItem
		// Looks the SDT item up from a property bag rather than from this node's own SDT and
		// FieldSpecifier properties. It returns null when the SDT reference does not resolve or
		// FieldSpecifier is unset. A null lookup result passes through the cast as null, but an
		// element that is not an SDTItem makes the cast throw.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return (SDTItem)sdt.FindByFullName(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}
		#endregion
		#region Gestión del widget a utilizar
		// True only when the based-on reference resolves to an Attribute or Domain whose DBType is
		// BITMAP. A null reference, or a name that resolves to any other kind of object, yields
		// false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			bool result;
			if (basedOnRef != null)
			{
				KBObject kbobject = model.Objects.Get(basedOnRef.FullyQualifiedName);
				Attribute attribute = kbobject as Attribute;
				result = ((attribute != null && attribute.DBType == eDBType.BITMAP) || (kbobject is Domain && ((Domain)kbobject).DBType == eDBType.BITMAP));
			}
			else
			{
				result = false;
			}
			return result;
		}
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			bool result;
			if (basedOnRef != null)
			{
				KBObject kbobject = model.Objects.Get(basedOnRef.FullyQualifiedName);
				Attribute attribute = kbobject as Attribute;
				// Date and date-time both count, for attributes and domains alike.
				result = ((attribute != null && attribute.DBType == eDBType.DATE) || (kbobject is Domain && ((Domain)kbobject).DBType == eDBType.DATE) || (kbobject is Attribute && ((Attribute)kbobject).DBType == eDBType.DATE_TIME) || (kbobject is Domain && ((Domain)kbobject).DBType == eDBType.DATE_TIME));
			}
			else
			{
				result = false;
			}
			return result;
		}
		// The return type is object because the first three cases wrap the theme in a ClassType,
		// while the fallback returns the raw defaultTheme string. The DBType checks come first, so
		// an item based on DATE_TIME gets dateTimeTheme even when its control info is CheckBox.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem sdtitem = (SDTItem)GetSDTFromReference(SDT).FindByFullName(FieldSpecifier);
			bool flag = sdtitem.BasedOn.DBType == eDBType.DATE;
			if (flag)
			{
				return new ClassType(model, dateTheme);
			}
			bool flag2 = sdtitem.BasedOn.DBType == eDBType.DATE_TIME;
			if (flag2)
			{
				return new ClassType(model, dateTimeTheme);
			}
			// Date and CheckBox controls share checkBoxTheme. This branch is reached only for
			// items whose base type is neither DATE nor DATE_TIME.
			bool condition = IsControlInfo(LanviRaControlType_Enum.Date) || IsControlInfo(LanviRaControlType_Enum.CheckBox);
			if (condition)
			{
				return new ClassType(model, checkBoxTheme);
			}
			return defaultTheme;
		}
		// Picks the description label class by context. Under the enum's zero-valued generator it
		// is always "Label". Otherwise the prefix depends on whether the node is inside a
		// FiltersNode, or under an AttributesNode whose parent is a grid or multiple selection
		// node. A "_Block" suffix is added only when DescriptionLayout is exactly "Top", compared
		// case-sensitively. Example: a grid attribute with layout "Top" yields
		// "TextBlock_BoxTitle_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			// The root is cast with as and then dereferenced, so this requires the root node to be
			// a WebFormNode.
			bool condition = (base.Instance.Root as WebFormNode).Generator == default(WebFormGenerators_Enum);
			ClassType result;
			if (condition)
			{
				result = new ClassType((KBModel)base.KB, "Label");
			}
			else
			{
				bool flag = base.IsInsideParentType<FiltersNode>();
				if (flag)
				{
					result = new ClassType((KBModel)base.KB, string.Format("TextBlock_FilterDesc{0}", string.Equals(this.DescriptionLayout, "Top") ? "_Block" : ""));
				}
				else
				{
					AttributesNode attributesNode = base.GetParent<AttributesNode>();
					bool condition2 = attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode);
					if (condition2)
					{
						result = new ClassType((KBModel)base.KB, string.Format("TextBlock_BoxTitle{0}", string.Equals(this.DescriptionLayout, "Top") ? "_Block" : ""));
					}
					else
					{
						result = new ClassType((KBModel)base.KB, string.Format("TextBlock_TrnAttDesc{0}", string.Equals(this.DescriptionLayout, "Top") ? "_Block" : ""));
					}
				}
			}
			return result;
		}
		public string GenerateWebDescription
		{
			get
			{
				// Emits the label text block, then a second block holding RequiredSymbol only when
				// the variable is editable and required. A missing theme becomes an empty class
				// string.
				return WebForm.TextBlock(string.Format("TextBlock_var_{0}", base.VarName), (DescriptionTheme != null) ? DescriptionTheme.ToString() : string.Empty, this.Description) + (bool.Equals(this.Readonly, false) && bool.Equals(this.Required, true) ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", base.VarName), (RequiredSymbolTheme != null) ? RequiredSymbolTheme.ToString() : string.Empty, this.RequiredSymbol) : string.Empty);
			}
		}
		#endregion

		#region IWebFormGenerator

		// A grid column returns early as a single GridVariable. The attributes-section path
		// concatenates the optional left text, the variable and the optional right text, in that
		// order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> propertiesForAttributesSection = null;
			string themeStr = null;
			Dictionary<string, object> propertiesForGridVariable = null;
			string themeStr2 = null;
			StringBuilder stringBuilder = new StringBuilder();
			bool condition = this.Parent is GridColumnsNode;
			string result;
			if (condition)
			{
				this.GetPropertiesForGridVariable(out propertiesForGridVariable, out themeStr2);
				this.AppendWebFormSpecificProperties(propertiesForGridVariable);
				// The column title gets " *" appended when the variable is editable and required;
				// for example, Description "Amount" becomes "Amount *".
				return WebForm.GridVariable(this.GetVariableSDT(), 
					themeStr2, 
					string.Format("{0}{1}", this.Description, (bool.Equals(this.Readonly, false) && bool.Equals(this.Required, true)) ? " *" : ""), 
					new bool?(this.Visible), 
					null, propertiesForGridVariable);
			}
			this.GetPropertiesForAttributesSectionVariable(out propertiesForAttributesSection, out themeStr);
			this.AppendWebFormSpecificProperties(propertiesForAttributesSection);
			// LeftText is appended before the variable and RightText after it, so the append order
			// fixes their placement around the control. Blank or whitespace text emits no block.
			bool flag = !string.IsNullOrWhiteSpace(this.LeftText);
			if (flag)
			{
				stringBuilder.Append(WebForm.TextBlock(string.Format("{0}_var_LeftText", base.VarName), (this.LeftTextTheme != null) ? this.LeftTextTheme.ToString() : string.Empty, this.LeftText));
			}
			stringBuilder.Append(WebForm.Variable(this.GetVariableSDT(), themeStr, null, propertiesForAttributesSection));
			bool flag2 = !string.IsNullOrWhiteSpace(this.RightText);
			if (flag2)
			{
				stringBuilder.Append(WebForm.TextBlock(string.Format("{0}_var_RightText", base.VarName), (this.RightTextTheme != null) ? this.RightTextTheme.ToString() : string.Empty, this.RightText));
			}
			result = stringBuilder.ToString();
			return result;
		}
		// Adds keys used only by the concrete web form. The invite message and line limit apply
		// only to editable variables, and the limit applies only when it is greater than zero.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			bool condition = bool.Equals(this.Readonly, false) && !string.IsNullOrEmpty(this.InviteMessage);
			if (condition)
			{
				// Indexer assignment replaces any existing entry, so an earlier "invitemsg" key
				// from the same dictionary is overwritten rather than rejected.
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
			}
			bool condition2 = bool.Equals(this.Readonly, false) && this.MaxNumbersOfLines.CompareTo(0) > 0;
			if (condition2)
			{
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
			}
			bool flag = !string.IsNullOrEmpty(this.Tooltip);
			if (flag)
			{
				// Add, unlike the indexer assignments above, throws ArgumentException if "title"
				// is already in the dictionary.
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}
		}
		// Builds the properties for a variable outside a grid, using Gx-prefixed size and format
		// keys. Width and Height are written only when AutoResize is off and the value is
		// non-blank, so an auto-resizing control carries no explicit size.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", this.FieldSpecifier);
			properties.Add("ControlName", this.GetShortVarName("Variable"));
			bool autoResize = this.AutoResize;
			if (!autoResize)
			{
				bool flag2 = !string.IsNullOrWhiteSpace(this.Width);
				if (flag2)
				{
					properties.Add("GxWidth", this.Width);
				}
				bool flag3 = !string.IsNullOrWhiteSpace(this.Height);
				if (flag3)
				{
					properties.Add("GxHeight", this.Height);
				}
			}
			// Format is stored as the string produced by the enum's type converter, not as the
			// enum value itself.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString(this.Format));
			ControlInfoNode controlInfoNode = base.GetPropertyValue("ControlInfo") as ControlInfoNode;
			bool flag = controlInfoNode != null;
			if (flag)
			{
				// Control info properties are merged into the same dictionary after the base keys.
				controlInfoNode.GetControlInfoProperties(properties);
			}
			themeStr = ((this.Theme != null) ? this.Theme.ToString() : string.Empty);
		}
		// The grid counterpart uses Col-prefixed keys for read-only, auto-resize and width, but a
		// plain "Height" key. It takes the field specifier from GetFieldSpecifier() instead of the
		// FieldSpecifier property, and it adds ReturnOnClick, which the attributes-section builder
		// does not.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", this.AutoResize);
			bool autoResize = this.AutoResize;
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetShortVarName("Variable"));
			if (!autoResize)
			{
				bool flag = !string.IsNullOrWhiteSpace(this.Width);
				if (flag)
				{
					properties.Add("ColWidth", this.Width);
				}
				bool flag2 = !string.IsNullOrWhiteSpace(this.Height);
				if (flag2)
				{
					properties.Add("Height", this.Height);
				}
			}
			themeStr = ((this.Theme != null) ? this.Theme.ToString() : string.Empty);
			properties.Add("ReturnOnClick", this.ReturnOnClick);
			ControlInfoNode controlInfoNode = base.GetPropertyValue("ControlInfo") as ControlInfoNode;
			bool flag3 = controlInfoNode != null;
			if (flag3)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
		}
		#endregion

		#region IAbstractWebFormGenerator
		// Dispatches on placement the same way GetWebForm does. The label position and width are
		// passed only to the attributes-section path.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			bool flag = this.Parent is GridColumnsNode;
			string result;
			if (flag)
			{
				result = this.GetAbstractWebFormForGrid();
			}
			else
			{
				result = this.GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
			}
			return result;
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Delegates with null label position and width.
			return this.GetAbstractWebForm(webFormPart, null, null);
		}
		private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties = null;
			string themeStr = null;
			this.GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			this.AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);
			// Required adds the "Attribute_Required" class regardless of Readonly, unlike the " *"
			// and required-symbol logic in the concrete form. For example, theme "Attribute"
			// becomes "Attribute Attribute_Required", while an empty theme becomes "
			// Attribute_Required" with a leading space.
			string themeStr2 = (this.Required.Equals(true) ? (themeStr + " Attribute_Required") : themeStr);
			string description = this.Description;
			return WebLayoutHelper.Variable(this.GetVariableSDT(), themeStr2, description, null, properties);
		}
		#endregion

		#endregion
	}
}
