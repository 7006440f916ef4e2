/*
 * Supplies default values for the properties of an SDT variable node in a web panel designer,
 * while the class attributes declare the controls and hidden variables that the node contributes.
 * GetDefaultValue switches on the property name and writes the default into the out parameter. Its
 * return value tells the caller whether a usable default exists. Several defaults read other
 * properties from the same bag: ShowInSmall follows ShowInMedium, which follows ShowInLarge, and
 * Description and AlternateText depend on SDT and FieldSpecifier. Two private helpers resolve the
 * selected SDT item and test whether a based-on reference points to a bitmap domain or attribute.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.BuilderGenerator.Symbols;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CustomSkeleton;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SkeletonBeautifier;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ConditionalColumns;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control and variable name pattern embeds {InternalName}, so every node instance gets
	// its own distinct names.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleForMenu, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleForMenu, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleForMenu, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleForMenu, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleForMenu, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleForMenu, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleForMenu, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleForMenu, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleForMenu, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region GetDefaultValue

		// Returns false when a case finds no default, but an unrecognised property name throws
		// instead of returning false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			string parent;
			SDT sdt;
			WebPanelDesignerSettings settings;

			switch (propertyName)
			{
				case "SDT":
					// The parent level path from the same lookup is discarded here; only the SDT
					// reference matters, and a null result means there is no default.
					value = GetParentSDTAndLevel(this, out parent);
					return value != null;

				case "FieldSpecifier":
					parent = string.Empty;
					GetParentSDTAndLevel(this, out parent);
					// The field is qualified by the parent level when there is one: parent "Items"
					// with Field "Price" gives "Items.Price", and no parent gives just "Price".
					if (string.IsNullOrEmpty(parent))
						value = properties.GetPropertyValue<string>("Field");
					else
						value = $"{parent}.{properties.GetPropertyValue<string>("Field")}";
					return value != null;

				case "Width":
				case "Height":
					// Width and Height are left empty inside grid columns or without a BasedOn
					// object. Otherwise they are copied from GxWidth or GxHeight of the based-on
					// object. Both paths return true, so an empty string still counts as a
					// default.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || GetParent() is GridColumnsNode)
						value = "";
					else
					{
						BasedOnReference basedOnSize = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						KBObject basedOnSizeObj = (KBObject)WorkingModel.Get(basedOnSize.GetReference());
						value = basedOnSizeObj.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					}
					return true;

				case "AutoResize":
					// Without a BasedOn object the variable auto-resizes; with one, it inherits
					// that object's AutoResize setting.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
						value = true;
					else
					{
						BasedOnReference basedOnResize = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						KBObject basedOnResizeObj = (KBObject)WorkingModel.Get(basedOnResize.GetReference());
						value = basedOnResizeObj.GetPropertyValue<bool>("AutoResize");
					}
					return true;

				case "Description":
					value = "";
					// The description comes from the SDT item that FieldSpecifier addresses. A
					// throwing lookup yields null and false, and an empty description also returns
					// false.
					sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem sdtItem = (SDTItem)sdt.GetSDTItem(properties.GetPropertyValue<string>("FieldSpecifier"));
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

				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;

				case "Theme":
					// In grid columns, bitmap items get the image grid class. Elsewhere,
					// attributes inside grids or multiple-selection nodes get the box class, and
					// all others get a type-dependent default.
					if (GetParent() is GridColumnsNode)
					{
						SDTItem fieldSDT = (SDTItem)GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);
						if (fieldSDT != null && fieldSDT.Type == eDBType.BITMAP)
							value = new ClassType(WorkingModel, "Attribute_Image_Grid");
						else
							value = new ClassType(WorkingModel, "Attribute_Grid");
					}
					else
					{
						AttributesNode attributesNode = GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
							value = new ClassType(WorkingModel, "Attribute_Box");
						else
							value = GetDefaultThemeForItem(WorkingModel, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}
					return true;

				case "LeftTextTheme":
					// A generator other than the enum's default value uses the dedicated left-text
					// class; the default generator uses SideLabel.
					if ((Part.RootNode as WebFormNode).Generator != default(WebFormGenerators_Enum))
						value = new ClassType(WorkingModel, "TextBlock_LeftText");
					else
						value = new ClassType(WorkingModel, "SideLabel");
					return value != null;

				case "RightTextTheme":
					if ((Part.RootNode as WebFormNode).Generator != default(WebFormGenerators_Enum))
						value = new ClassType(WorkingModel, "TextBlock_RightText");
					else
						value = new ClassType(WorkingModel, "SideLabel");
					return value != null;

				case "RequiredSymbol":
					// The required-symbol flag and its theme are taken from the designer settings
					// rather than from the node's own properties.
					settings = GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ShowStarsInRequiredVars;
					return value != null;

				case "RequiredSymbolTheme":
					settings = GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredVarsThemeClassname;
					return value != null;

				case "ShowInMedium":
					// These cascade downward. If ShowInLarge is false and nothing is set
					// explicitly, ShowInMedium and then ShowInSmall also default to false.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInExtraSmall":
					// Only the first child of the parent is shown in extra small by default; every
					// sibling after it defaults to hidden.
					value = GetParent().Children.First() == this;
					return true;

				case "AlternateText":
					value = null;
					// AlternateText gets a default only for image items, where it reuses the
					// Description property; for every other item it stays null and the case
					// returns false.
					SDTItem imageItem = PropertyToSDTITem(properties);
					if (imageItem != null && IsImageVariable(imageItem.BasedOn, WorkingModel))
						value = properties.GetPropertyValue<string>("Description");
					return value != null;

				case "Readonly":
					// SDT variables default to read-only.
					value = true;
					return true;

				default:
					throw new WebPanelDesignerException(Constants.Messages.PROPERTY_IS_UNKNOWN.Format(propertyName, DisplayName));
			}
		}

		#endregion

		#region Private Methods

		// Returns null when the SDT cannot be resolved or FieldSpecifier is missing. Unlike the
		// Description case, it does not catch exceptions thrown by GetSDTItem.
		private SDTItem PropertyToSDTITem(Jalnora.Common.Properties.IPropertyBag properties)
		{
			SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdt == null || properties.GetPropertyValue<string>("FieldSpecifier") == null)
				return null;

			return (SDTItem)sdt.GetSDTItem(properties.GetPropertyValue<string>("FieldSpecifier"));
		}

		// Resolves the reference through WorkingModel. It returns true only for a Domain or
		// Attribute whose type is BITMAP; a null reference or any other object kind gives false.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject sdtRef = (KBObject)WorkingModel.Get(basedOnRef.GetReference());
				if (sdtRef is Jalnora.Genexus.Common.Objects.Domain && ((Domain)sdtRef).Type == eDBType.BITMAP)
					return true;

				if (sdtRef is Jalnora.Genexus.Common.Objects.Attribute && ((Jalnora.Genexus.Common.Objects.Attribute)sdtRef).Type == eDBType.BITMAP)
					return true;
			}

			return false;
		}

		#endregion
	}
}
