/*
 * Supplies default values for the designer properties of a node bound to a field of an SDT.
 * GetDefaultValue switches on the property name and builds each default from one of several
 * sources: another value in the same property bag, the object named by BasedOn, the designer
 * settings, the owning KB object, or the kind of parent node. The SDT and FieldSpecifier defaults
 * both come from GetParentSDTAndLevel, and the Theme and Description cases then use them to find
 * the matching SDTItem. A true result means a default was produced, several cases return false
 * when the value is null or empty, and any unknown name throws.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Clients;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.MetaData;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI.Framework.Parts.Navigator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.GxConnector;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utils.Helpers;
using Jalnora.SELDAZO.Common.Utils.Wrapped;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GetFormDefaultStyle;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesBindingExpressions.BasedOn;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesBindingExpressions.UDMDataBindingExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FilterDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SettingsTable;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Table;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WithParameters;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesBindingExpressions.Combo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.StandardGrid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tables;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelGenContext;
using Jalnora.SELDAZO.WebPanelBuilderGen.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen.XPath.ValidImages;
using Jalnora.SELDAZO.WebPanelBuilderGen.XPath.WebImage;
using LanviRa.K2Bxml.Constants;
using LanviRa.K2BXml;
using LanviRa.Packages;
using LanviRa.Packages.Compatibility;
using LanviRa.Packages.Helpers;
using LanviRa.Packages.Schemas;
using LanviRa.ResourceFiles;
using LanviRa.Utils;
using LanviRa.Utils.UI;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes give name templates that embed
	// {InternalName}, so the controls, variables and events declared for one node carry names
	// distinct from those of any other node.
	[ControlDef("Variable", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "SDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.InCode, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.InCode, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.InCode, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "{InternalName}_var_LeftText", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.InCode, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.LocalCode, MethodVisibilityType_Enum.InCode, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.InCode, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.InCode, "'{InternalName}_SetValues'", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.InCode, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.InCode, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.InCode, "S_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RightText", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.InternalReference, ControlVisibilityType_Enum.InCode, "{InternalName}_ColumnsFilterSection", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Fills value with the default for propertyName. Callers must check the return value,
		// because the RequiredSymbol, SDT, FieldSpecifier, AlternateText and Description cases can
		// return false with value set to null or an empty string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The responsive flags cascade: ShowInMedium follows ShowInLarge as read from the
				// bag, and ShowInSmall follows ShowInMedium. So a node turned off for large
				// screens is, by default, also off for medium and small ones.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInExtraSmall":
					// Reference comparison with the parent's first child. With three sibling
					// nodes, only the first defaults to showing on extra small screens.
					value = (object)base.Parent.ChildNodes.First() == (object)this;
					return true;

				case "Width":
				case "Height":
				{
					// With no BasedOn object, or when the node is a grid column, the size defaults
					// to an empty string. Otherwise the based-on object's GxWidth or GxHeight
					// property is read, chosen by the requested name: Width maps to GxWidth.
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null || base.Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					KBObject basedOnObject = Part.Model.Objects.Get(basedOn.Key);
					value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;
				}

				case "AutoResize":
				{
					// Without a BasedOn object, AutoResize defaults to true. Otherwise it copies
					// the based-on object's own AutoResize value.
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
					{
						value = true;
						return true;
					}
					KBObject basedOnObject = Part.Model.Objects.Get(basedOn.Key);
					value = basedOnObject.GetPropertyValue<bool>("AutoResize");
					return true;
				}

				case "Readonly":
					value = true;
					return true;

				case "RequiredSymbol":
				{
					// Both required-symbol defaults come from the web panel designer settings of
					// the part. A null setting makes the method report that there is no default.
					WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsProperties.RequiredSymbol;
					return value != null;
				}

				case "RequiredSymbolTheme":
				{
					WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsProperties.RequiredSymbolTheme;
					return value != null;
				}

				case "SDT":
				{
					string levelPath;
					// Only the SDT is used here. The level path from the same call matters only to
					// the FieldSpecifier case below.
					value = GetParentSDTAndLevel(this, out levelPath);
					return value != null;
				}

				case "FieldSpecifier":
				{
					string levelPath = string.Empty;
					// The field name is prefixed with the level path when there is one. For
					// example, a level path of "Items" and a Field of "Lines" give "Items.Lines",
					// while an empty path gives just "Lines".
					GetParentSDTAndLevel(this, out levelPath);
					if (!string.IsNullOrEmpty(levelPath))
					{
						value = string.Concat(levelPath, ".", properties.GetPropertyValue<string>("Field"));
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					return value != null;
				}

				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;

				case "DatePicker":
					// The date picker is on unless the KB object's idUSE_WEB_DATEPICKER value is
					// exactly "No". string.Equals is ordinal and case-sensitive, so any other text
					// enables it.
					value = !((FormDesignerPart)Part).KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER").Equals("No");
					return true;

				case "Theme":
				{
					// This is an exact type match, so a node whose parent derives from
					// GridColumnsNode skips this branch. In a grid column, a BITMAP field gets the
					// image grid class and any other field type gets the plain grid class.
					if (base.Parent.GetType() == typeof(GridColumnsNode))
					{
						SDTItem gridItem = (SDTItem)GetSDTFromReference(SDT).SDTStructure.Root.GetItem(FieldSpecifier);
						if (gridItem != null && gridItem.Type == eDBType.BITMAP)
						{
							value = new ClassType(Part.Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(Part.Model, "Attribute_Grid");
						}
						return true;
					}
					AttributesNode attributesNode = base.GetParent<AttributesNode>();
					// Attributes placed under a grid or a multiple-selection node get the box
					// class. Anywhere else, GetDefaultThemeForItem picks among the transaction,
					// date, date-time and check box classes it is given.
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
					// The side-text classes depend on the web form generator. The plain WebForm
					// generator uses SideLabel, and every other generator gets the
					// TextBlock_LeftText or TextBlock_RightText class. A ClassType is always
					// created, so these cases return true.
					if ((((FormDesignerPart)Part).RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebForm)
					{
						value = new ClassType(Part.Model, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(Part.Model, "SideLabel");
					}
					return value != null;

				case "RightTextTheme":
					if ((((FormDesignerPart)Part).RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebForm)
					{
						value = new ClassType(Part.Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(Part.Model, "SideLabel");
					}
					return value != null;

				case "AlternateText":
				{
					value = null;
					// Alternate text is defaulted only for fields whose BasedOn resolves to an
					// image variable. It then copies the node's Description, so other fields
					// report no default.
					SDTItem sdtItem = PropertyToSDTITem(properties);
					if (sdtItem != null && IsImageVariable(sdtItem.BasedOn, Part.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;
				}

				case "Description":
				{
					value = "";
					// The description is read from the SDT item named by FieldSpecifier. A missing
					// SDT, a null specifier or an item that is not found leaves the empty string,
					// and the final check then turns that into false.
					Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem descriptionItem = (SDTItem)sdt.SDTStructure.Root.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (descriptionItem != null)
							{
								value = descriptionItem.Description;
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

				default:
					// Property names not handled above are treated as an error and raise a
					// WebPanelDesignerException.
					throw new WebPanelDesignerException(Messages.Unexpected_Property(propertyName, GetType()));
			}
		}
	}
}
