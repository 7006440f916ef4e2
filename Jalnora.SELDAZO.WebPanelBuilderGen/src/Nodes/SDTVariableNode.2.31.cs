/*
 * Supplies default values for the properties of an SDT variable node in the web panel designer.
 * GetDefaultValue switches on the property name and builds each default from the designer settings
 * of the FormDesignerPart, the parent SDT and level, the node's place among its parent's children,
 * the object named by BasedOn, or the generator of the enclosing web form. It returns whether a
 * usable value was produced, and any unlisted name throws. PropertyToSDTITem resolves the SDT item
 * named by FieldSpecifier, which AlternateText uses to test for image items.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Cache;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.TagHelpers.LayoutTemplate;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Types.Base;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UCs;
using LanviRa.Resources;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	#region Nodes Definitions
    // The ControlDef and VariableDef attributes declare the controls and variables tied to this
    // node, each named by a pattern holding the {InternalName} placeholder; the NodeDefinition
    // hides the internal name and lists SDT:Field as its caption properties.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Conditional, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Conditional, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Conditional, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Conditional, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Conditional, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn

	#endregion
	{
		#region Methods
		// Returns true when value holds a default for propertyName; several cases return true even
		// when the value is empty, while lookup cases return false on null so the caller knows no
		// default exists.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RequiredSymbol":
					var settings = ((FormDesignerPart)KBModelPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredSymbol;
					// A missing RequiredSymbol in the settings yields false rather than a null
					// default.
					return value != null;
			
				case "RequiredSymbolTheme":
					var settingsSymb = ((FormDesignerPart)KBModelPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsSymb.GetPropertyValueCategorized("RequiredIcon");
					return value != null;

				case "SDT":
					value = GetParentSDTAndLevel(this, out _);
					return value != null;

				case "FieldSpecifier":
					string level = string.Empty;
					// Only the level output is used here; for level "Items" and Field "Name" the
					// result is "Items.Name", and with an empty level it is just "Name".
					GetParentSDTAndLevel(this, out level);
					if (!string.IsNullOrEmpty(level))
						value = level + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					// Only the branch without a level can give null, when Field itself is null.
					return value != null;

				case "AlternateText":
					value = null;
					SDTItem SDTItem = PropertyToSDTITem(properties);
					// Alternate text defaults to the node's Description only for items based on an
					// image type; other items get no default.
					if (SDTItem != null && IsImageVariable(SDTItem.BasedOn, KBModelPart.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;

				case "ShowInMedium":
					// The responsive flags cascade: Medium copies Large and Small copies Medium,
					// so an untouched chain carries the Large setting down.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInExtraSmall":
					// Extra small is shown by default only for the first child of the parent.
					value = Parent.Children.First() == this;
					return true;

				case "Height":
				case "Width":
					// Without a BasedOn reference, or inside grid columns, size defaults to an
					// empty string instead of reading the referenced object.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					var boObject = KBObject.Get(KBModelPart.Model, basedOn.Reference);
					// Width maps to GxWidth and Height to GxHeight on the referenced object.
					value = ((PropertiesObject)boObject).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;

				case "AutoResize":
					// Without a BasedOn reference AutoResize defaults to true; otherwise it is
					// copied from the referenced object.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
					{
						value = true;
						return true;
					}
					var autoResizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					var autoResizeObject = KBObject.Get(KBModelPart.Model, autoResizeBasedOn.Reference);
					value = ((PropertiesObject)autoResizeObject).GetPropertyValue<bool>("AutoResize");
					return true;

				case "Readonly":
					value = true;
					return true;

				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;

				case "Description":
					value = "";
					// Description stays empty, and so returns false, when the SDT or
					// FieldSpecifier is missing or the item is not found.
					SDT descriptionSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (descriptionSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem descriptionItem = descriptionSDT.GetPropertyValue<SDTItem>(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (descriptionItem != null)
								value = descriptionItem.Description;
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
					return !string.IsNullOrEmpty((string)value);

				case "Theme":
					// This is an exact type check, so a subclass of GridColumnsNode falls through
					// to the later rules, unlike the is test used for Height and Width.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						// Here the node's own SDT and FieldSpecifier are used, not the passed
						// property bag; bitmap items get the image grid class.
						SDTItem gridItem = GetSDTFromReference(SDT).GetPropertyValue<SDTItem>(FieldSpecifier);
						if (gridItem != null && gridItem.Type == eDBType.BITMAP)
							value = new ClassType(KBModelPart.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(KBModelPart.Model, "Attribute_Grid");
						return true;
					}

					AttributesNode attributesNode = GetParent<AttributesNode>();
					// Attributes placed inside a grid or a multiple selection node use the box
					// class.
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
					{
						value = new ClassType(KBModelPart.Model, "Attribute_Box");
						return true;
					}

					// Every other case picks among the transaction, date, datetime and checkbox
					// classes through GetDefaultThemeForItem.
					value = GetDefaultThemeForItem(KBModelPart.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;

				case "RightTextTheme":
					var webFormGenType = this.GetWebPanel() as WebFormNode;
					// The WorldClass generator gets its own right text class; every other
					// generator uses SideLabel.
					if (webFormGenType.ConditionsMethod == WebFormGenerators_Enum.WorldClass)
					{
						value = new ClassType(KBModelPart.Model, "TextBlock_RightText");
						return value != null;
					}

					value = new ClassType(KBModelPart.Model, "SideLabel");
					return value != null;

				case "LeftTextTheme":
					var webFormGeneratorType = this.GetWebPanel() as WebFormNode;
					// Same rule as the right text: WorldClass gets its left text class, the rest
					// SideLabel.
					if (webFormGeneratorType.ConditionsMethod == WebFormGenerators_Enum.WorldClass)
					{
						value = new ClassType(KBModelPart.Model, "TextBlock_LeftText");
						return value != null;
					}

					value = new ClassType(KBModelPart.Model, "SideLabel");
					return value != null;

				case "DatePicker":
					// The date picker is on unless the KB object's setting is exactly "No"; null
					// or any other value turns it on.
					if (((PropertiesObject)KBModelPart.KBObject).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No")
						value = true;
					else
						value = false;

					return true;
			}

			// Any property not handled above has no default, so the designer reports it with the
			// property and node name.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PropertyWithoutDefaultValue, propertyName, this.Name));
		}

		// Returns the SDT item only when both FieldSpecifier and the SDT reference resolve;
		// otherwise null, which callers treat as no item.
		private SDTItem PropertyToSDTITem(Jalnora.Common.Properties.IPropertyBag properties)
		{
			bool hasFieldSpecifier = properties.GetPropertyValue<string>("FieldSpecifier") != null;
			SDT SDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (hasFieldSpecifier && SDT != null)
			{
				return SDT.GetPropertyValue<SDTItem>(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}
		#endregion
	}
}
