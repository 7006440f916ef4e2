/*
 * Supplies the default values that the web panel designer uses for an SDT variable node's
 * properties, one switch case per property name. Each default comes from the node's property bag,
 * its position among its siblings and ancestors, the domain named by BasedOn, the referenced SDT
 * and field, or the designer settings of the owning part. Several defaults read other properties,
 * so ShowInSmall follows ShowInMedium, which follows ShowInLarge. A small helper resolves the SDT
 * item that the bag's SDT and FieldSpecifier point to.
 */
using System;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Artech.Common.Properties;
using Artech.Common.Helpers.Reflection;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WWP;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomSupportTypes;
using Artech.Genexus.Common.Strategies;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WinForms.PanelEditors.Internals;
using Jalnora.SELDAZO.ObjectDesigner.WinForms.PanelEditors.Utils;
using Jalnora.SELDAZO.ObjectDesigner.WinForms.PanelEditors.Utils.ConditionalControlAttributes;
using Jalnora.SELDAZO.ObjectDesigner.WinForms.PanelEditors.Utils.ConditionalColumnClasses;
using Jalnora.SELDAZO.ObjectDesigner.SmartDevicePlugIn.PanelEditors.Utils.ConditionalColumnClasses;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

using BasedOnReference = Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference;
using ClassType = Jalnora.SELDAZO.ObjectDesigner.Types.ClassType;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The node is registered with its own icon and with auxiliary controls and variables that are
	// visible only in the source. Each of their name patterns embeds {InternalName}, so every node
	// gets its own set of names.
	[NodeDefinition("SDTVariable",
		false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field"
	)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Source_Only, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Source_Only, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Source_Only, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.ControlAux, ControlVisibilityType_Enum.Source_Only, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Source_Only, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// Returns true when value holds a usable default and false when there is none. Any
		// property name not handled here throws, so each new property that needs a default must
		// get its own case.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string level;

			switch (propertyName)
			{
				case "Height":
				case "Width":
					// Inside grid columns, or with no BasedOn domain, size is left empty.
					// Otherwise the domain's GxWidth or GxHeight is used.
					if ((properties.GetPropertyValue<BasedOnReference>("BasedOn") == null) || (Parent is GridColumnsNode))
					{
						value = "";
						return true;
					}

					BasedOnReference sizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					KBObject sizeDomain = KBObject.Get(Design.Model, sizeBasedOn.Key);
					value = sizeDomain.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;

				case "ShowInExtraSmall":
					// By default only the first child of the parent is shown at the extra-small
					// size.
					value = Parent.Children.First() == this;
					return true;

				case "ShowInSmall":
					// Sizes cascade downward: with ShowInLarge false and the others unset,
					// ShowInMedium reads false and ShowInSmall reads false in turn.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "Readonly":
					value = true;
					return true;

				case "AlternateText":
					// Alternate text applies only to image variables, where it copies Description.
					// For any other item the result is null and false.
					value = null;
					SDTItem alternateTextItem = PropertyToSDTITem(properties);
					if ((alternateTextItem != null) && IsImageVariable(alternateTextItem.BasedOn, Design.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;

				case "AutoResize":
					// Without a BasedOn domain, auto-resize defaults to on. With one, the domain's
					// AutoResize value is used.
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn != null)
					{
						KBObject domain = KBObject.Get(Design.Model, basedOn.Key);
						value = domain.GetPropertyValue<bool>("AutoResize");
					}
					else
					{
						value = true;
					}

					return true;

				case "DatePicker":
					// Only the exact string "No" turns the date picker off. A null or any other
					// setting leaves it on.
					if (Design.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No")
						value = true;
					else
						value = false;
					return true;

				case "Theme":
					// This is an exact type comparison, so a subclass of GridColumnsNode skips
					// this branch, unlike the `is` test used for Height and Width. The item is
					// looked up through the node's own SDT and FieldSpecifier, not through the
					// bag.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						SDT gridSdt = GetSDTFromReference(SDT);
						SDTItem sdtItem = (gridSdt != null) ? gridSdt[FieldSpecifier] : null;
						if ((sdtItem != null) && (sdtItem.DBType == eDBType.BITMAP))
						{
							value = new ClassType(Design.Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(Design.Model, "Attribute_Grid");
						}
						return true;
					}

					// The nearest AttributesNode ancestor decides the theme. Under a grid or a
					// multiple selection node, every field gets Attribute_Box. Elsewhere, the
					// helper is given separate class names for plain, date, datetime and check box
					// fields.
					AttributesNode attributesNode = base.GetParent<AttributesNode>();
					if ((attributesNode != null) &&
						((attributesNode.Parent is BaseGridNode) ||
						(attributesNode.Parent is MultipleSelectionNode)))
					{
						value = new ClassType(Design.Model, "Attribute_Box");
					}
					else
					{
						value = GetDefaultThemeForItem(Design.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}
					return true;

				case "LeftTextTheme":
					// Any generator other than the enum's default value gets the TextBlock class;
					// the default generator gets SideLabel. A class is built in both branches, so
					// this case returns true.
					if ((Design.RootNode as WebFormNode).Generator != default(WebFormGenerators_Enum))
					{
						value = new ClassType(Design.Model, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(Design.Model, @"SideLabel");
					}
					return value != null;

				case "RightTextTheme":
					if ((Design.RootNode as WebFormNode).Generator != default(WebFormGenerators_Enum))
					{
						value = new ClassType(Design.Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(Design.Model, "SideLabel");
					}
					return value != null;

				case "Description":
					// Starts from an empty string, so a missing SDT or field specifier yields
					// false. An exception from the SDT indexer also yields false with a null
					// value, and so does an item whose description is empty.
					value = "";
					SDT descriptionSdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if ((descriptionSdt != null) && (properties.GetPropertyValue<string>("FieldSpecifier") != null))
					{
						try
						{
							SDTItem descriptionItem = descriptionSdt[properties.GetPropertyValue<string>("FieldSpecifier")];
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

				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;

				case "SDT":
					// Only the SDT found by walking up the parent nodes is kept here; the level is
					// discarded.
					value = GetParentSDTAndLevel(this, out level);
					return value != null;

				case "FieldSpecifier":
					// The level found by the parent search prefixes the field. For example, level
					// "Items" and Field "Code" give "Items.Code", and with no level the plain
					// field name is used. When a level exists, the concatenation is never null, so
					// the case returns true.
					GetParentSDTAndLevel(this, out level);
					if (string.IsNullOrEmpty(level))
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = level + "." + properties.GetPropertyValue<string>("Field");
					}
					return value != null;

				case "RequiredSymbol":
					// The required symbol and its theme come from the WebPanelDesignerSettings of
					// the part that owns the node.
					value = ((FormDesignerPart)Design).GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbol;
					return value != null;

				case "RequiredSymbolTheme":
					value = ((FormDesignerPart)Design).GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbolTheme;
					return value != null;
			}

			// The error message names both the property and the part header, so the failing node
			// can be found.
			throw new WebPanelDesignerException(string.Format(Errors.NodePropertyNotSupported, propertyName, GetPartHeader(this)));
		}

		// Returns the SDT item named by the bag's FieldSpecifier, or null when the SDT or the
		// specifier is missing. Unlike the Description case, an exception from the indexer is not
		// caught here.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if ((sdt != null) && (properties.GetPropertyValue<string>("FieldSpecifier") != null))
				return sdt[properties.GetPropertyValue<string>("FieldSpecifier")];
			return null;
		}
	}
}
