/*
 * Supplies default values for the properties of a designer node that shows one field of a
 * structured data type; the class attributes declare the node, and the variables and controls it
 * creates whose names are built from its internal name. GetDefaultValue switches on the property
 * name. Each case builds its value from one of these sources: other entries in the passed property
 * bag, the node's place in the designer tree, the web panel designer settings, or the object
 * referenced by BasedOn. It returns a flag that tells whether the out value should be used. Two
 * private helpers resolve the SDT item from the bag and check whether a BasedOn reference points
 * to a bitmap domain or attribute.
 */
using System;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible=false,
		InternalNameDescription="Name",
		CaptionProperties="SDT:Field"
	)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ProceduralAndWebPanel, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ProceduralAndWebPanel, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ProceduralAndWebPanel, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ProceduralAndWebPanel, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable" , ControlType_Enum.Link , ControlVisibilityType_Enum.ProceduralAndWebPanel, "SDTVar_{InternalName}", true)]
	[ControlDef("ContextHelpImage" , ControlType_Enum.Link , ControlVisibilityType_Enum.ProceduralAndWebPanel, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Label" , ControlType_Enum.Link , ControlVisibilityType_Enum.ProceduralAndWebPanel, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText" , ControlType_Enum.Link , ControlVisibilityType_Enum.ProceduralAndWebPanel, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText" , ControlType_Enum.Link , ControlVisibilityType_Enum.ProceduralAndWebPanel, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectorTextBlock" , ControlType_Enum.Link , ControlVisibilityType_Enum.ProceduralAndWebPanel, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection" , ControlType_Enum.Link , ControlVisibilityType_Enum.ProceduralAndWebPanel, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock" , ControlType_Enum.Link , ControlVisibilityType_Enum.ProceduralAndWebPanel, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer" , ControlType_Enum.Link , ControlVisibilityType_Enum.ProceduralAndWebPanel, "Table_Container_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Theme":
				{
					// An exact type comparison, so a subclass of GridColumnsNode does not take
					// this branch, unlike the `is` checks in the Width and Height cases.
					if (NodeParent.GetType() == typeof(GridColumnsNode))
					{
						// Bitmap fields shown as grid columns get the image grid class; every
						// other field, and an item that cannot be resolved, gets the plain grid
						// class.
						var sdtItem = GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
						if (sdtItem != null && sdtItem.Type == eDBType.BITMAP)
							value = new ClassType(Model, "Attribute_Image_Grid");
						else
							value = new ClassType(Model, "Attribute_Grid");
						return true;
					}
					// The box class applies only when the AttributesNode found by GetParent sits
					// directly under a grid or multiple-selection node; otherwise four candidate
					// class names go to GetDefaultThemeForItem.
					var parentAttributeNode = GetParent<AttributesNode>();
					if (parentAttributeNode != null && (parentAttributeNode.NodeParent is BaseGridNode || parentAttributeNode.NodeParent is MultipleSelectionNode))
						value = new ClassType(Model, "Attribute_Box");
					else
						value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;
				}
				case "DescriptionTheme":
				{
					value = GetDefaultDescriptionThemeValue();
					return true;
				}
				case "AlternateText":
				{
					// Starts as null, so an unresolved item or a non-image variable returns false
					// and no alternate text is proposed.
					value = null;
					var sdtItem = PropertyToSDTITem(properties);
					if (sdtItem != null && IsImageVariable(sdtItem.BasedOn, Model))
						value = properties.GetPropertyValue<string>("Description");
					return value != null;
				}
				case "FieldSpecifier":
				{
					string parentSDTString = string.Empty;
					// The out argument receives the path of the enclosing SDT; a non-empty path
					// qualifies the field, so parent "Items" with Field "Name" gives "Items.Name".
					GetParentSDTAndLevel(this, out parentSDTString);
					if (!string.IsNullOrEmpty(parentSDTString))
						value = parentSDTString + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					return value != null;
				}
				case "Description":
				{
					// Starts empty so that a missing SDT or FieldSpecifier falls through to the
					// final check and returns false.
					value = "";
					var sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							var sdtItem = GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
							if (sdtItem != null)
								value = sdtItem.Description;
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
					return !string.IsNullOrEmpty((string)value);
				}
				case "Width":
				{
					var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					// No BasedOn, or any grid column parent including subclasses, yields an empty
					// width rather than one copied from the based-on object.
					if (basedOn == null || NodeParent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					KBObject basedOnObject = KBObject.Get(Model, basedOn.ObjKey);
					value = basedOnObject.GetPropertyValue<string>("GxWidth");
					return true;
				}
				case "Readonly":
				{
					// SDT fields are read-only unless the user overrides this.
					value = true;
					return true;
				}
				case "SDT":
				{
					// The method's return value is the default SDT reference; the path from the
					// out parameter is not used here.
					value = GetParentSDTAndLevel(this, out string parentSDTString);
					return value != null;
				}
				case "ShowInSmall":
				{
					// Visibility defaults cascade downward: small copies medium, and medium copies
					// large.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				}
				case "ShowInMedium":
				{
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				}
				case "RequiredSymbol":
				{
					// Assumes the designer part is a FormDesignerPart; a null symbol in the
					// settings gives false.
					value = ((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbol;
					return value != null;
				}
				case "RequiredSymbolTheme":
				{
					value = ((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbolTheme;
					return value != null;
				}
				case "AutoResize":
				{
					// Unlike Width and Height, the grid column parent is not checked, and with no
					// BasedOn the field auto-resizes by default.
					var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
					{
						value = true;
						return true;
					}
					KBObject basedOnObject = KBObject.Get(Model, basedOn.ObjKey);
					value = basedOnObject.GetPropertyValue<bool>("AutoResize");
					return true;
				}
				case "Height":
				{
					var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null || NodeParent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					KBObject basedOnObject = KBObject.Get(Model, basedOn.ObjKey);
					value = basedOnObject.GetPropertyValue<string>("GxHeight");
					return true;
				}
				case "LeftTextTheme":
				{
					// The Abstract generator uses SideLabel for both left and right text, while
					// other generators use side-specific text block classes.
					if ((DesignerPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						value = new ClassType(Model, "TextBlock_LeftText");
					else
						value = new ClassType(Model, "SideLabel");
					return value != null;
				}
				case "RightTextTheme":
				{
					if ((DesignerPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						value = new ClassType(Model, "TextBlock_RightText");
					else
						value = new ClassType(Model, "SideLabel");
					return value != null;
				}
				case "ShowInExtraSmall":
				{
					// Only the first child of the parent node is shown in extra small by default.
					value = NodeParent.Nodes.First() == this;
					return true;
				}
				default:
					// Any property name without a case throws, so every property routed to this
					// method needs a branch above.
					throw new WebPanelDesignerException(string.Format(Resources.NotSupportedPropertyException, propertyName, this.ToString()));
			}
		}

		// Returns null when the bag has no resolvable SDT or no FieldSpecifier; otherwise the item
		// comes from GetSDTItem.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			var sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdt == null || properties.GetPropertyValue<string>("FieldSpecifier") == null)
				return null;
			return GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
		}

		// True only when the reference resolves to a Domain or Attribute whose type is BITMAP; a
		// null reference or an object that cannot be found gives false.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
				return false;
			KBObject basedOnObject = KBObject.Get(model, basedOnRef.ObjKey);
			if (basedOnObject == null)
				return false;
			if (basedOnObject is Domain && ((Domain)basedOnObject).Type == eDBType.BITMAP)
				return true;
			if (basedOnObject is Jalnora.Genexus.Common.Objects.Attribute && ((Jalnora.Genexus.Common.Objects.Attribute)basedOnObject).Type == eDBType.BITMAP)
				return true;
			return false;
		}
	}
}
