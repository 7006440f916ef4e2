/*
 * Supplies default property values for a designer node bound to one field of a structured data
 * type, by switching on the property name in GetDefaultValue. Each case takes its value from the
 * designer settings, the node's position among its parents, other entries of the same property
 * bag, or the knowledge-base object that the BasedOn reference names. The boolean result tells the
 * caller whether a usable default was found. Several defaults read other properties of the same
 * bag, so the result can depend on what those properties already resolve to. Any property name
 * without a case throws.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Resources;
using GxBasedOnReference = Artech.Genexus.Common.CustomTypes.BasedOnReference;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Control, method and variable names below are templates built from the node's internal name,
	// so each node instance gets its own set.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("ContextHelpImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "{InternalName}_var_RightText", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InsideDataItem, "Table_Container_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Normal, MethodVisibilityType_Enum.Outside, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Parameter, MethodVisibilityType_Enum.Outside, "&{InternalName}.CreateItem", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.InsideDataItem, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.InsideDataItem, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.InsideDataItem, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.InsideDataItem, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.InsideDataItem, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.InsideDataItem, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.InsideDataItem, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.InsideDataItem, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.InsideDataItem, "{InternalName}_Iterator", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.InsideDataItem, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Every case assigns value before returning, as the out parameter requires; a false result
		// means the caller should treat the property as having no default.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RequiredSymbol":
				{
					// Both required-symbol defaults come from the panel-wide designer settings,
					// and return false when the setting is null.
					WebPanelDesignerSettings settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredSymbol;
					return value != null;
				}
				case "RequiredSymbolTheme":
				{
					WebPanelDesignerSettings settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredSymbolTheme;
					return value != null;
				}
				case "Readonly":
					value = true;
					return true;
				case "AlternateText":
				{
					value = null;
					// Alternate text is only defaulted for fields whose BasedOn type counts as an
					// image; for other fields value stays null and the result is false.
					SDTItem sdtItem = PropertyToSDTITem(properties);
					if (sdtItem != null && IsImageVariable((GxBasedOnReference)sdtItem.BasedOn, Part.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;
				}
				case "SDT":
				{
					string parentLevel;
					// The parent level found by the same lookup is not needed for the SDT default
					// and is discarded.
					value = GetParentSDTAndLevel(this, out parentLevel);
					return value != null;
				}
				case "FieldSpecifier":
				{
					string parentLevel;
					// A non-empty parent level is joined to the field name with a dot, so level
					// "Items" and field "Name" give "Items.Name"; without a level the bare field
					// name is used.
					GetParentSDTAndLevel(this, out parentLevel);
					if (!string.IsNullOrEmpty(parentLevel))
					{
						value = parentLevel + "." + properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					return value != null;
				}
				case "Width":
				case "Height":
				{
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					// With no BasedOn reference, or under a grid-columns parent, an empty string
					// is returned as a valid default rather than reporting no value.
					if (basedOn == null || Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					KBObject basedOnObject = KBObject.Get(Part.Model, basedOn.Key);
					// Width and Height map to the based-on object's GxWidth and GxHeight
					// properties.
					value = ((PropertiesObject)basedOnObject).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;
				}
				case "Description":
				{
					value = "";
					SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					// The description needs both the SDT and the field specifier from the bag, and
					// both of those have defaults of their own above.
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem sdtItem = (SDTItem)GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
							if (sdtItem != null)
							{
								value = sdtItem.Description;
							}
						}
						catch (System.Exception)
						{
							// A failed item lookup is treated as no default instead of letting the
							// exception escape.
							value = null;
							return false;
						}
					}
					// An empty description, including when no item was found, counts as no
					// default.
					return !string.IsNullOrEmpty((string)value);
				}
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "DatePicker":
					// Date pickers default on unless the target model's setting is exactly "No"; a
					// missing (null) setting also gives true.
					value = ((PropertiesObject)Part.TargetModel).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
					return true;
				case "Theme":
				{
					// This is an exact type check, so a subclass of GridColumnsNode falls through
					// to the later cases, unlike the "is" test used for Width and Height.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						// Here the node's own SDT and FieldSpecifier properties are used rather
						// than the passed property bag; bitmap fields get the image grid class.
						SDTItem sdtItem = (SDTItem)GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
						if (sdtItem != null && sdtItem.Type == eDBType.BITMAP)
						{
							value = new ClassType(Part.Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(Part.Model, "Attribute_Grid");
						}
						return true;
					}
					AttributesNode attributesNode = GetParent<AttributesNode>();
					// The nearest AttributesNode ancestor decides the class: inside a grid or
					// multiple-selection node fields use the box class, otherwise a type-dependent
					// transaction-style class is chosen.
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
					{
						value = new ClassType(Part.Model, "Attribute_Box");
					}
					else
					{
						value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}
					return true;
				}
				case "LeftTextTheme":
				{
					WebFormNode webForm = Part.RootNode as WebFormNode;
					// WorkWithPlus forms use the shared SideLabel class for side text; other
					// generators use a left-text class.
					if (webForm.Generator != WebFormGenerators_Enum.WorkWithPlus)
					{
						value = new ClassType(Part.Model, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(Part.Model, "SideLabel");
					}
					return value != null;
				}
				case "RightTextTheme":
				{
					WebFormNode webForm = Part.RootNode as WebFormNode;
					// Same choice as for the left text, with the right-text class for
					// non-WorkWithPlus generators.
					if (webForm.Generator != WebFormGenerators_Enum.WorkWithPlus)
					{
						value = new ClassType(Part.Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(Part.Model, "SideLabel");
					}
					return value != null;
				}
				// Visibility defaults cascade downward: medium follows large and small follows
				// medium, so with nothing set, all three end up matching the large setting.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent is shown on extra-small screens by
					// default.
					value = Parent.Children.First() == this;
					return true;
				case "AutoResize":
				{
					// Without a BasedOn reference auto-resize defaults to true; otherwise the
					// based-on object's own AutoResize value is used.
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
					{
						value = true;
						return true;
					}
					KBObject basedOnObject = KBObject.Get(Part.Model, basedOn.Key);
					value = ((PropertiesObject)basedOnObject).GetPropertyValue<bool>("AutoResize");
					return true;
				}
				default:
					// Every property that asks this node for a default must have a case above, or
					// building the panel fails with this exception naming the property and node.
					throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotDefined, propertyName, InternalName));
			}
		}
	}
}
