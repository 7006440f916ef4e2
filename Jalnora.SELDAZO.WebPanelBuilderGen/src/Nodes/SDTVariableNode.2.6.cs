/*
 * Supplies the default values for the designer properties of an SDT variable node; the attributes
 * on this partial class declare the controls, variables, methods and icons that go with the node.
 * GetDefaultValue switches on the property name, writes the default into value and returns whether
 * a usable default was produced. Some defaults depend on where the node sits in the designer tree,
 * such as under grid columns, or under an attributes node inside a grid or multiple selection.
 * Others are taken from sibling properties in the same bag (ShowInLarge, BasedOn, Field,
 * FieldSpecifier, SDT, Description), from KB objects, or from environment and designer settings.
 */
using System;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Core.Facade.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.Methods;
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
using LanviRa.Resources;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef attribute pairs a role name with a name pattern
	// built around the {InternalName} placeholder.
	[ControlDef("Variable", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "SDTVar_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.String, ControlVisibilityType_Enum.SingleThemeClass, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.SingleThemeClass, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.SingleThemeClass, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.SingleThemeClass, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.SingleThemeClass, "{InternalName}_DynamicComboValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.SingleThemeClass, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.SingleThemeClass, "&{InternalName}.CreateItem", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.SingleThemeClass, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.SingleThemeClass, "{InternalName}_MatchCount", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.SingleThemeClass, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.SingleThemeClass, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.SingleThemeClass, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.SingleThemeClass, "IsVisibleSDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field", ImageProperties="ElementRelativePosition:Visible:Required")]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
                                 IVariablesGenerator, IVariablesDefinitionGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator,
                                 IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns true when value holds a default for propertyName; cases that find nothing return
		// false, and names with no case throw.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Starting from null lets cases that assign nothing, such as AlternateText for a
			// non-image item, report false through value != null.
			value = null;

			switch (propertyName)
			{	
				case "Theme":
					// This is an exact type comparison, so a subclass of GridColumnsNode takes the
					// else branch, unlike the Width/Height case, which uses "is".
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						// Resolves the item from the SDT reference and the full field path; only a
						// BITMAP item gets the image grid class, and a missing item gets the plain
						// grid class.
						SDTItem gridSDTItem = GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
						if (gridSDTItem != null && gridSDTItem.Type == eDBType.BITMAP)
						{
							value = new ClassType(this.Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(this.Model, "Attribute_Grid");
						}
						return true;
					}
					else
					{
						// This local hides the node's own Parent inside the block; it is the
						// nearest AttributesNode ancestor, or null when there is none, which leads
						// to the per-type default below.
						AttributesNode Parent = GetParent<AttributesNode>();
						if (Parent != null && Parent.Parent is BaseGridNode)
						{
							value = new ClassType(this.Model, "Attribute_Box");
						}
						else if (Parent != null && Parent.Parent is MultipleSelectionNode) 
						{
							value = new ClassType(this.Model, "Attribute_Box");
						}
						else
						{
							// Outside grids and multiple selection, GetDefaultThemeForItem picks
							// the class from the four candidate names passed to it.
							value = GetDefaultThemeForItem(this.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}
					
						return true;
					}
				case "ShowInExtraSmall":
					// By default only the first child of the parent node is shown at extra-small
					// sizes.
					value = (Parent.Nodes.First() == this);
					return true;
				case "ShowInMedium":
					// ShowInMedium follows whatever ShowInLarge reads as, and ShowInSmall in turn
					// follows ShowInMedium, so the three form a chain down from the large setting.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "Width":
				case "Height":
					BasedOnReference formatidentifier = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					// With no BasedOn format, or inside grid columns, the size is left empty;
					// otherwise the referenced object's GxWidth or GxHeight supplies it.
					if (formatidentifier == null || Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					KBObject formatObject = this.Model.GetObject(formatidentifier.Guid);
					value = formatObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;

				case "ShowInSmall":
					value = (bool)properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "FieldSpecifier":
					// Joins the parent field prefix and this node's Field with a dot, for example
					// prefix "Items" and Field "Code" give "Items.Code". With a prefix, a null
					// Field still yields "Items." because string.Concat treats null as empty.
					// Without a prefix, a null Field returns false.
					GetParentSDTAndLevel(this, out string fieldSpecifier);
					if (!string.IsNullOrEmpty(fieldSpecifier))
					{
						value = string.Concat(fieldSpecifier, ".", properties.GetPropertyValue<string>("Field"));
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					return value != null;

				case "DatePicker":
					// The date picker is on unless the context setting is exactly "No"; a null or
					// any other value enables it.
					var LanviRaSettings = KBManager.Instance.GetContextDefaults(CurrentEnvironment);
					if (LanviRaSettings.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") == "No")
					{
						value = false;
					}
					else
					{
						value = true;
					}
					return true;

				case "RequiredSymbolTheme":
					// The default comes from the web panel designer settings of the enclosing
					// FormDesignerPart.
					value = ((WebPanelDesignerSettings)GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>()).RequiredSymbolTheme;
					return value != null;
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;

				case "LeftTextTheme":
					// When there is no WebFormNode ancestor, the null-conditional result differs
					// from SuiteProVista, so the TextBlock class is used; only the SuiteProVista
					// generator gets SideLabel.
					if (GetParent<WebFormNode>()?.WebFormGenerator != WebFormGenerators_Enum.SuiteProVista)
					{
						value = new ClassType(this.Model, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(this.Model, "SideLabel");
					}
					return value != null;

				case "Description":
					// Starts empty so that a missing SDT or field path returns false. A lookup
					// exception returns false with a null value. Otherwise the result is true only
					// for a non-empty item description.
					value = "";
					var xsdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (xsdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem descriptionItem = GetSDTItem(xsdt, properties.GetPropertyValue<string>("FieldSpecifier"));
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

				case "RequiredSymbol":
					value = ((WebPanelDesignerSettings)GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>()).RequiredSymbol;
					return value != null;

				case "RightTextTheme":
					// Mirrors the LeftTextTheme rule for the right-hand text.
					if (GetParent<WebFormNode>()?.WebFormGenerator != WebFormGenerators_Enum.SuiteProVista)
					{
						value = new ClassType(this.Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(this.Model, "SideLabel");
					}
					return value != null;

				case "SDT":
					// Only the SDT found by walking the parents is kept; the field prefix from the
					// same call is discarded.
					value = GetParentSDTAndLevel(this, out string _);
					return value != null;

				case "Readonly":
					// These nodes default to read-only.
					value = true;
					return true;

				case "AutoResize":
					// With no BasedOn, auto-resize is on; otherwise it is copied from the based-on
					// object.
					BasedOnReference autoResizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (autoResizeBasedOn == null)
					{
						value = true;
						return true;
					}
					KBObject basedOnObject = this.Model.GetObject(autoResizeBasedOn.Guid);
					value = basedOnObject.GetPropertyValue<bool>("AutoResize");
					return true;

				case "AlternateText":
					// Only items based on an image type default their alternate text to the
					// Description property, which may itself come from the SDT item through the
					// Description case.
					SDTItem OriginalSDTItem = PropertyToSDTITem(properties);
					if (OriginalSDTItem != null && IsImageVariable(OriginalSDTItem.BasedOn, this.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;
			}
			// Any property without a case above is rejected, so a new defaultable property needs
			// its own case here.
			throw new WebPanelDesignerException(string.Format(MessagesGetDefaultValue.InvalidProperty, propertyName, FriendlyName));
		}
	}
}
