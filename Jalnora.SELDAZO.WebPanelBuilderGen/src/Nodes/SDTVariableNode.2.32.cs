/*
 * Supplies the default values of a designer node that stands for one field of a structured data
 * type variable on a web form, and declares through attributes the controls and variables that go
 * with each node, named from patterns holding {InternalName}. GetDefaultValue switches on the
 * property name. Its defaults come from the root form's designer settings, the root model, the
 * node's place under its parent, the object named by BasedOn, or other properties in the same bag.
 * The return value tells the caller whether a usable default was found, and an unknown name
 * throws. PropertyToSDTITem resolves the bag's SDT reference and field specifier to the item they
 * name.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.CustomTypes;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("Label",	ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "SDTVar_{InternalName}", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "{InternalName}_var_ContextHelpImage", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.FormAndGrid, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.FormAndGrid, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDefAttribute("GridSettingsContainer", ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.FormAndGrid, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.LabelControl, ControlVisibilityType_Enum.FormAndGrid, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.FormAndGrid, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{	
		#region INodeGetDefaultValue Members

		/// <summary>
		/// Sets value and returns true when a default exists. Several cases return false when the
		/// lookup gives null or an empty string. Any property name without a case throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RequiredSymbol":
					// The root node is cast to FormDesignerPart, so a root of another type throws
					// here.
					WebPanelDesignerSettings containerSettings = ((FormDesignerPart)GetRootNode()).GetSettingsProperties<WebPanelDesignerSettings>();
					value = containerSettings.SDT.ShowRequiredSymbol;
					// A null setting returns false, so the caller sees no default.
					return value != null;
				case "RequiredSymbolTheme":
					 containerSettings = ((FormDesignerPart)GetRootNode()).GetSettingsProperties<WebPanelDesignerSettings>();
					value = containerSettings.SDT.RequiredSymbolTheme;
					return value != null;
				case "LeftTextTheme":
					// The Bootstrap generator gets its own left-text class, and every other
					// generator uses "SideLabel".
					if (GetWebFormGenerator(this) == WebFormGenerators_Enum.BootstrapWebForm)
						value = new ClassType(GetRootModel(this), "TextBlock_LeftText");
					else
					   value = new ClassType(GetRootModel(this), "SideLabel");
					return true;
				case "RightTextTheme":
					if (GetWebFormGenerator(this) == WebFormGenerators_Enum.BootstrapWebForm)
						value = new ClassType(GetRootModel(this), "TextBlock_RightText");
					else
						value = new ClassType(GetRootModel(this), "SideLabel");
					return true;
				case "AlternateText":
					value = null;
					SDTItem sDTItem = PropertyToSDTITem(properties);
					// Alternate text is only given for image items, and it is copied from the
					// node's Description.
					if (sDTItem != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)sDTItem.BasedOn, GetRootModel(this)))
						value = properties.GetPropertyValue<string>("Description");
					return value != null;
				case "Width":
				case "Height":
					// With no BasedOn reference, or inside grid columns, width and height default
					// to an empty string.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					else
					{
						Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOnRef = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
						KBObject baseKBObject = KBObject.Get(GetRootModel(this), basedOnRef.Reference);
						// Width reads GxWidth and Height reads GxHeight from the object that
						// BasedOn refers to.
						value = baseKBObject.GetPropertyValue<string>((propertyName == "Width") ? "GxWidth" : "GxHeight");
						return true;
					}
				case "ShowInMedium":
					// Each breakpoint defaults to the next larger one: ShowInMedium follows
					// ShowInLarge, and ShowInSmall follows ShowInMedium.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent shows at extra-small size by default.
					value = Parent.Children.First() == this;
					return true;
				case "AutoResize":
					// Without a BasedOn reference, AutoResize defaults to true. Otherwise it is
					// read from the referenced object.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null)
					{
						value = true;
						return true;
					}
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference autoResizeBasedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					KBObject autoResizeObject = KBObject.Get(GetRootModel(this), autoResizeBasedOn.Reference);
					value = autoResizeObject.GetPropertyValue<bool>("AutoResize");
					return true;
				case "SDT":
					// Only the enclosing SDT is kept, and its level path is discarded.
					value = GetParentSDTAndLevel(this, out _);
					return value != null;
				case "FieldSpecifier":
					string level = string.Empty;
					// The level path becomes a prefix: level "Items" with field "Price" gives
					// "Items.Price", and an empty level gives the field alone.
					GetParentSDTAndLevel(this, out level);
					if (!string.IsNullOrEmpty(level))
						value = string.Concat(level, ".", properties.GetPropertyValue<string>("Field"));
					else
						value = properties.GetPropertyValue<string>("Field");
					return value != null;
				case "Readonly":
					value = true;
					return true;
				case "Description":
					value = "";
					Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							// The indexer lookup may throw for a specifier that doesn't resolve.
							// Any exception is treated as no default.
							SDTItem sdtItem = (SDTItem)sdt[properties.GetPropertyValue<string>("FieldSpecifier")];
							if (sdtItem != null)
								value = sdtItem.Description;
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
					// An empty description counts as no default. This also covers the case where
					// the SDT or the specifier is missing.
					return !string.IsNullOrEmpty((string)value);
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "DatePicker":
					// DatePicker is false only when the model property is exactly "No". Any other
					// value, null included, gives true.
					if (((PropertiesObject)((FormDesignerPart)GetRootNode()).Model).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") == "No")
						value = false;
					else
						value = true;
					return true;
				case "Theme":
					// This is an exact type check, so a subclass of GridColumnsNode doesn't match
					// here, unlike the "is" test used for Width and Height.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						// Inside grid columns, bitmap items get the image grid class and all other
						// items get the plain grid class.
						SDTItem gridItem = (SDTItem)GetSDTFromReference(SDT)[FieldSpecifier];
						if (gridItem != null && gridItem.Type == eDBType.BITMAP)
							value = new ClassType(GetRootModel(this), "Attribute_Image_Grid");
						else
							value = new ClassType(GetRootModel(this), "Attribute_Grid");
						return true;
					}

					AttributesNode attributesNode = GetParent<AttributesNode>();
					// An attributes container whose parent is a grid or a multiple selection gives
					// the "Attribute_Box" class.
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
					{
						value = new ClassType(GetRootModel(this), "Attribute_Box");
						return true;
					}

					// In all remaining cases, four candidate class names go to
					// GetDefaultThemeForItem, which picks one for the item.
					value = GetDefaultThemeForItem(GetRootNode().GetRootModel(), "Attribute_Trn", "Attribute_TrnDate",
																		"Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;
			}
			// The message names both the property and the node, which helps trace a missing
			// default.
			throw new WebPanelDesignerException(string.Format("No default value is defined for property '{0}' in node '{1}'.", propertyName, Name));
		}		
		#endregion

		#region Private methods

		/// <summary>
		/// Returns null when the SDT reference resolves to nothing or the field specifier is null.
		/// Otherwise it returns the indexer result cast to SDTItem, with no exception handling,
		/// unlike the Description case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			Jalnora.Genexus.Common.Objects.SDT SDT = GetSDTFromReference(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"));
			if (SDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return (SDTItem)SDT[properties.GetPropertyValue<string>("FieldSpecifier")];
			}
			return null;
		}
		#endregion
	}
}
