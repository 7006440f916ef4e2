/*
 * Supplies default values for the properties of an SDT-variable designer node. GetDefaultValue
 * switches on the property name and returns true when it has produced a usable default. Unknown
 * names raise an exception. Defaults come from several sources: other values in the same property
 * bag, the owning part's web panel designer settings, the model's properties, a BasedOn object, or
 * the node's place in the tree, such as a grid column or an attributes node under a grid.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties.ValueHolder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using System.Linq;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name pattern in these attributes contains {InternalName}, so each declared control,
	// variable and method name is built from this node's internal name.
	[ControlDef("Variable", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "TextBlock_var_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.STANDARD_EVENTS, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[ControlDef("LeftText", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_var_LeftText", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
		typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.INT, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_var_ContextHelpImage", true)]

    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// The return value says whether value holds a default. Several cases return false
		// precisely when they produced null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{

			switch (propertyName)
			{
				case "SDT":
				{
					// Only the SDT reference is used here, and the default exists only when the
					// parent search found one.
					value = GetParentSDTAndLevel(this, out string level);
					return value != null;
				}
				case "FieldSpecifier":
				{
					string level = string.Empty;
					GetParentSDTAndLevel(this, out level);
					// The specifier joins the level and the field, so level "Items" with Field
					// "Name" gives "Items.Name". With no level it is just the Field value.
					if (!String.IsNullOrEmpty(level))
					{
						value = level + "." + properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					// A null result is possible only in the no-level branch, when Field itself is
					// unset.
					return value != null;
				}
				case "Description":
				{
					value = "";
					Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					// The description is read from the SDT item named by FieldSpecifier. Any
					// exception during the item lookup means there is no default, rather than the
					// exception propagating.
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem sdtitem = sdt.GetItemByName(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (sdtitem != null)
							{
								value = sdtitem.Description;
							}
						}
						catch
						{
							value = null;
							return false;
						}
					}
					// An empty description, for example when the item was not found, counts as no
					// default.
					return !String.IsNullOrEmpty(value as string);
				}
				case "RequiredSymbol":
				{
					// Part must be a FormDesignerPart, otherwise this cast throws.
					WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelDesignerSettings.RequiredSymbol;
					return value != null;
				}
				case "RequiredSymbolTheme":
				{
					WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelDesignerSettings.RequiredSymbolTheme;
					return value != null;
				}
				case "DatePicker":
				{
					// The date picker is on unless the model property is exactly "No". Any other
					// value, including null, gives true.
					value = ((PropertiesObject)Part.Model.GetPropertiesObject()).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
					return true;
				}
				case "Width":
				case "Height":
				{
					// Without a BasedOn reference, or inside a grid column, width and height
					// default to an empty string.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					Jalnora.SELDAZO.Common.Types.BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
					KBObject basedOnObject = KBObject.Get(Part.Model, basedOn.Key);
					// Otherwise the size is copied from the based-on object's GxWidth or GxHeight
					// property.
					value = ((PropertiesObject)basedOnObject).GetPropertyValue<string>((propertyName == "Width") ? "GxWidth" : "GxHeight");
					return true;
				}
				case "AutoResize":
				{
					// AutoResize defaults to true unless a BasedOn object supplies its own
					// setting.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn") == null)
					{
						value = true;
						return true;
					}
					Jalnora.SELDAZO.Common.Types.BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
					KBObject basedOnObject = KBObject.Get(Part.Model, basedOn.Key);
					value = ((PropertiesObject)basedOnObject).GetPropertyValue<bool>("AutoResize");
					return true;
				}
				case "DescriptionTheme":
				{ 
					value = GetDefaultDescriptionThemeValue();
					return true;
				}
				case "LeftTextTheme":
				{
					WebFormNode webFormNode = Part.RootNode as WebFormNode;
					// The Default generator uses the SideLabel class; every other generator uses
					// the text-block class. A new ClassType is always non-null, so this case
					// always returns true.
					value = ((webFormNode.WebFormGenerator != WebFormGenerators_Enum.Default) ? new ClassType(Part.Model, "TextBlock_LeftText") : new ClassType(Part.Model, "SideLabel"));
					return value != null;
				}
				case "RightTextTheme":
				{
					WebFormNode webFormNode = Part.RootNode as WebFormNode;
					value = ((webFormNode.WebFormGenerator != WebFormGenerators_Enum.Default) ? new ClassType(Part.Model, "TextBlock_RightText") : new ClassType(Part.Model, "SideLabel"));
					return value != null;
				}
				case "ShowInMedium":
				{
					// Each smaller screen size defaults to the setting of the next larger size:
					// Medium follows Large and Small follows Medium.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				}
				case "ShowInSmall":
				{
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				}
				case "ShowInExtraSmall":
				{
					// Extra-small visibility defaults to true only for the first child of the
					// parent node.
					value = Parent.Children.First() == this;
					return true;
				}
			    case "AlternateText":
			        {
                        value = null;
                        SDTItem sdtItem = PropertyToSDTITem(properties);
                        // Alternate text is offered only for SDT items based on an image, and then
                        // it copies the Description property.
                        if (sdtItem != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)sdtItem.BasedOn, Part.Model))
                        {
                            value = properties.GetPropertyValue<string>("Description");
                        }
			            return value != null;
			        }
				case "Theme":
				{ 
					// This is an exact type comparison, so a subclass of GridColumnsNode does not
					// match here. The Width and Height case uses an "is" test instead.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						// This lookup uses the node's own SDT and FieldSpecifier properties rather
						// than the bag. Bitmap items get the image grid class and all other items
						// get the plain grid class.
						SDTItem sdtItem = GetSDTFromReference(SDT).GetItemByName(FieldSpecifier);
						if (sdtItem != null && sdtItem.Type == eDBType.BITMAP)
						{
							value = new ClassType(Part.Model, "Attribute_Image_Grid");
							return true;
						}
						value = new ClassType(Part.Model, "Attribute_Grid");
						return true;
					}

					AttributesNode attributesNode = base.GetParent<AttributesNode>();
					// Attributes placed under a grid or a multiple-selection node get the box
					// class.
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
					{
						value = new ClassType(Part.Model, "Attribute_Box");
						return true;
					}

					// In every other position, the theme is chosen by GetDefaultThemeForItem from
					// the four class names given.
					value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;
				}
				case "Readonly":
				{
					// Readonly defaults to true in every context.
					value = true;
					return true;
				}
                default:
                    // Reaching the default branch means a property was requested that this node
                    // does not provide. The message includes the property name and the internal
                    // name.
                    throw new WebPanelDesignerException(String.Format(MsgWrongPropertyRequest, propertyName, InternalName));
            }
		}
	}
}
