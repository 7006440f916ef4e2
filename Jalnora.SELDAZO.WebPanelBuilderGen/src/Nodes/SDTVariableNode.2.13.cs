/*
 * Supplies default values for the properties of an SDT variable node in the web panel designer.
 * GetDefaultValue switches on the property name, sets the out value and reports whether a usable
 * default was produced. Defaults come from several places: the SDT item the node points to, the
 * object named by BasedOn, the node's place under its parent, the target model, and the part's
 * designer settings. Some defaults build on others. ShowInSmall follows ShowInMedium, which
 * follows ShowInLarge, and FieldSpecifier joins the parent SDT level with Field. The class
 * attributes declare the node's controls, variables, methods and icons, with names built from
 * templates that contain {InternalName}.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Validation;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Session;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Implements a node that defines an SDT variable element.
	/// </summary>
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_var_ContextHelpImage", CanBeTemplate = true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "TextBlock_var_Required_{InternalName}", CanBeTemplate = true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_var_LeftText", CanBeTemplate = true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_var_RightText", CanBeTemplate = true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "Table_Container_{InternalName}", CanBeTemplate = true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_GridSettingsContainer", CanBeTemplate = true)]
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "RunTimeSelector_TextBlock_{InternalName}", CanBeTemplate = true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_ColumnsFilterSection", CanBeTemplate = true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "TextBlock_var_{InternalName}", CanBeTemplate = true)]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DesignerAndRunTime, "IsVisibleSDTVar_{InternalName}", CanBeTemplate = true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.DesignerAndRunTime, "GridKey_{InternalName}", CanBeTemplate = true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ServerSide, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.DesignerAndRunTime, "'{InternalName}_SetValues'", CanBeTemplate = true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ClientSide, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.DesignerAndRunTime, "&{InternalName}.CreateItem", CanBeTemplate = true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_DynamicComboCategoryValue", CanBeTemplate = true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndRunTime, "SDTVar_{InternalName}", CanBeTemplate = true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_SourceDPItem", CanBeTemplate = true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_MatchCount", CanBeTemplate = true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_Iterator", CanBeTemplate = true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DesignerAndRunTime, "S_{InternalName}", CanBeTemplate = true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_DynamicComboValues", CanBeTemplate = true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.DesignerAndRunTime, "{InternalName}_DynamicComboValue", CanBeTemplate = true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DesignerAndRunTime, "SelectionSummary_{InternalName}", CanBeTemplate = true)]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns true when value holds a default worth using and false when none could be
		// derived. Some cases return true with an empty string, for example Width and Height. Any
		// property name without a case throws, so each property that asks this node for a default
		// needs its own case here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AlternateText":
					{
						// Starting from null means a missing SDT item, or an item that is not an
						// image, returns false.
						value = null;
						SDTItem item = PropertyToSDTITem(properties);
						if (item != null && IsImageVariable(item.BasedOn, this.Part.Model))
						{
							// For image variables the alternate text reuses the node's Description
							// property. If Description is null, the method still returns false.
							value = properties.GetPropertyValue<string>("Description");
						}
						return value != null;
					}
				case "Description":
					{
						// Starting from an empty string means a missing SDT or FieldSpecifier ends
						// in false through the empty-string check below.
						value = "";
						Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							// If the item lookup throws, the exception is not passed on. The case
							// reports no default, with value set to null.
							try
							{
								SDTItem item = SDTHelper.GetItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
								if (item != null)
								{
									value = item.Description;
								}
							}
							catch (System.Exception)
							{
								value = null;
								return false;
							}
						}
						// An item whose description is null or empty also yields false, not an
						// empty default.
						return !string.IsNullOrEmpty((string)value);
					}
				case "Readonly":
					value = true;
					return true;
				case "ShowInExtraSmall":
					// By default only the first child under the parent is shown on extra-small
					// screens.
					value = this.Parent.Nodes.First() == this;
					return true;
				case "ShowInMedium":
					{
						// Each size falls back to the next larger one. If ShowInLarge is false and
						// ShowInMedium has no value of its own, then ShowInMedium is false, and so
						// is ShowInSmall.
						value = properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
					}
				case "ShowInSmall":
					{
						value = properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
					}
				case "DatePicker":
					{
						// The date picker is on unless the target model's idUSE_WEB_DATEPICKER is
						// exactly "No". Any other value gives true, including null.
						value = this.Part.TargetModel.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
						return true;
					}
				case "SDT":
					{
						string sdtLevel;
						// The SDT default is the SDT found by walking up from this node. If no
						// ancestor supplies one, the result is false.
						value = GetParentSDTAndLevel(this, out sdtLevel);
						return value != null;
					}
				case "FieldSpecifier":
					{
						string sdtLevel;
						// Only the level output is used here. For example, level "Items" with
						// Field "Name" gives "Items.Name". With no level the value is Field alone,
						// so false is possible only when there is no level and Field is null.
						GetParentSDTAndLevel(this, out sdtLevel);
						if (!string.IsNullOrEmpty(sdtLevel))
						{
							value = sdtLevel + "." + properties.GetPropertyValue<string>("Field");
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
						// Nodes with no BasedOn, and nodes whose parent is a GridColumnsNode (or a
						// subclass), get an empty size rather than one taken from a domain or
						// type.
						if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || this.Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}
						BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						KBObject basedOnObject = KBObject.Get(this.Part.Model, basedOn.ObjectKey);
						// The BasedOn object is loaded from the part's model by key. Width reads
						// its GxWidth and Height reads its GxHeight.
						value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						return true;
					}
				case "AutoResize":
					{
						// Without BasedOn, AutoResize defaults to true. Otherwise the value is
						// copied from the BasedOn object's own AutoResize.
						if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
						{
							value = true;
							return true;
						}
						BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						KBObject basedOnObject = KBObject.Get(this.Part.Model, basedOn.ObjectKey);
						value = basedOnObject.GetPropertyValue<bool>("AutoResize");
						return true;
					}
				case "Theme":
					{
						// This is an exact type check, so a subclass of GridColumnsNode falls
						// through to the checks below. The Width and Height case, by contrast,
						// uses an "is" test.
						if (this.Parent.GetType() == typeof(GridColumnsNode))
						{
							SDTItem item = SDTHelper.GetItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
							// Bitmap items shown as grid columns get the image grid class. Every
							// other grid column item gets Attribute_Grid.
							if (item != null && item.Type == eDBType.BITMAP)
							{
								value = new ClassType(this.Part.Model, "Attribute_Image_Grid");
								return true;
							}
							value = new ClassType(this.Part.Model, "Attribute_Grid");
							return true;
						}
						AttributesNode attributesNode = this.GetParent<AttributesNode>();
						// Nodes under an AttributesNode whose parent is a grid or a multiple
						// selection node are styled as boxes.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(this.Part.Model, "Attribute_Box");
							return true;
						}
						// In all other cases GetDefaultThemeForItem chooses among the transaction,
						// date, datetime and checkbox classes passed to it.
						value = GetDefaultThemeForItem(this.Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						return true;
					}
				case "LeftTextTheme":
					{
						// Under Bootstrap 3, both side texts share the SideLabel class. Other
						// versions use a separate class for each side.
						if (this.BootstrapVersion == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Bootstrap3)
						{
							value = new ClassType(this.Part.Model, "SideLabel");
							return value != null;
						}
						else
						{
							value = new ClassType(this.Part.Model, "TextBlock_LeftText");
							return value != null;
						}
					}
				case "RightTextTheme":
					{
						if (this.BootstrapVersion == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Bootstrap3)
						{
							value = new ClassType(this.Part.Model, "SideLabel");
							return value != null;
						}
						value = new ClassType(this.Part.Model, "TextBlock_RightText");
						return value != null;
					}
				case "RequiredSymbol":
					{
						// The required symbol and its style are read from the part's
						// WebPanelDesignerSettings, so they follow the settings and not the node.
						WebPanelDesignerSettings settings = this.Part.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.ePnlRequiredSymbol;
						return value != null;
					}
				case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings settings = this.Part.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
						value = settings.RequiredTextStyle;
						return value != null;
					}
				case "DescriptionTheme":
					{
						// The description theme is computed by GetDefaultDescriptionThemeValue and
						// is always reported as a default.
						value = this.GetDefaultDescriptionThemeValue();
						return true;
					}
				default:
					// The message names both the unhandled property and this node, so a missing
					// case is easy to trace.
					throw new WebPanelDesignerException(string.Format(Properties.Resources.DefaultValueNotDefined, propertyName, this.Name));
			}
		}
	}
}
