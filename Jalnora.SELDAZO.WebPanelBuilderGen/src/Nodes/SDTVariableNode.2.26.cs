/*
 * Supplies the fallback value of an SDT-variable designer node's properties when none has been
 * set, through one switch on the property name in GetDefaultValue. Some defaults come from other
 * entries in the same property bag, some from the parent SDT and the node's place in the tree,
 * some from a BasedOn object loaded from the selected KB model, and some from the web panel
 * designer settings. The method hands back the value through an out parameter and returns a flag
 * for it; a name with no case raises a designer exception.
 */
using System;
using System.Linq;
using System.ComponentModel;
using LanviRa.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.UI.Objects.Properties;
using Artech.Architecture.UI.Designer.PropertiesWindow;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Code;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Controls;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDStructureColumnGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The NameFormat templates below put the node's internal name into generated names, so a node
	// named Customer yields a control SDTVar_Customer and a variable S_Customer;
	// AllowMultipleInstances lets several nodes each create their own copies.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
	[ControlDef("TableContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat = "Table_Container_{InternalName}", AllowMultipleInstances = true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat = "TextBlock_var_Required_{InternalName}", AllowMultipleInstances = true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat = "{InternalName}_var_ContextHelpImage", AllowMultipleInstances = true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HeaderAndFooter, NameFormat = "IsVisibleSDTVar_{InternalName}", AllowMultipleInstances = true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.HeaderAndFooter, NameFormat = "GridKey_{InternalName}", AllowMultipleInstances = true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HeaderAndFooter, NameFormat = "SelectionSummary_{InternalName}", AllowMultipleInstances = true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HeaderAndFooter, NameFormat="S_{InternalName}", AllowMultipleInstances=true)]
	[MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.HeaderAndFooter, NameFormat="&{InternalName}.CreateItem", AllowMultipleInstances=true )]
	[MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.HeaderAndFooter, NameFormat="'{InternalName}_SetValues'", AllowMultipleInstances=true)]
	[ControlDef("Variable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat="SDTVar_{InternalName}", AllowMultipleInstances=true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.HeaderAndFooter, NameFormat = "{InternalName}_DynamicComboValue", AllowMultipleInstances = true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.HeaderAndFooter, NameFormat = "{InternalName}_SourceDPItem", AllowMultipleInstances = true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.HeaderAndFooter, NameFormat = "{InternalName}_DynamicComboValues", AllowMultipleInstances = true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.HeaderAndFooter, NameFormat = "{InternalName}_DynamicComboCategoryValue", AllowMultipleInstances = true)]
	[ControlDef("LeftText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat = "{InternalName}_var_LeftText", AllowMultipleInstances = true)]
	[ControlDef("Label", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat = "TextBlock_var_{InternalName}", AllowMultipleInstances = true)]
	[ControlDef("RightText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat = "{InternalName}_var_RightText", AllowMultipleInstances = true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat = "{InternalName}_GridSettingsContainer", AllowMultipleInstances = true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat = "RunTimeSelector_TextBlock_{InternalName}", AllowMultipleInstances = true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, NameFormat = "{InternalName}_ColumnsFilterSection", AllowMultipleInstances = true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
								   IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		// Every case that returns assigns value first; the return flag is not always "value is
		// non-null", since Height and Width return true with an empty string.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Value starts as an empty string, so a missing SDT or FieldSpecifier makes the
				// early return report false.
				case "Description":
					value = "";
					KBObjectReference sdtRef = properties.GetPropertyValue<KBObjectReference>("SDT");
					Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(sdtRef);
					if (sdt == null || properties.GetPropertyValue<string>("FieldSpecifier") == null)
					{
						return !string.IsNullOrEmpty((string)value);
					}

					try
					{
						// The field specifier is looked up inside the SDT; a failing lookup or a
						// result that is not an SDTItem lands in the catch, which clears value and
						// reports false.
						SDTItem currentItem = (SDTItem)sdt.Get(properties.GetPropertyValue<string>("FieldSpecifier"));
						if (currentItem != null)
						{
							value = GetSDTItemHelpDescription(currentItem);
						}
					}
					catch (System.Exception)
					{
						value = null;
						return false;
					}
					// False also covers an item that was not found, because value then keeps its
					// empty string.
					return !string.IsNullOrEmpty((string)value);
				// The specifier is the parent variable name joined to Field with a dot, for
				// example VarName "Orders" and Field "Date" give "Orders.Date"; without a parent
				// name it is Field alone.
				case "FieldSpecifier":
					string VarName = string.Empty;
					GetParentSDTAndLevel(this, out VarName);
					if (!string.IsNullOrEmpty(VarName))
						value = VarName + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					// A null Field with no parent name leaves value null and reports false.
					return value != null;
				// The same parent lookup as FieldSpecifier, but here its return value is the
				// default and the variable name is discarded.
				case "SDT":
					string sdtVarName;
					value = GetParentSDTAndLevel(this, out sdtVarName);
					return value != null;
				// Without a BasedOn reference, or inside grid columns, size defaults to an empty
				// string; otherwise GxWidth or GxHeight is read from the referenced object, which
				// must be a PropertiesObject for the cast to succeed.
				case "Height":
				case "Width":
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					BasedOnReference sizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					KBObject sizeObject = KBObject.Get(SelectedKBModel, sizeBasedOn.ObjectKey);
					value = ((PropertiesObject)sizeObject).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;
				// AutoResize is on when nothing is based on; otherwise the BasedOn object's own
				// AutoResize is copied.
				case "AutoResize":
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
					{
						value = true;
						return true;
					}
					BasedOnReference autoResizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					KBObject basedOnObject = KBObject.Get(SelectedKBModel, autoResizeBasedOn.ObjectKey);
					value = ((PropertiesObject)basedOnObject).GetPropertyValue<bool>("AutoResize");
					return true;
				// Small takes Medium's value and Medium takes Large's, so these two defaults
				// follow the next larger screen size.
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				// True only when this node is the first child of its parent.
				case "ShowInExtraSmall":
					value = (Parent.Nodes.First() == this);
					return true;
				case "LeftTextTheme":
					// The generator of the enclosing grid or work panel chooses the class:
					// WorkPanel gives SideLabel, any other generator gives TextBlock_LeftText.
					WebFormPropertiesNode webFormProperty = GetGridOrWorkPanel();
					if ((webFormProperty as WebFormNode).Generator == WebFormGenerators_Enum.WorkPanel)
						value = new ClassType(SelectedKBModel, "SideLabel");
					else
						value = new ClassType(SelectedKBModel, "TextBlock_LeftText");
					// A new ClassType is always assigned, so this returns true.
					return (value != null);
				case "RightTextTheme":
					// Same choice as the left text, with TextBlock_RightText for generators other
					// than WorkPanel.
					webFormProperty = GetGridOrWorkPanel();
					if ((webFormProperty as WebFormNode).Generator == WebFormGenerators_Enum.WorkPanel)
						value = new ClassType(SelectedKBModel, "SideLabel");
					else
						value = new ClassType(SelectedKBModel, "TextBlock_RightText");
					return (value != null);
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				// The date picker is off only when the setting is exactly "No"; any other value,
				// including null, turns it on.
				case "DatePicker":
					if (((PropertiesObject)GetProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>()).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") == "No")
						value = false;
					else
						value = true;

					return true;
				case "Readonly":
					value = true;
					return true;
				// Only items whose BasedOn resolves to an image get a default, copied from
				// Description; every other item leaves value null and reports false.
				case "AlternateText":
					value = null;
					SDTItem currentSDTItem = this.PropertyToSDTITem(properties);
					if (currentSDTItem != null && IsImageVariable(currentSDTItem.BasedOn, SelectedKBModel))
						value = properties.GetPropertyValue<string>("Description");
					return value != null;
				// Both required-symbol defaults are delegated to the designer settings and report
				// false when those return null.
				case "RequiredSymbolTheme":
					WebPanelDesignerSettings settings = GetProperties<WebPanelDesignerSettings>();
					value = settings.GetDefaultRequiredSymbolThemeValue();
					return value != null;
				case "RequiredSymbol":
					settings = GetProperties<WebPanelDesignerSettings>();
					value = settings.GetDefaultRequiredSymbol();
					return value != null;
				// In grid columns the item is found through this node's SDT and FieldSpecifier
				// rather than the passed bag; bitmap items get Attribute_Image_Grid and all others
				// Attribute_Grid.
				case "Theme":
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						SDTItem gridItem = (SDTItem)GetSDTFromReference(SDT).Get(FieldSpecifier);
						if (gridItem != null && gridItem.Type == eDBType.BITMAP)
							value = new ClassType(SelectedKBModel, "Attribute_Image_Grid");
						else
							value = new ClassType(SelectedKBModel, "Attribute_Grid");
						return true;
					}
					// Outside grid columns, an attributes node whose parent is a grid or a
					// multiple selection gives Attribute_Box; otherwise the helper picks among the
					// Trn classes by item type.
					AttributesNode attributesNode = GetParent<AttributesNode>();
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						value = new ClassType(SelectedKBModel, "Attribute_Box");
					else
						value = GetDefaultThemeForItem(SelectedKBModel, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;

			}
			
			// Reached only for names with no case; the localized message carries the property name
			// and this node's name.
			throw new WebPanelDesignerException(String.Format(Localization.GetString(Localization.Messages.ERR_UNDEFINED_PROPERTY), propertyName, this.Name));
		}

	}
}
