/*
 * Supplies default values for the properties of a designer node that places one field of a
 * structured data type variable on a web panel form, and resolves that field's item definition.
 * GetDefaultValue switches on the property name, fills the out value and returns whether a default
 * was produced; unknown names throw. Several defaults read other properties from the same bag, so
 * they chain: ShowInSmall follows ShowInMedium, which follows ShowInLarge, and Description and
 * AlternateText depend on the SDT and FieldSpecifier values. Width, Height and AutoResize are
 * copied from the object referenced by BasedOn when one is set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.Procedure;
using Artech.Genexus.Common.Objects.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Linq;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Resources;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Intf.Commons;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef attributes list the hidden controls and private variables
	// tied to this node, each with a name pattern built around {InternalName}.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties="SDT:Field" )]
	[ControlDef("TableContainer", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "SDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true )]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Keyword, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// Returns true when value holds a usable default and false when the property has none. For
		// most cases false comes from a null value; for Description it comes from an empty or
		// unreadable description.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Readonly":
					value = true;
					return true;
				case "SDT":
				{
					string sdtLevel;
					// Only the SDT returned from the parent chain is used here; the level
					// out-parameter is discarded.
					value = GetParentSDTAndLevel(this, out sdtLevel);
					return value != null;
				}
				case "RequiredSymbol":
				{
					// The direct cast throws InvalidCastException if Part is not a
					// FormDesignerPart.
					WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredSymbol;
					return value != null;
				}
				case "RequiredSymbolTheme":
				{
					WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredSymbolTheme;
					return value != null;
				}
				case "RightTextTheme" : {
					// Any generator other than Default gets the TextBlock_RightText class; the
					// Default generator uses SideLabel.
					if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default) {
						value = new ClassType(Part.Model, "TextBlock_RightText");
					}
					else {
						value = new ClassType(Part.Model, "SideLabel");
					}
					return value != null;
				}
				case "Theme":
				{
					// The exact type comparison means a subclass of GridColumnsNode does not take
					// this branch, unlike the is checks used for Width and Height.
					if (this.GetParent().GetType() == typeof(GridColumnsNode))
					{
						SDTItem sdtItem = GetSDTFromReference(SDT).SDTItems.GetByName(FieldSpecifier) as SDTItem;
						// Grid columns whose SDT field is a bitmap get the image grid class; every
						// other field type gets the plain grid class.
						if (sdtItem != null && sdtItem.Type == eDBType.BITMAP)
							value = new ClassType(Part.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(Part.Model, "Attribute_Grid");
						return true;
					}
					AttributesNode attributesNode = GetParent<AttributesNode>();
					// Fields inside an attributes node of a grid or multiple selection get
					// Attribute_Box; otherwise the theme is chosen from the four candidates
					// according to the item's type.
					if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
						value = new ClassType(Part.Model, "Attribute_Box");
					else
						value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;
				}
				case "Width":
				case "Height":
				{
					// Without a BasedOn reference, or inside grid columns, the size default is an
					// empty string rather than a value taken from another object.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null || this.GetParent() is GridColumnsNode)
					{
						value = "";
						return true;
					}
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference sizeBasedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					KBObject sizeObject = KBObject.Get(Part.Model, sizeBasedOn.Key);
					// Width reads GxWidth and Height reads GxHeight from the referenced object.
					value = sizeObject.GetPropertyValue<String>(propertyName == "Width" ? "GxWidth" : "GxHeight" );
					return true;
				}
				case "AutoResize":
				{
					// With no BasedOn reference, auto-resize defaults to on.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null)
					{
						value = true;
						return true;
					}
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference resizeBasedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					KBObject resizeObject = KBObject.Get(Part.Model, resizeBasedOn.Key);
					value = resizeObject.GetPropertyValue<bool>("AutoResize");
					return true;
				}
				case "DatePicker":
					// The date picker is enabled unless the object's setting is exactly "No"; a
					// null or any other value yields true.
					value = Part.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
					return true;
				case "FieldSpecifier":
				{
					string level = string.Empty;
					// Only the level is used; for a level of "Items" and a Field of "Price" the
					// default becomes "Items.Price", and with an empty level it is just "Price".
					GetParentSDTAndLevel(this, out level);
					if (!string.IsNullOrEmpty(level))
						value = level + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					return value != null;
				}
				case "ShowInMedium":
					// Each smaller breakpoint inherits the next larger one, so a field hidden in
					// large screens is hidden in medium and small by default.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent is shown on extra-small screens by
					// default.
					value = this.GetParent().Children.First() == this;
					return true;
				case "Description":
				{
					value = "";
					// The description starts as an empty string so that a missing SDT,
					// FieldSpecifier or item leads to a false return.
					Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem sdtField = sdt.SDTItems.GetByName(properties.GetPropertyValue<string>("FieldSpecifier")) as SDTItem;
							if (sdtField != null)
							{
								value = sdtField.Description;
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
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "AlternateText":
				{
					value = null;
					// Alternate text is only offered for fields whose type is an image, and then
					// mirrors the Description property.
					SDTItem imageItem = PropertyToSDTITem(properties);
					if (imageItem != null && IsImageVariable(imageItem.BasedOn, Part.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;
				}
				case "LeftTextTheme":
				{
					if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default) {
						value = new ClassType(Part.Model, "TextBlock_LeftText");
					}
					else {
						value = new ClassType(Part.Model, "SideLabel");
					}
					return value != null;
				}
				default:    // will also throw exception if it's unknown property 
					throw new WebPanelDesignerException(String.Format("Undefined protected property {0} of {1}", propertyName, this.GetType()));
			}
		}

		// Looks up the SDT item named by FieldSpecifier in the SDT referenced by the bag; returns
		// null when either is missing or the item is not an SDTItem. Unlike the Description case,
		// exceptions from the lookup are not caught here.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				return sdt.SDTItems.GetByName(properties.GetPropertyValue<string>("FieldSpecifier")) as SDTItem;
			return null;
		}
	}
}
