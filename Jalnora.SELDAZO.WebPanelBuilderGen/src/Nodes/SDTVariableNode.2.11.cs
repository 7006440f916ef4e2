/*
 * Supplies default values for the properties of a designer node bound to one field of a structured
 * data type variable, and declares through attributes the controls, hidden variables, methods and
 * icons tied to that node. GetDefaultValue switches on the property name and derives each value
 * from the form node's model and settings, from the node's position in the tree, from the
 * structure item the node points to, or from other values in the same property bag. It returns
 * whether a usable value was produced and throws for any property name it does not handle. Some
 * defaults depend on others, so ShowInSmall follows ShowInMedium, which follows ShowInLarge.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Controls;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Core.UI.Columns;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Coordinates;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.AttributeRendering;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rendering;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// All ten controls are declared conditional and all ten variables invisible, and every
	// control, variable and method name embeds the {InternalName} placeholder.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	//HTML controls
	[ControlDef("TableContainer", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WEB, ControlVisibilityType_Enum.CONDITIONAL, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.INVISIBLE, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.INVISIBLE, "GridKey_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.INVISIBLE, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.INVISIBLE, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.INVISIBLE, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.INVISIBLE, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.INVISIBLE, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.INVISIBLE, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.INVISIBLE, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.INVISIBLE, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.LOCAL, MethodVisibilityType_Enum.INVISIBLE, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.DEPENDENCY, MethodVisibilityType_Enum.INVISIBLE, "&{InternalName}.CreateItem", true)]
	//Icons
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Sets value and returns true when a default exists; a false return comes with a null or
		// empty value so the caller sees no default, and an unhandled name throws
		// WebPanelDesignerException naming the property and this node.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "LeftTextTheme":
					// Any rendering other than the enum's default value gets the dedicated
					// TextBlock_LeftText class, while the default rendering falls back to
					// SideLabel.
					if ((GetFormNode().GetWebFormGenerator() as WebFormNode).Rendering != default(WebFormGenerators_Enum))
						value = new ClassType(GetFormNode().Model, "TextBlock_LeftText");
					else
						value = new ClassType(GetFormNode().Model, "SideLabel");
					// Both branches assign a new ClassType, so this returns true.
					return value != null;
				case "RightTextTheme":
					// Same choice as LeftTextTheme, with TextBlock_RightText for non-default
					// rendering.
					if ((GetFormNode().GetWebFormGenerator() as WebFormNode).Rendering != default(WebFormGenerators_Enum))
						value = new ClassType(GetFormNode().Model, "TextBlock_RightText");
					else
						value = new ClassType(GetFormNode().Model, "SideLabel");
					return value != null;
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "RequiredSymbolTheme":
					// The required symbol and its theme come from the form's
					// WebPanelDesignerSettings, and a null setting means no default.
					value = GetFormNode().GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbolTheme;
					return value != null;
				case "RequiredSymbol":
					value = GetFormNode().GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbol;
					return value != null;
				case "Theme":
					// This is an exact type match, so a subclass of GridColumnsNode skips this
					// branch, unlike the is check used for Width and Height.
					if (GetParent().GetType().Equals(typeof(GridColumnsNode)))
					{
						// Looks up the referenced structure item by this node's FieldSpecifier,
						// and image items of type BITMAP get the grid image class.
						SDTItem gridItem = GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);
						if (gridItem != null && gridItem.Type == eDBType.BITMAP)
							value = new ClassType(GetFormNode().Model, "Attribute_Image_Grid");
						else
							value = new ClassType(GetFormNode().Model, "Attribute_Grid");
						return true;
					}
					AttributesNode attributesNode = GetParent<AttributesNode>();
					// Fields inside an AttributesNode whose parent is a grid or a
					// multiple-selection node use the box class.
					if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
					{
						value = new ClassType(GetFormNode().Model, "Attribute_Box");
						return true;
					}
					// Otherwise the class depends on the item, chosen by GetDefaultThemeForItem
					// among the four class names passed here.
					value = GetDefaultThemeForItem(GetFormNode().Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;
				case "Readonly":
					value = true;
					return true;
				case "SDT":
					// The structure reference comes from GetParentSDTAndLevel, and its level
					// output is not used here.
					value = GetParentSDTAndLevel(this, out string parentLevel);
					return value != null;
				case "FieldSpecifier":
					// Builds the dotted path to the field: with parent level Customer.Address and
					// Field Street the result is Customer.Address.Street, and with an empty level
					// it is just Street.
					GetParentSDTAndLevel(this, out string parentStructureFullName);
					if (!string.IsNullOrEmpty(parentStructureFullName))
						value = $"{parentStructureFullName}.{properties.GetPropertyValue<string>("Field")}";
					else
						value = properties.GetPropertyValue<string>("Field");
					return value != null;
				case "Description":
					// Starts empty so that a missing structure, a missing FieldSpecifier or a
					// missing item all end in false at the final check.
					value = "";
					var sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem item = sdt.GetSDTItem(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (item != null)
								value = item.Description;
						}
						catch (System.Exception)
						{
							// A failing item lookup is reported as no default rather than passed
							// on.
							value = null;
							return false;
						}
					}
					// An item whose description is empty also yields false.
					return !string.IsNullOrEmpty((string)value);
				case "AlternateText":
					value = null;
					// Alternate text defaults to the Description only for image items; for other
					// items value stays null and false is returned.
					SDTItem sdtItem = PropertyToSDTITem(properties);
					if (sdtItem != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)sdtItem.BasedOn, GetFormNode().Model))
						value = properties.GetPropertyValue<string>("Description");
					return value != null;
				case "ShowInSmall":
					// ShowInSmall copies ShowInMedium, which in turn copies ShowInLarge, so
					// visibility set for the large size carries down to medium and small unless
					// overridden.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInExtraSmall":
					// Only the parent's first child is shown at extra-small size by default; every
					// later sibling gets false.
					value = GetParent().Children.First() == this;
					return true;
				case "AutoResize":
					// Without a BasedOn reference the field auto-resizes; otherwise AutoResize is
					// copied from the object the reference resolves to in the model.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
					{
						value = true;
						return true;
					}
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					KBObject basedOnObj = (KBObject)GetFormNode().Model.Get(basedOn.Reference);
					value = basedOnObj.GetPropertyValue<bool>("AutoResize");
					return true;
				case "Width":
				case "Height":
					// Width and Height are empty for grid columns or when there is no BasedOn, and
					// otherwise are read from the referenced object's GxWidth or GxHeight, chosen
					// by propertyName.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || GetParent() is GridColumnsNode)
					{
						value = "";
						return true;
					}
					BasedOnReference sizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					KBObject sizeBasedOnObj = (KBObject)GetFormNode().Model.Get(sizeBasedOn.Reference);
					value = sizeBasedOnObj.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;
				case "DatePicker":
					// Any value of the object's idUSE_WEB_DATEPICKER property other than No,
					// including null, turns the date picker on.
					if (((PropertiesObject)GetFormNode().KBObject).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No")
						value = true;
					else
						value = false;
					return true;
				default:
					// Every property name not listed above ends here.
					throw new WebPanelDesignerException(string.Format(Messages.msgPropertyNotManagedInNode, propertyName, Name));
			}
		}
	}
}
