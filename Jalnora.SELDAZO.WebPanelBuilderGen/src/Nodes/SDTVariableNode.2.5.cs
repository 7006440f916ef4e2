/*
 * Supplies default values for the properties of an SDT variable node in the web panel designer.
 * GetDefaultValue switches on the property name and builds each default from the node's property
 * bag, its place in the designer tree, objects looked up in the Part's model, or the designer
 * settings of the Part. It returns true with a value when a default is found and false when one
 * can't be made. Any name it doesn't handle throws. The class attributes declare icons and name
 * patterns for generated controls, variables and methods, and each pattern holds an {InternalName}
 * placeholder.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.CompilerServices;
using CommonHelpers = Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Web;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Treeview;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.SuggestControl;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.View;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Resources;
using LanviRa.UI;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]

	[ControlDef("LeftText", ControlType_Enum.InternalName, ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.InternalName, ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.InternalName, ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.InternalName, ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.InternalName, ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.InternalName, ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "{InternalName}_var_RightText", true)]
	[ControlDef("Variable", ControlType_Enum.InternalName, ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.InternalName, ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer",ControlType_Enum.InternalName,  ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection",ControlType_Enum.InternalName, ControlVisibilityType_Enum.ReadOnlySetPropertyAndGetControlName, "{InternalName}_ColumnsFilterSection", true)]

	[VariableDef("Iterator", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "{InternalName}_MatchCount", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "SelectionSummary_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ReadOnlySetPropertyAndGetVariableName, "IsVisibleSDTVar_{InternalName}", true)]

	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.InternalName, MethodVisibilityType_Enum.ReadOnlySetPropertyAndGetMethodName, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Prefix, MethodVisibilityType_Enum.ReadOnlySetPropertyAndGetMethodName, "&{InternalName}.CreateItem", true)]

	[NodeDefinition("SDTVariable", false, 
		"LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), 
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field", 
		ImageProperties = "ElementRelativePosition:Visible:Required")]

	public partial class SDTVariableNode
		: 
		BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// The bag passed in can differ from the node's own SDT and FieldSpecifier members: only
		// the Theme case reads those members, and every other case reads the bag.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{					
				case "DatePicker":
					// Only the exact, case-sensitive string "No" turns the date picker off, so a
					// null or missing KB property gives true.
					if (Part.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No")
					{
						value = true;
						return true;
					}
					else
					{
						value = false;
						return true;
					}
				case "RequiredSymbol":
					// Part must be a FormDesignerPart or the cast throws. If the settings hold no
					// symbol, the result is false, so no default is applied.
					WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredAttributeSymbol;
					return value != null;

				case "RequiredSymbolTheme":
					WebPanelDesignerSettings settingsT = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsT.RequiredAttributeSymbolTheme;
					return value != null;

				case "AlternateText":
					value = null; 
					// The item is resolved from the bag, not from the node's members. Alternate
					// text copies the bag's Description only when that item exists and is
					// image-based; otherwise value stays null and the result is false.
					SDTItem alternateTextItem = PropertyToSDTITem(properties);
					if (alternateTextItem == null || !IsImageVariable(alternateTextItem.BasedOn, Part.Model))
						return false;
					value = properties.GetPropertyValue<string>("Description");
					return value != null;

				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;

				case "Description":
					// The value starts as an empty string, so a missing SDT reference or
					// FieldSpecifier skips the lookup and ends up false at the return below.
					value = "";
					Jalnora.Genexus.Common.Objects.SDT descriptionSDT = GetSDTFromReference(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"));
					if (descriptionSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							// If GetItem throws, for example on a path it can't resolve, the catch
							// returns false with a null value and doesn't fall back to the empty
							// string.
							SDTItem descriptionItem = (SDTItem)descriptionSDT.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (descriptionItem != null)
								value = descriptionItem.Description;
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
					// A null or empty Description counts as no default, so an item without a
					// description gives false.
					return !string.IsNullOrEmpty((string)value);

				case "Width":
				case "Height":
					// Width and Height are blank when the node has no BasedOn reference or sits
					// directly under a GridColumnsNode. The `is` test also matches subclasses,
					// unlike the exact type test in the Theme case.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn") == null || CurrentParent is GridColumnsNode)
					{
						value = "";
					}
					else
					{
						Jalnora.SELDAZO.Common.Types.BasedOnReference basedon = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
						Jalnora.Architecture.Common.Objects.KBObject kbO = Jalnora.Architecture.Common.Objects.KBObject.Get(Part.Model, basedon.ObjectKey);
						// The property name picks which KB property is read: "Width" reads GxWidth
						// and "Height" reads GxHeight. The result is true even when the string
						// comes back empty.
						value = kbO.GetPropertyValue<string>(propertyName =="Width" ? "GxWidth" : "GxHeight");
					}
					return true;

				case "Theme":
					// The exact GetType comparison means a subclass of GridColumnsNode is not
					// treated as a grid column here and falls through to the attributes logic
					// below.
					if (CurrentParent.GetType() == typeof(GridColumnsNode))
					{
						SDTItem itemG = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
						// Bitmap items in a grid column get the image grid class; all other item
						// types, and a null item, get the plain grid class.
						if (itemG != null && itemG.Type == Jalnora.Genexus.Common.eDBType.BITMAP)
							value = new ClassType(Part.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(Part.Model, "Attribute_Grid");
						return true;
					}
					AttributesNode attributesNode = GetParent<AttributesNode>();
					// Only the nearest AttributesNode ancestor is checked. Its direct parent
					// decides whether the box class is used, so deeper nesting inside a grid
					// doesn't count.
					if (attributesNode != null && (attributesNode.CurrentParent is BaseGridNode || attributesNode.CurrentParent is MultipleSelectionNode))
						value = new ClassType(Part.Model, "Attribute_Box");
					else
						value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;

				case "LeftTextTheme":
					// Any generator other than Default picks the TextBlock class. Both branches
					// build a non-null ClassType, so this case returns true.
					if ((Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
						value = new ClassType(Part.Model, "TextBlock_LeftText");
					else
						value = new ClassType(Part.Model, "SideLabel");
					return value != null;

				case "RightTextTheme":
					// This mirrors the left-text rule, with TextBlock_RightText for non-default
					// generators and SideLabel for Default.
					if ((Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
						value = new ClassType(Part.Model, "TextBlock_RightText");
					else
						value = new ClassType(Part.Model, "SideLabel");
					return value != null;

				case "FieldSpecifier":
					string level;
					// The level is the path of parent SDT levels above this node. With level
					// "Items" and Field "Name" the result is "Items.Name"; with no level it is
					// just "Name".
					GetParentSDTAndLevel(this, out level);
					if (string.IsNullOrEmpty(level))
						value = properties.GetPropertyValue<string>("Field");
					else
						value = (level + "." + properties.GetPropertyValue<string>("Field"));
					// If Field is null with no level, the result is false. With a level, the
					// concatenation is never null, so the result is true.
					return value != null;

				case "SDT":
					string sdtLevel;
					// Only the SDT reference is kept here and the level output is thrown away.
					// This resolves the same parent that the FieldSpecifier case builds its path
					// from.
					value = GetParentSDTAndLevel(this, out sdtLevel);
					return value != null;

				case "ShowInSmall":
					// Visibility cascades downward: ShowInSmall copies the bag's ShowInMedium,
					// which in turn defaults to ShowInLarge.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInExtraSmall":
					// Only the first child of the parent node is shown by default at the
					// extra-small size, so in a list of columns only the leading one is visible
					// there.
					value = CurrentParent.Children.First() == this;
					return true;

				case "Readonly":
					value = true;
					return true;

				case "AutoResize":
					// Without a BasedOn reference, AutoResize is on. Otherwise it copies the
					// AutoResize property of the referenced KB object, fetched from the Part's
					// model by its object key.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn") == null)
					{
						value = true;
					}
					else
					{
						Jalnora.SELDAZO.Common.Types.BasedOnReference basedon1 = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
						Jalnora.Architecture.Common.Objects.KBObject kbO = Jalnora.Architecture.Common.Objects.KBObject.Get(Part.Model, basedon1.ObjectKey);
						value = kbO.GetPropertyValue<bool>("AutoResize");
					}
					return true;

				default: 
					// Every property that asks this node for a default must have a case above;
					// otherwise this exception, naming the property and the node's InternalName,
					// is raised.
					throw new WebPanelDesignerException(string.Format(InternalNames.PropertyMissingFormat, propertyName, InternalName));
			}
		}
	}

}
