/*
 * Supplies fallback values for the properties of an SDT variable node in the web panel designer,
 * one case per property name. GetDefaultValue resolves the parent SDT and level through
 * GetParentSDTAndLevel, builds the field path from the level and the Field property, and reads
 * descriptions and item types from the SDT item at that path. Theme defaults depend on where the
 * node sits: directly in a grid column, in an attributes node under a grid or multiple selection,
 * or elsewhere. Some defaults chain through other properties, so ShowInSmall follows ShowInMedium,
 * which follows ShowInLarge. Any property name without a case throws.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{


	// Each ControlDef, VariableDef and MethodDef attribute pairs an element name with a template
	// containing {InternalName}, and NodeDefinition registers the node as SDTVariable with its
	// icon and caption property.
	[ControlDef("Variable", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "SDTVar_{InternalName}")]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.DataProviderItem, "{InternalName}_SourceDPItem")]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.DataProviderItem, "{InternalName}_DynamicComboCategoryValue")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "TextBlock_var_Required_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DataProviderItem, "SelectionSummary_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "TextBlock_var_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "{InternalName}_var_LeftText")]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.DataProviderItem, "{InternalName}_DynamicComboValues")]
	[CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", CodeParseHelper.MethodType_Enum.DataSourceMethod, CodeParseHelper.MethodVisibilityType_Enum.DataProviderItem, "&{InternalName}.CreateItem")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.DataProviderItem, "GridKey_{InternalName}")]
	[CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", CodeParseHelper.MethodType_Enum.DoEventMethod, CodeParseHelper.MethodVisibilityType_Enum.DataProviderItem, "'{InternalName}_SetValues'")]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.DataProviderItem, "{InternalName}_DynamicComboValue")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DataProviderItem, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DataProviderItem, "S_{InternalName}")]
	[ControlDef("ContextHelpImage", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "{InternalName}_var_ContextHelpImage")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "{InternalName}_GridSettingsContainer")]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "{InternalName}_var_RightText")]
	[ControlDef("TableContainer", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "Table_Container_{InternalName}")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.DataProvider, "{InternalName}_ColumnsFilterSection")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// The return value tells whether value holds a usable default; several cases test value
		// for null or empty, so false means no default, while unmatched names throw instead of
		// returning.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SDT":
					{
						// The SDT reference comes from the parent chain; the level name is not
						// used by this case.
						value = GetParentSDTAndLevel(this, out string levelName);
						return value != null;
					}

				case "FieldSpecifier":
					{
						string levelName = string.Empty;
						GetParentSDTAndLevel(this, out levelName);
						// With level "Items" and Field "Code" the path is "Items.Code"; without a
						// level it is just Field. A null Field with no level returns false, but
						// with a level Concat still yields "Items.", which returns true.
						if (!string.IsNullOrEmpty(levelName))
							value = string.Concat(levelName, ".", properties.GetPropertyValue<string>("Field"));
						else
							value = properties.GetPropertyValue<string>("Field");
						return value != null;
					}

				case "Description":
					{
						value = "";
						Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						// With no SDT or no field path the value stays empty, so the case reports
						// no default.
						if (sdt == null || properties.GetPropertyValue<string>("FieldSpecifier") == null)
							return !string.IsNullOrEmpty((string)value);

						try
						{
							// Any exception from the lookup or the cast path is turned into no
							// default rather than surfacing to the caller.
							SDTItem sdtItem = sdt.Get(properties.GetPropertyValue<string>("FieldSpecifier")) as SDTItem;
							if (sdtItem != null)
								value = sdtItem.Description;
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}

						// An item with an empty description also counts as no default.
						return !string.IsNullOrEmpty((string)value);
					}

				case "Theme":
					{
						// The exact type comparison means subclasses of GridColumnsNode skip this
						// branch. Items here read the node's own SDT and FieldSpecifier, not the
						// passed property bag, and bitmap items get the image grid class.
						if (this.Parent.GetType() == typeof(GridColumnsNode))
						{
							SDTItem columnItem = GetSDTFromReference(this.SDT).Get(this.FieldSpecifier) as SDTItem;
							if (columnItem != null && columnItem.Type == eDBType.BITMAP)
								value = new ClassType(this.Model, "Attribute_Image_Grid");
							else
								value = new ClassType(this.Model, "Attribute_Grid");
							return true;
						}

						AttributesNode attributesNode = GetParent<AttributesNode>();
						// Attributes shown inside a grid or a multiple selection node use the box
						// class instead.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(this.Model, "Attribute_Box");
							return true;
						}
						// Elsewhere the theme is chosen by GetDefaultThemeForItem from the
						// transaction-style classes passed in.
						value = GetDefaultThemeForItem(this.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						return true;
					}

				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;

				case "LeftTextTheme":
					{
						WebFormNode parentFormNode = this.GetAscendant<BaseDesignerNode>() as WebFormNode;
						// Any generator type other than the enum's default value selects
						// TextBlock_LeftText; the default value selects SideLabel. A new ClassType
						// is always assigned, so the case returns true.
						if (parentFormNode.GeneratorType != default(WebFormGenerators_Enum))
							value = new ClassType(this.Model, "TextBlock_LeftText");
						else
							value = new ClassType(this.Model, "SideLabel");
						return value != null;
					}

				case "RightTextTheme":
					{
						WebFormNode parentForm = this.GetAscendant<BaseDesignerNode>() as WebFormNode;
						// Same rule as the left text, with TextBlock_RightText for non-default
						// generators.
						if (parentForm.GeneratorType != default(WebFormGenerators_Enum))
							value = new ClassType(this.Model, "TextBlock_RightText");
						else
							value = new ClassType(this.Model, "SideLabel");
						return value != null;
					}

				case "AlternateText":
					{
						value = null;
						SDTItem alternateTextItem = PropertyToSDTITem(properties);
						// Alternate text is only offered for items based on an image, and then
						// copies the Description property.
						if (alternateTextItem != null && IsImageVariable(alternateTextItem.BasedOn, this.Model))
							value = properties.GetPropertyValue<string>("Description");
						return value != null;
					}

				case "ShowInMedium":
					// Medium visibility defaults to the large setting, and small follows medium
					// below, forming a cascade.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInExtraSmall":
					// Only the first child of the parent is shown on extra small screens by
					// default.
					value = this.Parent.Children.Cast<BaseDesignerNode>().First() == this;
					return true;

				case "RequiredSymbol":
					{
						// Required symbol and its theme come from the web panel designer settings;
						// a null setting reports no default.
						WebPanelDesignerSettings settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						return value != null;
					}

				case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						return value != null;
					}

				case "Width":
				case "Height":
					{
						// Without a BasedOn reference, or inside grid columns, the size is an
						// empty string and the case still returns true.
						if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || this.Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}
						KBObject basedOnObject = this.Model.Objects.Get<KBObject>(properties.GetPropertyValue<BasedOnReference>("BasedOn").Reference);
						// Width reads GxWidth and Height reads GxHeight from the referenced
						// object.
						value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						return true;
					}

				case "AutoResize":
					// AutoResize is copied from the BasedOn object when present, otherwise it
					// defaults to true.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null)
					{
						KBObject attributeBasedOn = this.Model.Objects.Get<KBObject>(properties.GetPropertyValue<BasedOnReference>("BasedOn").Reference);
						value = attributeBasedOn.GetPropertyValue<bool>("AutoResize");
					}
					else
						value = true;
					return true;

				case "DatePicker":
					// Any version setting other than exactly "No", including null, turns the date
					// picker on.
					if (this.ActiveVersion.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No")
						value = true;
					else
						value = false;
					return true;

				case "Readonly":
					// SDT variables default to read-only.
					value = true;
					return true;

				default:
					// Unhandled names fail loudly, naming the property and the node's Fqn.
					throw new WebPanelDesignerException(string.Format("The '{0}' property is not implemented in 'SDTVariableNode' class. Node: '{1}'", propertyName, this.Fqn));
			}
		}
	}
}
