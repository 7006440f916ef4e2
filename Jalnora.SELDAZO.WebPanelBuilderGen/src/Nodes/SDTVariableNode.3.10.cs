/*
 * Builds the web form markup for a designer node that stands for a variable typed by one field of
 * an SDT. The class attributes declare the controls, variables, methods and icons that go with the
 * node. GetWebForm and GetAbstractWebForm choose between two layouts, depending on whether the
 * parent is a GridColumnsNode or some other container. On the grid path, properties come from
 * GetPropertiesForGridVariable; on the other path, they come from
 * GetPropertiesForAttributesSectionVariable. In both cases AppendWebFormSpecificProperties then
 * adds the invite message, line limit and tooltip. The theme helpers return ClassType values
 * chosen by the field's data type or by where the node sits in the tree.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using GenMetadataInfo = Artech.Common.Properties.IPropertyBag;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Collections;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.Attributes;
	using UDMServices = Artech.Genexus.Common.UDMEntities.Services;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Nodes;
	using K2B.Resources;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Services.SDT;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Helpers;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Parsers;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.Common.Actions;
	using Jalnora.SELDAZO.ObjectDesigner.Actions;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using ObjInteropHelpers = Jalnora.SELDAZO.ObjectDesigner.Interop.WebGeneratorHelpers;
	using CommonNodes = Jalnora.SELDAZO.ObjectDesigner.Nodes;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Management;
	using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
	using ImgEnv = Artech.Genexus.Common.Environment;
	using Types = Jalnora.SELDAZO.Common.Types;	
	using Artech.Architecture.Common.Services;
	using Artech.Common.Properties.UDM;
	using Artech.Common.Framework;
	using Artech.Architecture.Common.Descriptors;
	using Jalnora.SELDAZO.ObjectDesigner.UITypeEd;
	using Jalnora.SELDAZO.ObjectDesigner.Types.ChooseObjectEditor;
	using WebCommonHelpers = LanviRa.WebCommon.Helpers;
	using System.Text;
	using System.ComponentModel;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;
	using LanviRa.UIElements.UITypeEd;
	using Artech.Common.Helpers.Types;
	using Jalnora.SELDAZO.Common.Interop.Helpers;
	using KBWebGen.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.BaseSelectionControlToWeb.Helpers;
	using LanviRa.WebCommon;
	using LanviRa.UtilsWCFClient;
	using Artech.Common.Helpers.UnitRepresentation;
	
	// Each name pattern holds an {InternalName} placeholder, which ties the declared control,
	// variable or method name to this node's internal name. For example,
	// "TextBlock_var_{InternalName}" is the label pattern.
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "TextBlock_var_{InternalName}", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(global::LanviRa.Resources.Icons))]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.DefinedByUser, "IsVisibleSDTVar_{InternalName}", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(global::LanviRa.Resources.Icons))]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(global::LanviRa.Resources.Icons))]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(global::LanviRa.Resources.Icons))]
	[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.DefinedByUser, "GridKey_{InternalName}", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.DefinedByUser, "'{InternalName}_SetValues'", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.DefinedByUser, "&{InternalName}.CreateItem", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(global::LanviRa.Resources.Icons))]
	[VariableDefAttribute("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.DefinedByUser, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.DefinedByUser, "SDTVar_{InternalName}", true)]
	[VariableDefAttribute("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.DefinedByUser, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.DefinedByUser, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.DefinedByUser, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DefinedByUser, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.DefinedByUser, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.DefinedByUser, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DefinedByUser, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Variable Management
		
		// Resolves the SDT from the bag's "SDT" reference, then looks up the item named by the
		// bag's "FieldSpecifier" value. It returns null instead of failing when either piece is
		// missing.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt;
		
			sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			// Both checks are needed: GetSDTItem is only called on a resolved SDT with a non-null
			// field path.
			if (sdt != null && properties.GetPropertyValue<String>("FieldSpecifier") != null)
			{
				return sdt.GetSDTItem(properties.GetPropertyValue<String>("FieldSpecifier"));
			}
			
			return null;
		}
		// Returns true only when the based-on reference points to a Domain or an Attribute whose
		// type is IMAGE. A null reference, or any other kind of object, gives false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				Domain domain;
				Jalnora.Genexus.Common.Objects.Attribute attribute;
				
				// If the lookup yields null, both `as` tests below fail and the method ends in
				// false.
				KBObject auxiliarObject = (KBObject)model.Objects.Get(basedOnRef.ReferenceGuid);
				if ((domain = auxiliarObject as Domain) != null)
				{
					return (domain.Type == eDBType.IMAGE);
				}
				else if ((attribute = auxiliarObject as Jalnora.Genexus.Common.Objects.Attribute) != null)
				{
					return (attribute.Type == eDBType.IMAGE);
				}
			}
			return false;
		}
		
		
		// Same lookup as IsImageVariable, but it tests Attribute before Domain and accepts either
		// DATE or DATETIME. Every other case returns false.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				Domain domain;
				Jalnora.Genexus.Common.Objects.Attribute attribute;
				
				KBObject auxiliarObject = (KBObject)model.Objects.Get(basedOnRef.ReferenceGuid);
				if ((attribute = auxiliarObject as Jalnora.Genexus.Common.Objects.Attribute) != null)
				{
					if ((attribute.Type == eDBType.DATE) || (attribute.Type == eDBType.DATETIME))
						return true;
				}
				else if ((domain = auxiliarObject as Domain) != null)
				{
					if ((domain.Type == eDBType.DATE) || (domain.Type == eDBType.DATETIME))
						return true;
				}
				return false;
			}
			else
				return false;
		}
		
		// Assumes the SDT reference resolves and FieldSpecifier names an existing item, since both
		// results are used directly. The return type is object because the fallback is the plain
		// defaultTheme string, while every other branch returns a ClassType, so callers must
		// handle both.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem item;
			item = GetSDTFromReference(this.SDT).GetSDTItem(this.FieldSpecifier);
			// The field's data type wins over the control type. A DATETIME item gets dateTimeTheme
			// even if its ControlInfo is a CheckBox. The radio/checkbox test runs only for items
			// that are neither DATE nor DATETIME.
			if (item.Type == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);
			else if (item.Type == eDBType.DATE)
				return new ClassType(model, dateTheme);
			else if (IsControlInfo(Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.RadioButton) || IsControlInfo(Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.CheckBox))
				return new ClassType(model, checkBoxTheme);
			return defaultTheme;
		}
		// Cases are tried in order: the Native generator always gets "Label", then filters, then
		// attributes sections inside a grid or multiple selection, and otherwise the transaction
		// attribute style. When DescriptionLayout is "Top", the non-native names get "_Block"
		// added, e.g. "TextBlock_FilterDesc_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			AttributesNode templateAttributesNode;
			if (TargetGenerator == WebFormGenerators_Enum.Native)
				return new ClassType(EnvironmentContext.CurrentModel, "Label");
			else if (IsInsideParentType<FiltersNode>())
				return new ClassType(EnvironmentContext.CurrentModel, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout.Equals("Top") ? "_Block" : ""));
			else if ((templateAttributesNode = this.GetParent<AttributesNode>()) != null && (templateAttributesNode.Parent is BaseGridNode || templateAttributesNode.Parent is MultipleSelectionNode))
				return new ClassType(EnvironmentContext.CurrentModel, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout.Equals("Top") ? "_Block" : ""));
			return new ClassType(EnvironmentContext.CurrentModel, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout.Equals("Top") ? "_Block" : ""));
		}
		#endregion	
		// Concatenates the label control name, theme, description and, for editable required
		// nodes, the required-marker fragment. Example: Name "Qty", no DescriptionTheme,
		// Description "Quantity", Readonly true gives "TextBlock_var_QtyQuantity" with no required
		// part.
		public string GenerateWebDescription
		{
			get
			{
				return "TextBlock_var_" + Name + (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty) + Description +
					(!Readonly && Required ? "TextBlock_var_Required_" + Name + (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty) + RequiredSymbol : string.Empty);
			}
		}
		
		// Grid columns produce a single grid variable with the caption built in. Every other
		// parent produces optional left text, the variable, then optional right text, in that
		// order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties, controlProperties;
			string themeStr;
			StringBuilder webFormString;
			if (Parent is GridColumnsNode)
			{
				// Base properties are filled first, so the specific properties appended next can
				// overwrite "invitemsg" and "MaxTextNumberLines" if ControlInfo set them.
				GetPropertiesForGridVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// The caption gets " *" only when the column is editable and required, e.g.
				// "Quantity *". A read-only required column shows just "Quantity".
				return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), themeStr,
					(Description + (!Readonly && Required ? " *" : "")),
					Visible,
					null,
					properties);
			}
			else
			{
				// The side texts are skipped when empty. When present, each is written with its
				// control name and optional theme in front of the text.
				webFormString = new StringBuilder();
				GetPropertiesForAttributesSectionVariable(out controlProperties, out themeStr);
				AppendWebFormSpecificProperties(controlProperties);
				
				if (!String.IsNullOrEmpty(LeftText))
				{
					webFormString.Append(Name + "_var_LeftText" + (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty) + LeftText);
				}
				webFormString.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, null, controlProperties));
				if (!String.IsNullOrEmpty(RightText))
				{
					webFormString.Append(Name + "_var_RightText" + (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty) + RightText);
				}
				return webFormString.ToString();
			}
		}
		
		// The invite message and line limit apply only to editable variables and are set with the
		// indexer, so earlier values are replaced. The tooltip applies whatever Readonly is.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}
			// Zero or a negative MaxNumbersOfLines means no line limit is written.
			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			if (!(String.IsNullOrEmpty(Tooltip)))
			{
				// Dictionary.Add throws ArgumentException if "title" is already present. So
				// ControlInfo settings must not supply a "title" key before this runs.
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
		}
		// Fills the property set for a variable outside a grid, using the non-prefixed keys
		// (ReadOnly, AutoResize, GxWidth, GxHeight, GxFormat) that WebForm.Variable receives.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			ControlInfoNode controlInfoNode;
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetVarName("Variable"));
			// With AutoResize on, Width and Height are left out entirely. With it off, only the
			// non-empty ones are written.
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("GxWidth", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight", Height);
				}
			}
			// The format description is chosen by position, using the numeric value of Format as
			// the list index.
			properties.Add("GxFormat", typeof(Format_Enum).GetEnumValuesDescription()[(int)Format]);
			
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
			
			if ((controlInfoNode = GetChild("ControlInfo") as ControlInfoNode) != null)
			{
				// Runs after the base properties are added, so ControlInfo settings can override
				// them. The null-safe themeStr computed above is passed on.
				Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, properties, themeStr);
			}
		}
		// Grid counterpart of the method above. It uses "Col"-prefixed keys for read-only,
		// auto-resize and width, but a plain "Height" key, and takes FieldSpecifier from
		// GetFieldSpecifier(). It adds ReturnOnClick and does not write GxFormat.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			ControlInfoNode controlInfoNode;
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetVarName("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("ColWidth", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("Height", Height);
				}
			}
			
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
			// ReturnOnClick is written only for grid columns; the attributes-section path never
			// sets it.
			properties.Add("ReturnOnClick", ReturnOnClick);
			
			if ((controlInfoNode = GetChild("ControlInfo") as ControlInfoNode) != null)
			{
				Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, properties, Theme.ToString());
			}
		}
		
		// Uses the same parent test as GetWebForm. The grid path ignores labelPosition and
		// labelWidth; only the attributes-section path receives them.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (Parent is GridColumnsNode)
				return GetAbstractWebFormForGrid();
			else
				return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
		}
		
		// Overload with no label settings: both labelPosition and labelWidth are passed as null.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}
		
	}
}
