/*
 * Supplies default values for the properties of a designer node that binds a form element to a
 * field of an SDT. GetDefaultValue switches on the property name and derives each default from the
 * property bag, the parent node, the root web form or the designer settings. Field lookups resolve
 * the SDT from the "SDT" reference and find the item by the "FieldSpecifier" path. The class
 * attributes list the controls, methods and variables tied to the node, each named by a pattern
 * containing {InternalName}.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef below pairs a key with a name pattern in which
	// {InternalName} stands for the node's internal name, for example "SDTVar_{InternalName}" for
	// the variable control.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
			typeof(LanviRa.Resources.Icons),
			InternalNameVisible = false,
			InternalNameDescription = "Name",
			CaptionProperties = "SDT:Field")]
	[ControlDef("Label", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "SDTVar_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.DataView, ControlVisibilityType_Enum.HideVisibility_Var, "Table_Container_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.UserControlCreateItem, MethodVisibilityType_Enum.HideVisibility_Var, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.UserControlSetValues, MethodVisibilityType_Enum.HideVisibility_Var, "'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.HideVisibility_Var, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.HideVisibility_Var, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.HideVisibility_Var, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.HideVisibility_Var, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HideVisibility_Var, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.HideVisibility_Var, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HideVisibility_Var, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HideVisibility_Var, "S_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region Node Properties

		// Returns null when the SDT reference does not resolve or FieldSpecifier is unset. A null
		// lookup result casts to null, so an unknown field name also gives null.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return (SDTItem)sdt.GetStructurePart().GetItemByName(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}

		// Returns true when a usable default was produced in value and false otherwise. Any
		// property name without a case throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					{
						// Starting from the empty string means a missing SDT or FieldSpecifier
						// ends in the IsNullOrEmpty check below and returns false.
						value = "";
						SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								SDTItem sdtitem = (SDTItem)sdt.GetStructurePart().GetItemByName(properties.GetPropertyValue<string>("FieldSpecifier"));
								if (sdtitem != null)
								{
									value = sdtitem.Description;
								}
							}
							catch (System.Exception)
							{
								// Any failure while reading the structure or casting the item
								// leaves no default, so value is null and the method returns
								// false.
								value = null;
								return false;
							}
						}
						return !string.IsNullOrEmpty((string)value);
					}
				case "SDT":
					{
						string parentName;
						// Only the SDT returned by the walk up the parent chain matters here; the
						// parent name is discarded.
						value = GetParentSDTAndLevel(this, out parentName);
						return value != null;
					}
				case "FieldSpecifier":
					{
						string parentName = string.Empty;
						GetParentSDTAndLevel(this, out parentName);
						// The field path is prefixed with the parent level name, e.g. parentName
						// "Order" and Field "Lines" give "Order.Lines"; without a parent level the
						// bare Field value is used.
						if (!string.IsNullOrEmpty(parentName))
						{
							value = $"{parentName}.{properties.GetPropertyValue<string>("Field")}";
						}
						else
						{
							value = properties.GetPropertyValue<string>("Field");
						}
						return value != null;
					}
				case "Theme":
					{
						// An exact type comparison, so a subclass of GridColumnsNode takes the
						// else branch. The Width and Height case uses "is" and does match
						// subclasses.
						if (Parent.GetType() == typeof(GridColumnsNode))
						{
							// Reads the node's own SDT and FieldSpecifier rather than the passed
							// property bag. A missing SDT yields null through "?.", which selects
							// the plain grid class.
							SDTItem sdtItem = GetSDTFromReference(SDT)?.GetStructurePart().GetItemByName(FieldSpecifier) as SDTItem;
							if (sdtItem != null && sdtItem.Type == eDBType.Bitmap)
							{
								value = new ClassType(GetModel(), "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(GetModel(), "Attribute_Grid");
							}
						}
						else
						{
							AttributesNode attributesNode = GetParent<AttributesNode>();
							// Attributes inside a grid or a multiple-selection node use the box
							// class. Otherwise GetDefaultThemeForItem picks from the four given
							// class names.
							if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							{
								value = new ClassType(GetModel(), "Attribute_Box");
							}
							else
							{
								value = GetDefaultThemeForItem(GetModel(), "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
							}
						}
					}
					return true;
				case "LeftTextTheme":
					{
						WebFormNode webFormParent1 = FormDesignerPart.RootNode as WebFormNode;
						// Both branches create a new ClassType, so the check below returns true
						// whenever this point is reached.
						if (webFormParent1.GeneratorOption == WebFormGenerators_Enum.TransactionWorkWith)
						{
							value = new ClassType(GetModel(), "SideLabel");
						}
						else
						{
							value = new ClassType(GetModel(), "TextBlock_LeftText");
						}
					}
					return value != null;
				case "RightTextTheme":
					{
						WebFormNode webFormParent = FormDesignerPart.RootNode as WebFormNode;
						if (webFormParent.GeneratorOption == WebFormGenerators_Enum.TransactionWorkWith)
						{
							value = new ClassType(GetModel(), "SideLabel");
						}
						else
						{
							value = new ClassType(GetModel(), "TextBlock_RightText");
						}
					}
					return value != null;
				case "AlternateText":
					{
						value = null;
						SDTItem sdtItem = PropertyToSDTITem(properties);
						// Alternate text applies only to items based on an image; it then defaults
						// to the node's Description.
						if (sdtItem != null && IsImageVariable(sdtItem.BasedOn, GetModel()))
						{
							value = properties.GetPropertyValue<string>("Description");
						}
						return value != null;
					}
				case "Width":
				case "Height":
					{
						BasedOnReference bor = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						// No size default applies without a BasedOn reference or inside grid
						// columns. Otherwise the referenced object, found by the BasedOn type
						// guid, supplies GxWidth or GxHeight according to which property was asked
						// for.
						if (bor == null || Parent is GridColumnsNode)
						{
							value = "";
						}
						else
						{
							KBObject referencedObject = this.GetModel().Objects.Get(bor.Type.Guid);

							value = ((PropertiesObject)referencedObject).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						}
					}
					return true;
				case "AutoResize":
					{
						BasedOnReference bor = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						if (bor == null)
						{
							// Without a BasedOn reference auto-resize defaults to on; with one,
							// the referenced object's AutoResize value is copied.
							value = true;
						}
						else
						{
							KBObject referencedObject = this.GetModel().Objects.Get(bor.Type.Guid);
							value = ((PropertiesObject)referencedObject).GetPropertyValue<bool>("AutoResize");
						}
					}
					return true;
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "ShowInMedium":
					{
						// The breakpoints cascade downward. ShowInMedium follows ShowInLarge and
						// ShowInSmall follows ShowInMedium, so with ShowInLarge false and nothing
						// set, both smaller sizes resolve to false.
						value = properties.GetPropertyValue<bool>("ShowInLarge");
					}
					return true;
				case "ShowInSmall":
					{
						value = properties.GetPropertyValue<bool>("ShowInMedium");
					}
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent is shown on extra-small screens by
					// default; every sibling after it resolves to false.
					value = Parent.Children.First() == this;
					return true;
				case "DatePicker":
					// Only the exact value "No" turns the date picker off; any other value,
					// including an unset one, turns it on.
					value = ((PropertiesObject)FormDesignerPart.KBObject).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
					return true;
				case "RequiredSymbol":
					{
						// Comes from the designer-wide settings, so every node without its own
						// value shares the same symbol; a null setting returns false.
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						return value != null;
					}
				case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						return value != null;
					}
				case "Readonly":
					value = true;
					return true;
				default:
					// An unknown property name is treated as an error and reported with the node's
					// Name.
					throw new WebPanelDesignerException(CommonMessages.GetPropertyNotExists(propertyName, Name));
			}
		}
		#endregion
	}
}
