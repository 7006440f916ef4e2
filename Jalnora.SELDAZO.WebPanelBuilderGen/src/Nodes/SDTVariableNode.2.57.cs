/*
 * Supplies default property values for a designer node that shows one field of an SDT variable,
 * along with helpers that resolve that field and test whether it holds an image. GetDefaultValue
 * switches on the property name and builds each default from the node's property bag, its parent
 * nodes, objects in the model, or the designer settings. It returns whether a default was produced
 * and throws for any name it does not handle. Some defaults depend on others: ShowInSmall reads
 * ShowInMedium, which reads ShowInLarge. AlternateText uses Description only when the resolved
 * item is based on an image domain or attribute.
 */
using System;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control and variable name is built from a template around the node's InternalName, so a
	// node named Customer gets a variable control named SDTVar_Customer.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		CaptionProperties = "SDT:Field", InternalNameVisible = false, InternalNameDescription = "Name")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.OnlyDesigner, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.OnlyDesigner, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.OnlyDesigner, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.OnlyDesigner, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.None, "GridKey_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.OnlyDesigner, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.OnlyDesigner, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.None, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.None, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.OnlyDesigner, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.OnlyDesigner, "SDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.None, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode :
		BaseDesignerNode,
		INoSkip,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IVariablesGenerator,
		IGridSDTVariableNode,
		IGridItem,
		IGetAvailableConditionalColumnClasses
	{

		// Returns true when value holds a usable default; several cases return false when the
		// computed value is null or empty.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
			// Filled through the out parameter of GetParentSDTAndLevel in the FieldSpecifier and
			// SDT cases.
			string level;
			switch (propertyName)
			{
				// Each smaller breakpoint defaults to the next larger one.
				case "ShowInSmall":
					value = (object)properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "Readonly":
					value = (object)true;
					return true;
				case "AutoResize":
					// When BasedOn is set, the same-named property is copied from the referenced
					// object, which is cast to PropertiesObject; otherwise the default is true.
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOnReference = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					if (null != basedOnReference)
					{
						KBObject baseDomain = this.WCFPart.Model.Objects.Get(basedOnReference);
						value = (object)((PropertiesObject)baseDomain).GetPropertyValue<bool>(propertyName);
						return true;
					}
					else
						value = (object)true;
					return true;
				case "Theme":
					// The exact type comparison means subclasses of GridColumnsNode fall through
					// to the checks below.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						if (((SDTItem)GetSDTFromReference(SDT).Get(FieldSpecifier)).Type != eDBType.IMAGE)
						{
							value = new ClassType(this.WCFPart.Model, "Attribute_Grid");
						}
						else
						{
							value = new ClassType(this.WCFPart.Model, "Attribute_Image_Grid");
						}
						return true;
					}
					AttributesNode attributesNode = this.GetParent<AttributesNode>();
					// Attributes placed inside a grid or a multiple selection get a box class;
					// otherwise GetDefaultThemeForItem chooses from the four candidate class
					// names.
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
					{
						value = new ClassType(this.WCFPart.Model, "Attribute_Box");
					}
					else
					{
						value = GetDefaultThemeForItem(this.WCFPart.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}
					return true;
				case "Description":
					value = "";
					SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					// Value starts empty; an exception while resolving the item yields null and
					// false, and true is returned only for a non-empty description.
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem sdtItem = (SDTItem)sdt.Get(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (sdtItem != null)
							{
								value = sdtItem.Description;
							}
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
					return !String.IsNullOrEmpty((String)value);
				case "FieldSpecifier":
					level = string.Empty;
					// The level prefix is joined to the field name with a dot, so level "Items"
					// and Field "Price" give "Items.Price"; with no level the bare field name is
					// used.
					GetParentSDTAndLevel(this, out level);
					if (!String.IsNullOrEmpty(level))
					{
						value = level + "." + properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					return null != value;
				case "SDT":
					// Only the SDT reference is needed here; the level output is discarded.
					value = GetParentSDTAndLevel(this, out level);
					return null != value;
				case "LeftTextTheme":
					// Any generator other than the enum's default value gets the text-block class;
					// the default generator gets SideLabel, so this case always returns true.
					if ((this.WCFPart.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
					{
						value = (object)new ClassType(this.WCFPart.Model, "TextBlock_LeftText");
					}
					else
					{
						value = (object)new ClassType(this.WCFPart.Model, "SideLabel");
					}
					return null != value;
				case "RightTextTheme":
					// Mirrors LeftTextTheme with the right-text class.
					if ((this.WCFPart.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
					{
						value = (object)new ClassType(this.WCFPart.Model, "TextBlock_RightText");
					}
					else
					{
						value = (object)new ClassType(this.WCFPart.Model, "SideLabel");
					}
					return null != value;
				case "AlternateText":
					value = null;
					// Only items based on an image domain or attribute reuse Description as the
					// alternate text; every other case leaves null and returns false.
					SDTItem item = PropertyToSDTITem(properties);
					if (item != null && IsImageVariable(item.BasedOn, this.WCFPart.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return null != value;
				case "RequiredSymbolTheme":
					// The required-symbol theme and the symbol itself come from the designer-wide
					// settings, not from the node.
					WebPanelDesignerSettings settings = ((FormDesignerPart)this.WCFPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredThemeSettingValue;
					return null != value;
				case "RequiredSymbol":
					WebPanelDesignerSettings webPanelSettings1 = ((FormDesignerPart)this.WCFPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelSettings1.RequiredSymbolSettingValue;
					return null != value;
				case "DescriptionTheme":
					value = this.GetDefaultDescriptionThemeValue();
					return true;
				case "Width":
				case "Height":
					// No size is given when there is no BasedOn or when the node is a grid column;
					// otherwise GxWidth or GxHeight is read from the based-on object, chosen by
					// whether the property name contains "Width".
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null || this.Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					{
						KBObject baseDomain = this.WCFPart.Model.Objects.Get(properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn"));
						value = ((PropertiesObject)baseDomain).GetPropertyValue<string>(propertyName.Contains("Width") ? "GxWidth" : "GxHeight");
					}
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent is shown by default on extra-small
					// screens.
					value = (object)(this.Parent.Children.First() == this);
					return true;
				case "ShowInMedium":
					value = (object)properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
			}
			// Reached by any property name not handled above.
			throw new WebPanelDesignerException(String.Format(Messages.PropertyDefaultValueIsNotImplemented, propertyName, this.InternalName));
		}

		// Resolves the item the same way as the Description case but without a try/catch, so
		// lookup exceptions reach the caller; returns null when the SDT or FieldSpecifier is
		// missing.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return (SDTItem)sdt.Get(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}

		// Returns false for a null reference or an object the model cannot resolve, and true only
		// for a Domain or Attribute whose type is IMAGE.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
				return false;

			KBObject basedOn = model.Objects.Get(basedOnRef.ToReference());
			if (basedOn == null)
				return false;

			if (basedOn is Jalnora.Genexus.Common.Objects.Domain)
				if (((Jalnora.Genexus.Common.Objects.Domain)basedOn).Type == eDBType.IMAGE)
					return true;

			if (basedOn is Jalnora.Genexus.Common.Objects.Attribute)
				if (((Jalnora.Genexus.Common.Objects.Attribute)basedOn).Type == eDBType.IMAGE)
					return true;

			return false;
		}

	}
}
