/*
 * Supplies the default values of a designer node that shows a field of a structured data type
 * (SDT) variable on a web panel. GetDefaultValue switches on the property name and builds each
 * default from the parent SDT and level, the object named by BasedOn, the designer settings, the
 * root form's generator or the type of the parent node. Some defaults read other properties of the
 * same bag, so ShowInSmall, ShowInMedium and ShowInLarge form a chain, and Description and
 * AlternateText hang on SDT and FieldSpecifier. Property names it does not handle raise a
 * WebPanelDesignerException.
 */
using System;
using System.Linq;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof (LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Variable", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "SDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Label", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBoxTwoStates, ControlVisibilityType_Enum.MayBeRequiredInDesignertime, "{InternalName}_var_LeftText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.MayBeRequiredInDesignertime, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.MayBeRequiredInDesignertime, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.MayBeRequiredInDesignertime, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.MayBeRequiredInDesignertime, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.MayBeRequiredInDesignertime, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.MayBeRequiredInDesignertime, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.MayBeRequiredInDesignertime, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.MayBeRequiredInDesignertime, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.SubroutineC, MethodVisibilityType_Enum.MayBeRequiredInDesignertime, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.MayBeRequiredInDesignertime, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		// Returns true when value holds a usable default and false when none could be found;
		// several cases return true even with an empty string, so callers must not treat the
		// result as "value is non-empty".
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDT sDT;
			string text;
			KBModel model;
			WebPanelDesignerSettings settingsProperties;
			BasedOnReference basedOn;
			KBObject basedOnObject;
			SDTItem sDTItem;
			AttributesNode attributesNode;
			switch (propertyName)
			{
			case "SDT":
				// The level found beside the SDT is ignored here; a null SDT gives false.
				value = GetParentSDTAndLevel(this, out text);
				return value != null;
			case "FieldSpecifier":
				text = string.Empty;
				GetParentSDTAndLevel(this, out text);
				// With level "Items" and Field "Name" the specifier becomes "Items.Name"; with no
				// level it is just "Name", and a null Field gives false.
				if (!string.IsNullOrEmpty(text))
				{
					value = string.Concat(text, ".", properties.GetPropertyValue<string>("Field"));
				}
				else
				{
					value = properties.GetPropertyValue<string>("Field");
				}
				return value != null;
			case "Width":
			case "Height":
				basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				// Grid columns and fields with no BasedOn get an empty size and still return true,
				// so the designer counts the empty string as the default.
				if (basedOn == null || base.Parent is GridColumnsNode)
				{
					value = "";
					return true;
				}
				model = ((FormDesignerPart)base.Designer).Model;
				basedOnObject = KBObject.Get(model, basedOn.ObjectKey);
				// The size is copied from the BasedOn object, with Width read from its GxWidth
				// property and Height from GxHeight.
				value = ((PropertiesObject)basedOnObject).GetPropertyValue<string>((propertyName == "Width") ? "GxWidth" : "GxHeight");
				return true;
			case "AutoResize":
				basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				// Without a BasedOn object, auto-resize is on by default.
				if (basedOn == null)
				{
					value = (object)true;
					return true;
				}
				model = ((FormDesignerPart)base.Designer).Model;
				basedOnObject = KBObject.Get(model, basedOn.ObjectKey);
				value = (object)((PropertiesObject)basedOnObject).GetPropertyValue<bool>("AutoResize");
				return true;
			case "RequiredSymbol":
				settingsProperties = ((FormDesignerPart)base.Designer).GetSettingsProperties<WebPanelDesignerSettings>();
				value = settingsProperties.RequiredSymbol;
				return value != null;
			case "RequiredSymbolTheme":
				settingsProperties = ((FormDesignerPart)base.Designer).GetSettingsProperties<WebPanelDesignerSettings>();
				value = settingsProperties.RequiredSymbolTheme;
				return value != null;
			case "DescriptionTheme":
				value = GetDefaultDescriptionThemeValue();
				return true;
			case "DatePicker":
				// Any value of the KB object's idUSE_WEB_DATEPICKER property other than "No",
				// including null, turns the date picker on.
				value = (object)(((PropertiesObject)((FormDesignerPart)base.Designer).KBObject).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No");
				return true;
			case "Theme":
				model = ((FormDesignerPart)base.Designer).Model;
				// This is an exact type test, unlike the "is" test used for Width and Height, so a
				// node whose parent is a subclass of GridColumnsNode falls through to the
				// attribute-box and transaction themes below.
				if (base.Parent.GetType() == typeof(GridColumnsNode))
				{
					sDTItem = (SDTItem)GetSDTFromReference(SDT).SelectSingleItemByFullyQualifiedSpecifier(FieldSpecifier);
					// Inside a grid, bitmap fields get the image grid class and every other field
					// type gets the plain grid class; a field specifier that finds no item also
					// takes the plain class.
					if (sDTItem != null && sDTItem.Type == eDBType.BITMAP)
					{
						value = new ClassType(model, "Attribute_Image_Grid");
					}
					else
					{
						value = new ClassType(model, "Attribute_Grid");
					}
					return true;
				}
				attributesNode = base.GetParent<AttributesNode>();
				// Fields in an attributes group owned by a grid or a multiple-selection node use
				// the box class; everywhere else the choice among the transaction, date, date-time
				// and check-box classes is left to GetDefaultThemeForItem.
				if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
				{
					value = new ClassType(model, "Attribute_Box");
				}
				else
				{
					value = GetDefaultThemeForItem(model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
				}
				return true;
			case "Description":
				value = "";
				sDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
				// The description is looked up only when both SDT and FieldSpecifier are set; a
				// failing lookup yields null and false, and an empty or missing description also
				// returns false.
				if (sDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					try
					{
						sDTItem = (SDTItem)sDT.SelectSingleItemByFullyQualifiedSpecifier(properties.GetPropertyValue<string>("FieldSpecifier"));
						if (sDTItem != null)
						{
							value = sDTItem.Description;
						}
					}
					catch (System.Exception)
					{
						value = null;
						return false;
					}
				}
				return !string.IsNullOrEmpty((string)value);
			case "LeftTextTheme":
				model = ((FormDesignerPart)base.Designer).Model;
				// The abstract form generator uses the SideLabel class for both side texts, and
				// every other generator uses the TextBlock_LeftText or TextBlock_RightText class.
				if ((((FormDesignerPart)base.Designer).RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
				{
					value = new ClassType(model, "TextBlock_LeftText");
				}
				else
				{
					value = new ClassType(model, "SideLabel");
				}
				return value != null;
			case "RightTextTheme":
				model = ((FormDesignerPart)base.Designer).Model;
				if ((((FormDesignerPart)base.Designer).RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
				{
					value = new ClassType(model, "TextBlock_RightText");
				}
				else
				{
					value = new ClassType(model, "SideLabel");
				}
				return value != null;
			case "ShowInSmall":
				// The responsive flags cascade from larger to smaller screens: ShowInSmall takes
				// the value of ShowInMedium, which in turn takes ShowInLarge.
				value = (object)properties.GetPropertyValue<bool>("ShowInMedium");
				return true;
			case "ShowInMedium":
				value = (object)properties.GetPropertyValue<bool>("ShowInLarge");
				return true;
			case "ShowInExtraSmall":
				// Only the first child of the parent node is shown on extra-small screens by
				// default; for example, the second field in a row gets false.
				value = (object)(System.Linq.Enumerable.First<BaseDesignerNode>(base.Parent.GetChildNodes()) == this);
				return true;
			case "Readonly":
				// SDT variable fields start read-only.
				value = (object)true;
				return true;
			case "AlternateText":
				value = null;
				// Alternate text defaults to the field's Description only when the item's BasedOn
				// is an image; for other fields the value is null and the result is false.
				sDTItem = PropertyToSDTITem(properties);
				if (sDTItem != null && IsImageVariable(sDTItem.BasedOn, ((FormDesignerPart)base.Designer).Model))
				{
					value = properties.GetPropertyValue<string>("Description");
				}
				return value != null;
			default:
				// Any property name not listed above is reported with this node's description in
				// the message.
				throw new WebPanelDesignerException(string.Format(Messages.NotExpectedValue, propertyName, GetDescription(this)));
			}
		}
	}
}
