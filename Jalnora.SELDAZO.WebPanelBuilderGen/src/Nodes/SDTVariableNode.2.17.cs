/*
 * Supplies default values for the properties of a designer node that shows one SDT variable field
 * on a web panel. GetDefaultValue switches on the property name and builds each default from the
 * property bag, the node's place in the designer tree, the generator type, the designer settings
 * or a BasedOn object in the model. Several defaults read other properties: FieldSpecifier builds
 * on Field, Description and AlternateText resolve the SDT item through SDT and FieldSpecifier, and
 * the ShowIn flags copy the next larger size. PropertyToSDTITem does that SDT item lookup for
 * AlternateText.
 */
using System;
using System.Linq;

using Artech.Common.Error;
using Artech.Common.Helpers.Structure.SdtData;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Core.UI.Framework;
using Artech.Core.UI.Framework.Designer;
using Artech.Core.UI.Framework.Designer.NodeFactory;
using Artech.Core.UI.Framework.Hints;
using Artech.Core.UI.Framework.Menus;
using Artech.Core.UI.Framework.Providers;
using Artech.Core.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Errors;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Wizards;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDPs;
using LanviRa.Utils;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDPs.Enum;
using Artech.Common.Serialization;
using System.Windows.Forms;
using Artech.Core.UI;
using Artech.Core.UI.Framework.EditorAutoComplete;
using Artech.Genexus.Common.VisualElements.Actions;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Artech.Common.Framework;
using LanviRa.Utils.UI;
using LanviRa.Utils.UIDesigner;
using LanviRa.Utils.UIDesigner.Constants;
using SELDAZO.Packages.Editors.UI;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts.WebForm.ExtraProperty;
using System.Diagnostics.CodeAnalysis;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	// Each ControlDef, VariableDef and MethodDef names its element from a pattern with
	// {InternalName}, so a node named Price gets names such as "SDTVar_Price",
	// "TextBlock_var_Price" and "'Price_SetValues'".
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	//BaseProperties
    [ControlDef("Variable", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "SDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.NonVisible, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.NonVisible, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NonVisible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NonVisible, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NonVisible, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.NonVisible, "GridKey_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "{InternalName}_var_ContextHelpImage", true)]	
	[ControlDef("TableContainer", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.CBase, ControlVisibilityType_Enum.NonVisible, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.NonVisible, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.NonVisible, "{InternalName}_DynamicComboValue", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.CBase, MethodVisibilityType_Enum.NonVisible, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.CControl, MethodVisibilityType_Enum.NonVisible, "'{InternalName}_SetValues'", true)]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
								INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, 
								IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{

		// Cases that end in "return value != null" report false when nothing was found. Cases that
		// end in break always return true, even when the value is an empty string. Property names
		// not listed here throw.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
                case "SDT":
					{
						string parentSDTAndLevel;
						// Only the returned value is used here. The out string with the parent
						// level is thrown away.
						value = GetParentSDTAndLevel(this, out parentSDTAndLevel);
						return value != null;
					}
				 // The parent level path is joined to Field with a dot. For example, a level
				 // "Items" and Field "Price" give "Items.Price", and with no level the result is
				 // just "Price". A null Field with a non-empty level still gives "Items.", which
				 // is not null.
				 case "FieldSpecifier":
					{
						string parentSDTAndLevel = string.Empty;
						GetParentSDTAndLevel(this, out parentSDTAndLevel);
						if (!string.IsNullOrEmpty(parentSDTAndLevel))
						{
							value = parentSDTAndLevel + "." + properties.GetPropertyValue<string>("Field");
						}
						else
						{
							value = properties.GetPropertyValue<string>("Field");
						}
						return value != null;
					}
                // Starts as an empty string, so the result is false when the SDT or FieldSpecifier
                // is missing, when no item matches, or when the item's description is null or
                // empty.
                case "Description":
					{
						value = string.Empty;
						Jalnora.Genexus.Common.Objects.SDT eSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

						if (eSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								Jalnora.Genexus.Common.Parts.SDT.SDTItem eSdtItem = eSDT.GetItemByFieldSpecifier(properties.GetPropertyValue<string>("FieldSpecifier"));

								if (eSdtItem != null)
								{
									value = eSdtItem.Description;
								}
							}
							catch (System.Exception)
							{
								value = null;
								return false;
							}
						}

						return !string.IsNullOrEmpty((string)value);
					}
                // A non-Default generator type uses the TextBlock_LeftText class and Default uses
                // SideLabel. Both branches create an object, so this case always returns true.
                case "LeftTextTheme":
                    if (WebFormGeneratorType != WebFormGenerators_Enum.Default)
                    {
						value = new ClassType(Model, "TextBlock_LeftText");
                    }
                    else
                    {
						value = new ClassType(Model, "SideLabel");
                    }
					return value != null;
                case "Theme":
                    // This check holds when the parent's runtime type is GridColumnsNode or a type
                    // that GridColumnsNode derives from.
                    if (Parent.GetType().IsAssignableFrom(typeof(GridColumnsNode)))
                    {
						// This reads the node's own SDT and FieldSpecifier, not the property bag.
						// When GetSDTFromReference returns null, no item is resolved.
						Jalnora.Genexus.Common.Objects.SDT eGridSDT = GetSDTFromReference(SDT);
						Jalnora.Genexus.Common.Parts.SDT.SDTItem eGridSdtItem = eGridSDT != null ? eGridSDT.GetItemByFieldSpecifier(FieldSpecifier) : null;
						// In a grid column, a bitmap item gets the image grid class and every
						// other item type, including an unresolved item, gets Attribute_Grid.
						if (eGridSdtItem != null && eGridSdtItem.Type == eDBType.BITMAP)
						{
							value = new ClassType(Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(Model, "Attribute_Grid");
						}
                    }
                    else
                    {
						AttributesNode eAttributesNode = GetParent<AttributesNode>();
						// Attributes shown inside a grid or multiple-selection node use the box
						// class. Anywhere else, GetDefaultThemeForItem picks among the four
						// transaction-style classes passed to it.
						if (eAttributesNode != null && (eAttributesNode.Parent is BaseGridNode || eAttributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(Model, "Attribute_Box");
						}
						else
						{
							value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}
                    }
                    // Theme and DescriptionTheme end in break, so they return true whatever value
                    // was set.
                    break;
                case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					break;
                case "RightTextTheme":
                    if (WebFormGeneratorType != WebFormGenerators_Enum.Default)
                    {
						value = new ClassType(Model, "TextBlock_RightText");
                    }
                    else
                    {
						value = new ClassType(Model, "SideLabel");
                    }
                    return value != null;
                case "RequiredSymbolTheme":
					{
						// Comes straight from the panel designer settings, so changing those
						// settings changes this default for every node that keeps it.
						var settings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						return value != null;
					}
                // ShowInMedium copies ShowInLarge and ShowInSmall copies ShowInMedium, so a single
                // ShowInLarge value flows down to the smaller sizes through the bag lookups.
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    break;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    break;
                case "ShowInExtraSmall":
                    // Only the first child of the parent is shown on extra-small screens by
                    // default.
                    value = ReferenceEquals(Parent.Children.First(), this);
                    break;
                case "DatePicker":
                    // The comparison is exact and case-sensitive, so any setting other than "No"
                    // turns the date picker on.
                    value = GeneXusDatePickerSetting != "No";
                    break;
                case "Readonly":
                    value = true;
                    break;
                case "Width":
                case "Height":
                    Jalnora.SELDAZO.Common.Types.BasedOnReference eBasedOn = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
                    // Size is read from the BasedOn object only outside grid columns. Any other
                    // case gets an empty string and still returns true.
                    if (eBasedOn != null && !(Parent is GridColumnsNode))
                    {
						KBObject eBaseAttribute = Model.Get(eBasedOn);
						// The property name is mapped to the model names: "Width" reads GxWidth
						// and "Height" reads GxHeight.
						value = ((PropertiesObject)eBaseAttribute).GetPropertyValue<string>(propertyName.Equals("Width", StringComparison.InvariantCultureIgnoreCase) ? "GxWidth" : "GxHeight");
					}
					else
					{
						value = string.Empty;
					}
                    break;
                case "AutoResize":
					{
						Jalnora.SELDAZO.Common.Types.BasedOnReference eAutoResizeBasedOn = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
						// With no BasedOn object, auto-resize is on. Otherwise the value is copied
						// from the based-on object's AutoResize property.
						if (eAutoResizeBasedOn == null)
						{
							value = true;
						}
						else
						{
							KBObject eBaseObject = Model.Get(eAutoResizeBasedOn);
							value = ((PropertiesObject)eBaseObject).GetPropertyValue<bool>("AutoResize");
						}
						break;
					}
                case "AlternateText":
					{
						value = null;
						// An error thrown while resolving the item is not caught here, unlike in
						// the Description case.
						Jalnora.Genexus.Common.Parts.SDT.SDTItem eGXProperty = PropertyToSDTITem(properties);

						// Only image variables get alternate text, and it is taken from the
						// Description property, which may itself be a default computed above.
						if (eGXProperty != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)eGXProperty.BasedOn, Model))
						{
							value = properties.GetPropertyValue<string>("Description");
						}
						return value != null;
					}
                case "RequiredSymbol":
					{
						var settings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
						// Uses the column symbol setting, which is separate from the
						// RequiredSymbolTheme setting used for the theme.
						value = settings.RequiredColumnSymbol;
						return value != null;
					}
                default:
                    { 
                        // The message includes both the requested property name and this node's
                        // InternalName.
                        throw new WebPanelDesignerException(String.Format(StringMessages.KWB1151, propertyName, InternalName));
                    }
			};

			// Reached only by the cases that end in break.
			return true;
		}

        // Returns null when the bag's SDT reference does not resolve or FieldSpecifier is null.
        // Any error from GetItemByFieldSpecifier is passed on to the caller.
        private Jalnora.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			Jalnora.Genexus.Common.Objects.SDT eSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (eSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return eSDT.GetItemByFieldSpecifier(properties.GetPropertyValue<string>("FieldSpecifier"));
			}

            return null;
		}
    }

}
