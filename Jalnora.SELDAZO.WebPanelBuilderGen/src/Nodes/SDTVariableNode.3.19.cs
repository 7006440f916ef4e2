/*
 * Turns a designer node bound to one field of an SDT into web form markup and picks default themes
 * from the field's database type and control info. GetWebForm and GetAbstractWebForm both branch
 * on whether the parent is a GridColumnsNode. The grid path builds a column property dictionary
 * and emits a grid variable. The other path builds an attributes-section dictionary and wraps the
 * variable in optional left and right text blocks. Both paths then pass the dictionary through
 * AppendWebFormSpecificProperties before the WebForm helpers render it.
 */
using System;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework.UI;
using Jalnora.SELDAZO.Common.Nodes.Grids;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grids;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Nodes.Grids.WebForms;
using Jalnora.SELDAZO.Common.Section;
using Artech.Genexus.Common.Nodes.Grids;
using LanviRa.Attributes;
using Artech.Genexus.Common.Strategies.Grids.Standard;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a role name with a naming pattern
	// containing {InternalName}. The literal names built in GenerateWebDescription and GetWebForm
	// ("TextBlock_var_", "TextBlock_var_Required_", "_var_LeftText", "_var_RightText") match the
	// Label, RequiredTextBlock, LeftText and RightText patterns here, so a pattern change must be
	// mirrored there.
	[ControlDef("Variable", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "SDTVar_{InternalName}")]

    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Both, "{InternalName}_SourceDPItem")]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Both, "{InternalName}_DynamicComboCategoryValue")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "TextBlock_var_Required_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Both, "SelectionSummary_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "TextBlock_var_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "{InternalName}_var_LeftText")]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Both, "{InternalName}_DynamicComboValues")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Both, "&{InternalName}.CreateItem")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Both, "GridKey_{InternalName}")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Both, "'{InternalName}_SetValues'")]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Both, "{InternalName}_DynamicComboValue")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Both, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Both, "S_{InternalName}")]
	[ControlDef("ContextHelpImage", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "{InternalName}_var_ContextHelpImage")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "{InternalName}_GridSettingsContainer")]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
		typeof(Icons),
	 	 InternalNameVisible = false,
	 	 InternalNameDescription = "Name",
	 	 CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "{InternalName}_var_RightText")]
	[ControlDef("TableContainer", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "Table_Container_{InternalName}")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.ASPxControl, ControlVisibilityType_Enum.Definition, "{InternalName}_ColumnsFilterSection")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
												INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode,
												IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn,
												IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Reads "FieldSpecifier" and "SDT" from the property bag rather than from this node. It
		// returns the matching structure item only when the specifier is non-null and the SDT
		// reference resolves; otherwise it returns null. The reference is resolved twice, once for
		// the check and once for the lookup.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			if (properties.GetPropertyValue<string>("FieldSpecifier") != null && GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT")) != null)
				return GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT")).GetStructure().GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
			return null;
		}

		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			// Stays null when basedOnRef is null, and then neither type test matches, so the
			// method returns false.
			KBObject att = null;
			if (basedOnRef != null)
				att = model.GetObject(basedOnRef.ReferenceSpecifier);

			// Only an Attribute or a Domain whose database type is IMAGE_FILE counts as an image.
			// Any other object kind found by the model lookup yields false.
			if (att is Attribute && (att as Attribute).GetDBType() == eDBType.IMAGE_FILE || att is Domain && (att as Domain).GetDBType() == eDBType.IMAGE_FILE)
				return true;

			return false;
		}

		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			KBObject att = null;
			if (basedOnRef != null)
				att = model.GetObject(basedOnRef.ReferenceSpecifier);
			// DATE and DATETIME are tested separately but both return true, so a variable based on
			// a date-time attribute or domain is treated as a date too.
			if (att is Attribute && (att as Attribute).GetDBType() == eDBType.DATE || att is Domain && (att as Domain).GetDBType() == eDBType.DATE)
				return true;
			if (att is Attribute && (att as Attribute).GetDBType() == eDBType.DATETIME || att is Domain && (att as Domain).GetDBType() == eDBType.DATETIME)
				return true;

			return false;
		}

		// Requires SDT and FieldSpecifier to resolve to an existing item, because the result is
		// used directly. The database type is checked before the control kind, so a DATE item
		// shown as a checkbox still gets dateTheme. The specific cases return a ClassType, but the
		// fallback returns the plain defaultTheme string, hence the object return type.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem sdtItem = GetSDTFromReference(SDT).GetStructure().GetItem(FieldSpecifier);
			if (sdtItem.GetDBType() == eDBType.DATE)
			{
				return new ClassType(model, dateTheme);
			}
			else if (sdtItem.GetDBType() == eDBType.DATETIME)
			{
				return new ClassType(model, dateTimeTheme);
			}
			else if (IsControlInfo(LanviRaControlType_Enum.CheckBox))
			{
				return new ClassType(model, checkBoxTheme);
			}
			else if (IsControlInfo(LanviRaControlType_Enum.Image))
			{
				return new ClassType(model, checkBoxTheme);
			}

			return defaultTheme;
		}
		// The checks run in priority order. A v2 web form generator always yields "Label".
		// Otherwise the node's position decides the class, and "_Block" is appended when
		// DescriptionLayout equals "Top" ignoring case. For example, a node inside a FiltersNode
		// with layout "top" gets "TextBlock_FilterDesc_Block", and with "Left" it gets
		// "TextBlock_FilterDesc".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (Parent.GetParent<WebFormNode>().GetWebFormGenerator() == WebFormGenerators_Enum.v2)
			{
				return new ClassType(Model, "Label");
			}
			if (IsInsideParentType<FiltersNode>())
			{
				return new ClassType(Model, string.Format("TextBlock_FilterDesc{0}" , DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" :""));
			}
			// With no AttributesNode ancestor the transaction-description class is used. An
			// AttributesNode whose parent is a grid or a multiple selection switches to the
			// box-title class instead.
			AttributesNode attributesNode = this.GetParent<AttributesNode>();
			if (attributesNode == null)
			{
				return new ClassType(Model, string.Format("TextBlock_TrnAttDesc{0}" , DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" :""));
			}
			if (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode)
			{
				return new ClassType(Model, string.Format("TextBlock_BoxTitle{0}" , DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" :""));
			}

			return new ClassType(Model, string.Format("TextBlock_TrnAttDesc{0}" , DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" :""));
		}	

		public string GenerateWebDescription
		{
			get
			{
				// Always emits the label text block. The required-symbol text block is added only
				// when the variable is editable and required. A null theme becomes an empty string
				// instead of throwing on ToString.
				return WebForm.TextBlock(string.Format("TextBlock_var_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description) +
					(!Readonly && Required ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", InternalName), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;
			string theme;
			StringBuilder sb;
			// A GridColumnsNode parent means the variable is rendered as a grid column. Any other
			// parent renders it as a standalone variable in an attributes section.
			if (GetParent() is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out theme);
				AppendWebFormSpecificProperties(properties);

				// The column title is the description with " *" appended when the variable is
				// editable and required. For example, Description "Amount" with Readonly false and
				// Required true gives "Amount *". The required mark goes into the title here
				// because no separate required text block exists in this branch.
				return WebForm.GridVariable(GetVariableSDT(), theme, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), (bool?)Visible, null, properties);
			}
			else
			{
				sb = new StringBuilder();
				GetPropertiesForAttributesSectionVariable(out properties, out theme);
				AppendWebFormSpecificProperties(properties);
				// The order is left text, then the variable, then right text. Each text block is
				// emitted only when its text is not null or whitespace.
				if (!LeftText.IsNullOrWhitespace())
				{
					sb.Append(WebForm.TextBlock(string.Format("{0}_var_LeftText", InternalName), (LeftTextTheme != null) ? LeftTextTheme.ToString() : string.Empty, LeftText));
				}
				sb.Append(WebForm.Variable(GetVariableSDT(), theme, null, properties));

				if (!RightText.IsNullOrWhitespace())
				{
					sb.Append(WebForm.TextBlock(string.Format("{0}_var_RightText", InternalName), (RightTextTheme != null) ? RightTextTheme.ToString() : string.Empty, RightText));
				}
				return sb.ToString();
			}
		}

		private void AppendWebFormSpecificProperties(Dictionary<string,object> properties)
		{
			// The invite message and the line limit apply only to editable variables. They are
			// written through the indexer, so a value already present under the same key is
			// replaced rather than duplicated.
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}
			// A MaxNumbersOfLines of zero or less means no limit and leaves the key out.
			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			// The tooltip is added regardless of Readonly and goes through ParseQuotesInText like
			// the invite message.
			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
		}
		/// <summary>
		/// Construye el string con las propiedades de la variable del tipo Attribute Section.
		/// </summary>
		/// <param name="properties">Out parameters con los valores de las propiedades de la variable.</param>
		/// <param name="themeStr">Out parameters con el valor del theme de la variable.</param>
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			// Width and height are set only when AutoResize is false. With AutoResize true, the
			// explicit sizes are ignored even if filled in.
			properties.Add("ControlName", GetControlNameWithPrefix("Variable"));
			if (!AutoResize)
			{
				if (!Width.IsNullOrWhitespace())
				{
					properties.Add("GxWidth", Width);
				}
				if (!Height.IsNullOrWhitespace())
				{
					properties.Add("GxHeight", Height);
				}
			}
			// Format is stored as the string the Format_Enum type converter produces, not as the
			// enum value.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));
			ControlInfoNode ci;
			// Control info properties are merged into the same dictionary after the base keys, so
			// they are combined with the keys set above.
			if ((ci = GetControlInfoNode()) != null)
			{
				ci.GetControlInfoProperties(properties);
			}

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}
		/// <summary>
		/// Construye el string con las propiedades de la variable del tipo Grids.
		/// </summary>
		/// <param name="properties">Out parameters con los valores de las propiedades de la variable.</param>
		/// <param name="themeStr">Out parameters con el valor del theme de la variable.</param>
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			// Mirrors the attributes-section builder but uses column key names (ColReadOnly,
			// ColAutoResize, ColWidth) and takes the field specifier from GetFieldSpecifier()
			// instead of the FieldSpecifier property. It also adds ReturnOnClick, which the
			// section builder does not.
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetControlNameWithPrefix("Variable"));
			if (!AutoResize)
			{
				if (!Width.IsNullOrWhitespace())
				{
					properties.Add("ColWidth", Width);
				}
				if (!Height.IsNullOrWhitespace())
				{
					properties.Add("Height", Height);
				}
			}
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);
			ControlInfoNode ci;
			if ((ci = GetControlInfoNode()) != null)
			{
				ci.GetControlInfoProperties(properties);
			}
		}

		// Uses the same parent test as GetWebForm. labelPosition and labelWidth reach only the
		// attributes-section path, and the grid path takes no arguments.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (GetParent() is GridColumnsNode)
				return GetAbstractWebFormForGrid();
			else
				return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
		}

		// Passes null label position and width, so the attributes-section path receives no label
		// layout values.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}
	}
}
