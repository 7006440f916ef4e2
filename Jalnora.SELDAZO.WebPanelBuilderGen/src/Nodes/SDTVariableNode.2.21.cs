/*
 * Supplies fallback values for the designer properties of an SDT variable node, picked by property
 * name. Most defaults are derived from other entries in the same property bag, from the object
 * referenced by BasedOn, from designer settings, or from where the node sits in the tree. Several
 * form chains: FieldSpecifier is built from Field, ShowInSmall comes from ShowInMedium, which
 * comes from ShowInLarge, and AlternateText comes from Description. Property names that are not
 * handled raise WebPanelDesignerException instead of returning false.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef below has a name pattern that contains the
	// {InternalName} placeholder.
	[ControlDef("Variable", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]

	[ControlDef("RequiredTextBlock", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Var, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]

	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]

	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]

	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]

	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]

	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.WorkVariableRelatedEvent, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.WorkVariableRelatedSubroutine, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode,
		IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,
		ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns true when value holds a usable default. Several cases return false when the
		// computed value is null or empty. Most cases read from the properties bag, but Theme uses
		// this node's own SDT and FieldSpecifier.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					// With no BasedOn reference, or when the parent is a GridColumnsNode or a
					// subclass of it, the size default is an empty string and is still reported as
					// found.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					BasedOnReference sizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					// The size is read from the BasedOn object: Width maps to GxWidth, and
					// anything else reaching here (Height) maps to GxHeight.
					KBObject sizeObject = KBObject.Get(Design.Model, sizeBasedOn.ObjectKey);
					value = sizeObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					WebPanelDesignerSettings settings = Design.GetSettingsProperties<WebPanelDesignerSettings>();
					if (propertyName == "RequiredSymbolTheme")
					{
						value = settings.GetDefaultRequiredSymbolThemeValue();
					}
					else
					{
						value = settings.DefaultRequiredSymbol;
					}
					// A null from the settings means no default for either symbol property.
					return value != null;
				case "SDT":
					// The level output is discarded; only the SDT found through the parent chain
					// is the default.
					value = GetParentSDTAndLevel(this, out string _);
					return value != null;
				case "Theme":
				case "DescriptionTheme":
				case "RightTextTheme":
				case "LeftTextTheme":
					if (propertyName == "Theme")
					{
						// This is an exact type check, so a subclass of GridColumnsNode skips this
						// branch, unlike the `is` test used for Width and Height.
						if (Parent.GetType() == typeof(GridColumnsNode))
						{
							SDTItem gridItem = GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
							// Grid columns whose SDT item is a BITMAP get the image grid class; a
							// missing item falls back to Attribute_Grid.
							if (gridItem != null && gridItem.DBType == eDBType.BITMAP)
							{
								value = new ClassType(Design.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(Design.Model, "Attribute_Grid");
							}
							return true;
						}
						AttributesNode attributesNode = GetParent<AttributesNode>();
						// Attributes under a grid or multiple-selection node use the box class;
						// all others let GetDefaultThemeForItem choose among the four given class
						// names.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(Design.Model, "Attribute_Box");
						}
						else
						{
							value = GetDefaultThemeForItem(Design.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}
						return true;
					}
					else if (propertyName == "DescriptionTheme")
					{
						value = GetDefaultDescriptionThemeValue();
						return true;
					}
					else if (propertyName == "RightTextTheme")
					{
						// Every generator other than ThemeClassic gets the dedicated right-text
						// class, while classic gets SideLabel. The left-text branch below follows
						// the same rule.
						if ((Design.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ThemeClassic)
						{
							value = new ClassType(Design.Model, "TextBlock_RightText");
						}
						else
						{
							value = new ClassType(Design.Model, "SideLabel");
						}
					}
					else
					{
						if ((Design.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ThemeClassic)
						{
							value = new ClassType(Design.Model, "TextBlock_LeftText");
						}
						else
						{
							value = new ClassType(Design.Model, "SideLabel");
						}
					}
					return value != null;

				case "DatePicker":
					// The result is true unless the KB property is exactly "No", so a null or any
					// other value enables the date picker.
					value = Design.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
					return true;

				case "Readonly":
					value = true;
					return true;

				case "AutoResize":
					BasedOnReference autoResizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					// With no BasedOn object there is nothing to inherit from, so AutoResize
					// defaults to true.
					if (autoResizeBasedOn == null)
					{
						value = true;
						return true;
					}
					KBObject autoResizeObject = KBObject.Get(Design.Model, autoResizeBasedOn.ObjectKey);
					value = autoResizeObject.GetPropertyValue<bool>("AutoResize");
					return true;

				case "ShowInMedium":
					// ShowInMedium inherits ShowInLarge, and ShowInSmall below inherits
					// ShowInMedium, so an unset small flag follows the medium and large values
					// down the chain.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInExtraSmall":
					// Only the parent's first child is shown on extra-small screens by default.
					// For example, the second variable in a container gets false.
					value = Parent.Children.First() == this;
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "Description":
					// Starting from an empty string means a missing SDT, a missing FieldSpecifier
					// or a missing item all end in a false return at the final check.
					value = "";
					var descriptionSdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (descriptionSdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem descriptionItem = GetSDTItem(descriptionSdt, properties.GetPropertyValue<string>("FieldSpecifier"));
							if (descriptionItem != null)
							{
								value = descriptionItem.Description;
							}
						}
						catch
						{
							// Any exception while resolving the item is treated as no default, not
							// passed on.
							value = null;
							return false;
						}
					}
					// An empty description counts as no default, the same as null.
					return !string.IsNullOrEmpty((string)value);

				case "FieldSpecifier":
					string parentLevel = string.Empty;
					GetParentSDTAndLevel(this, out parentLevel);
					// For example, a parent level of "Items" and a Field of "Name" give
					// "Items.Name", while a top-level field gives just "Name".
					if (!string.IsNullOrEmpty(parentLevel))
					{
						value = parentLevel + "." + properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					return value != null;

				case "AlternateText":
					value = null;
					SDTItem sdtItem = PropertyToSDTITem(properties);
					// Only items based on an image get alternate text, taken from the Description
					// property; all others return null and false.
					if (sdtItem != null && IsImageVariable(sdtItem.BasedOn, Design.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;

				default:
					// Unknown property names throw, naming the node's InternalName, rather than
					// returning false.
					throw new WebPanelDesignerException(string.Format(Messages.InvalidGetDefaultValueProperty, propertyName, InternalName));
			}
		}
	}
}
