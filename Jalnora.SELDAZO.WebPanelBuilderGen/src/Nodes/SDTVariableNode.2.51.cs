/*
 * Supplies default values for the designer properties of a node that places an SDT variable on a
 * web panel form. GetDefaultValue switches on the property name and builds each default from other
 * values in the same property bag, from the model object that BasedOn points to, from the node's
 * position under its parent, or from the panel's designer settings. PropertyToSDTITem resolves the
 * SDT item that the bag's SDT and FieldSpecifier name, and IsImageVariable checks whether a
 * BasedOn reference is a bitmap domain or attribute; together they decide the AlternateText
 * default. A property name with no case raises a designer exception.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Controls;
using Jalnora.Core.UI.Commands;
using LanviRa.Resources;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef and ControlDef patterns embed {InternalName}, so for a node named Customer
	// the Variable control pattern reads SDTVar_Customer and the row selection variable
	// S_Customer.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType.Private, @"SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType.Private, @"S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType.Private, @"GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType.Private, @"IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType.GeneratedWithDynamicName, ControlVisibilityType.Private, @"TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType.GeneratedWithDynamicName, ControlVisibilityType.Private, @"Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType.GeneratedWithDynamicName, ControlVisibilityType.Private, @"{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType.GeneratedWithDynamicName, ControlVisibilityType.Private, @"{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType.GeneratedWithDynamicName, ControlVisibilityType.Private, @"{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType.GeneratedWithDynamicName, ControlVisibilityType.Private, @"TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType.GeneratedWithDynamicName, ControlVisibilityType.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Variable", ControlType.GeneratedWithDynamicName, ControlVisibilityType.Private, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region INodeGetDefaultValue Members

		// Returns true when value holds a usable default; several cases return whether value is
		// non-null or non-empty, while Width, Height, AutoResize, Theme, ShowIn* and
		// DescriptionTheme return true even when value is an empty string.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			Jalnora.Genexus.Common.Objects.SDT sdt;
			string parentSdtName;
			SDTItem item;
			BasedOnReference basedOn;
			KBObject basedOnObj;
			WebPanelDesignerSettings settings;
			AttributesNode attributesNode;

			switch (propertyName)
			{
				case "Readonly":
					value = true;
					return true;
				case "FieldSpecifier":
					{
						parentSdtName = string.Empty;
						// GetParentSDTAndLevel fills parentSdtName; with parent "Order" and Field
						// "Line" the specifier becomes "Order.Line", and with no parent name it is
						// just "Line".
						GetParentSDTAndLevel(this, out parentSdtName);
						value = string.IsNullOrEmpty(parentSdtName) ? properties.GetPropertyValue<string>("Field")
							: parentSdtName + "." + properties.GetPropertyValue<string>("Field");
						// The result can be null only when there is no parent name and Field
						// itself is null.
						return value != null;
					}
				case "AlternateText":
					{
						value = null;
						item = PropertyToSDTITem(properties);
						// Only items based on a bitmap domain or attribute take their Description
						// as alternate text; every other item yields null and false.
						if (item != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)item.BasedOn, Part.Model))
						{
							value = properties.GetPropertyValue<string>("Description");
						}
						return value != null;
					}
				case "Width":
					{
						// Columns inside a grid, and variables with no BasedOn, get an empty width
						// rather than one taken from a model object.
						if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || GetParent() is GridColumnsNode)
						{
							value = "";
						}
						else
						{
							basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
							// KBObject.Get returns null when BasedOn points to a deleted object,
							// and the width is then left empty.
							basedOnObj = KBObject.Get(Part.Model, basedOn.ObjKey);
							value = basedOnObj != null ? basedOnObj.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight") : "";
						}
						return true;
					}
				case "Height":
					{
						if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || GetParent() is GridColumnsNode)
						{
							value = "";
						}
						else
						{
							basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
							basedOnObj = KBObject.Get(Part.Model, basedOn.ObjKey);
							// In this case the ternary selects GxHeight from the based-on object,
							// and a missing object again gives an empty string.
							value = basedOnObj != null ? basedOnObj.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight") : "";
						}
						return true;
					}
				case "ShowInSmall":
					{
						// ShowInSmall defaults to ShowInMedium, which in turn defaults to
						// ShowInLarge, so an unset smaller size follows the next larger one.
						value = properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
					}
				case "ShowInMedium":
					{
						value = properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
					}
				case "ShowInExtraSmall":
					{
						// Only the first child of the parent is shown on extra-small screens by
						// default.
						value = GetParent().Children.First() == this;
						return true;
					}
				case "AutoResize":
					{
						if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
						{
							value = true;
						}
						else
						{
							basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
							basedOnObj = KBObject.Get(Part.Model, basedOn.ObjKey);
							// AutoResize defaults to true unless a resolvable based-on object
							// supplies its own AutoResize value.
							value = basedOnObj != null ? basedOnObj.GetPropertyValue<bool>("AutoResize") : true;
						}
						return true;
					}
				case "Theme":
					{
						// This compares the exact type, so a subclass of GridColumnsNode skips
						// this branch, unlike the is checks used for Width and Height.
						if (GetParent().GetType() == typeof(GridColumnsNode))
						{
							item = GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
							// Bitmap items in a grid column get the image grid class; every other
							// item type gets the plain grid class.
							if (item != null && item.Type == eDBType.BITMAP)
							{
								value = new ClassType(Part.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(Part.Model, "Attribute_Grid");
							}
							return true;
						}

						attributesNode = GetParent<AttributesNode>();
						// Variables in an attributes block directly under a grid or a multiple
						// selection node use the box class; all others fall back to the
						// transaction classes chosen by GetDefaultThemeForItem.
						if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
						{
							value = new ClassType(Part.Model, "Attribute_Box");
						}
						else
						{
							value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}

						return true;
					}
				case "SDT":
					{
						// The default SDT is the reference that GetParentSDTAndLevel returns; the
						// parent name it also produces is not used here.
						value = GetParentSDTAndLevel(this, out parentSdtName);
						return value != null;
					}
				case "RequiredSymbolTheme":
					{
						// Both required-symbol defaults come from the panel-wide designer
						// settings, which requires Part to be a FormDesignerPart.
						settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						return value != null;
					}
				case "RequiredSymbol":
					{
						settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						return value != null;
					}
				case "LeftTextTheme":
					{
						// The HTML generator uses SideLabel for side texts; any other generator
						// uses the TextBlock_LeftText class.
						if ((Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators.Html)
						{
							value = new ClassType(Part.Model, "TextBlock_LeftText");
						}
						else
						{
							value = new ClassType(Part.Model, "SideLabel");
						}
						return value != null;
					}
				case "RightTextTheme":
					{
						if ((Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators.Html)
						{
							value = new ClassType(Part.Model, "TextBlock_RightText");
						}
						else
						{
							value = new ClassType(Part.Model, "SideLabel");
						}
						return value != null;
					}
				case "DescriptionTheme":
					{
						value = GetDefaultDescriptionThemeValue();
						return true;
					}
				case "Description":
					{
						value = "";
						sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						// The description is looked up only when the SDT resolves and a
						// FieldSpecifier is present; otherwise it stays empty and the method
						// returns false.
						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								item = GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
								if (item != null)
									value = item.Description;
							}
							catch (System.Exception)
							{
								// Any exception from resolving the item turns into a null value
								// and false instead of propagating.
								value = null;
								return false;
							}
						}
						return !string.IsNullOrEmpty((string)value);
					}
				default:
					// The message carries both the property name and the node ID, which identifies
					// the node that asked for the unsupported property.
					throw new WebPanelDesignerException(string.Format(Strings.NodePropertyNotInBag, propertyName, ID));
			}
		}

		// <summary>
		// Gets the SDT Item that a designer property mapates to
		// </summary>
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			Jalnora.Genexus.Common.Objects.SDT ddt;

			ddt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			// Returns null when the SDT reference does not resolve or when FieldSpecifier is null.
			if (ddt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				return GetSDTItem(ddt, properties.GetPropertyValue<string>("FieldSpecifier"));

			return null;
		}

		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				// Gives true only when the reference resolves to a Domain or an Attribute of type
				// BITMAP; a null reference or a missing object gives false.
				KBObject obj = KBObject.Get(model, basedOnRef.ObjKey);
				return obj != null && (((obj is Domain) && (((Domain)obj).Type == eDBType.BITMAP)) ||
							(obj is Jalnora.Genexus.Common.Objects.Attribute) && (((Jalnora.Genexus.Common.Objects.Attribute)obj).Type == eDBType.BITMAP));
			}
			return false;
		}
		#endregion
	}
}
