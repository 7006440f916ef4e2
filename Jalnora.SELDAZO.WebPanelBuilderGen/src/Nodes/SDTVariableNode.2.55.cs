/*
 * Computes default property values for a designer node bound to one item of an SDT, choosing theme
 * classes, labels, sizes and responsive visibility from the node's place in the tree, the designer
 * settings, and the referenced item or its BasedOn object. GetDefaultValue switches on the
 * property name. The AlternateText case uses PropertyToSDTITem to resolve the item from the
 * property bag, and IsImageVariable to test whether that item's BasedOn object is a BLOB domain or
 * attribute.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef and ControlDef name template embeds {InternalName}, so every node instance
	// gets its own set of global variable and control names.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties="SDT:Field")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Global, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Global, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Global, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Global, "SelectionSummary_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Action, ControlVisibilityType_Enum.Global, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Action, ControlVisibilityType_Enum.Global, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Action, ControlVisibilityType_Enum.Global, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Action, ControlVisibilityType_Enum.Global, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Action, ControlVisibilityType_Enum.Global, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Action, ControlVisibilityType_Enum.Global, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Action, ControlVisibilityType_Enum.Global, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Variable", ControlType_Enum.Action, ControlVisibilityType_Enum.Global, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Returns true when value holds a usable default. Cases ending in break report whether
		// value is non-null; cases that return early decide for themselves. An unknown property
		// name throws WebPanelDesignerException instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Theme":
					// This is an exact type comparison, so a subclass of GridColumnsNode falls
					// through to the non-grid branch.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						// The item is looked up from this node's own SDT and FieldSpecifier, not
						// from the properties bag, and BLOB items get the image variant of the
						// grid class.
						if (((SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier)).Type == Genexus.Common.eDBType.BLOB)
						{
							value = new ClassType(Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(Model, "Attribute_Grid");
						}
					}
					else
					{
						AttributesNode attributesNode = GetParent<AttributesNode>();
						// An item inside an AttributesNode that sits under a grid or a multiple
						// selection node gets the boxed class; any other placement lets
						// GetDefaultThemeForItem choose among the four candidate classes.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(Model, "Attribute_Box");
						}
						else
						{
							value = this.GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}
					}
					return true;
				case "LeftTextTheme":
					// Every generator other than Xhtml10Transitional uses the dedicated left-text
					// class; the transitional generator falls back to SideLabel.
					if (((WebFormNode)(this.GetParent<BaseFormNode>() as WebFormNode)).FormGenerator != WebFormGenerators_Enum.Xhtml10Transitional)
					{
						value = new ClassType(Model, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(Model, "SideLabel");
					}
					break;
				case "RightTextTheme":
					if (((WebFormNode)(this.GetParent<BaseFormNode>() as WebFormNode)).FormGenerator != WebFormGenerators_Enum.Xhtml10Transitional)
					{
						value = new ClassType(Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(Model, "SideLabel");
					}
					break;
				case "Description":
					value = "";
					// Unlike Theme, this case reads SDT and FieldSpecifier from the properties
					// bag.
					SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem descriptionItem = (SDTItem)sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (descriptionItem != null)
							{
								value = descriptionItem.Description;
							}
						}
						catch (System.Exception)
						{
							// A failing item lookup means no default at all, so null is returned
							// together with false.
							value = null;
							return false;
						}
					}
					// An empty description counts as no default, so an item without a description
					// yields "" together with false.
					return !string.IsNullOrEmpty((string)value);
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "RequiredSymbol":
					// Both required-symbol defaults come from the WebPanelDesignerSettings of the
					// containing FormDesignerPart.
					WebPanelDesignerSettings thisSettings = ((FormDesignerPart)base.ContainerObject).GetSettingsProperties<WebPanelDesignerSettings>();
					value = thisSettings.RequiredSymbol;
					break;
				case "RequiredSymbolTheme":
					WebPanelDesignerSettings webSettings1 = ((FormDesignerPart)base.ContainerObject).GetSettingsProperties<WebPanelDesignerSettings>();
					value = webSettings1.RequiredSymbolTheme;
					break;
				case "AlternateText":
					value = null;
					SDTItem alternateTextItem = PropertyToSDTITem(properties);
					// Only image items get alternate text. For a BLOB-based item whose Description
					// is "Photo", AlternateText defaults to "Photo"; any other item leaves null,
					// so the result is false.
					if (alternateTextItem != null && IsImageVariable(alternateTextItem.BasedOn, Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					break;
				case "Width":
				case "Height":
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference sizeBasedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					// No BasedOn, or placement in a grid column, gives an empty size. Otherwise
					// the BasedOn object's GxWidth or GxHeight is used, and true is returned even
					// when that string is empty.
					if (sizeBasedOn == null || Parent is GridColumnsNode)
					{
						value = "";
					}
					else
					{
						KBObject sizeBasedOnObj = (KBObject)Model.Objects.Get(sizeBasedOn);
						value = sizeBasedOnObj.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					}
					return true;
				case "AutoResize":
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference autoResizeBasedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					// Without a BasedOn object, AutoResize defaults to true; otherwise it copies
					// that object's AutoResize property.
					if (autoResizeBasedOn == null)
					{
						value = true;
					}
					else
					{
						KBObject autoResizeBasedOnObj = (KBObject)Model.Objects.Get(autoResizeBasedOn);
						value = autoResizeBasedOnObj.GetPropertyValue<bool>("AutoResize");
					}
					return true;
				case "Readonly":
					value = true;
					break;
				case "SDT":
					// Only the parent SDT is used here; the level specification it also returns is
					// discarded.
					value = GetParentSDTAndLevel(this, out string sdtLevelSpecifications);
					break;
				case "FieldSpecifier":
					string parentSDTSpecifications = string.Empty;
					GetParentSDTAndLevel(this, out parentSDTSpecifications);
					// With a parent level "Items" and Field "Name", the default is "Items.Name";
					// at top level it is just "Name".
					if (!string.IsNullOrEmpty(parentSDTSpecifications))
					{
						value = parentSDTSpecifications + "." + properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					break;
				case "ShowInExtraSmall":
					// Only the first child of the parent is shown by default on extra-small
					// screens.
					value = Parent.Children.First() == this;
					break;
				case "ShowInSmall":
					// Each smaller breakpoint defaults to the current value of the next larger
					// one: Small copies Medium, and Medium copies Large.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					break;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					break;
				default:
					throw new WebPanelDesignerException(StringResources.GetString("WebFormDesigner_Property_NotConfigurable", propertyName, base.Name));
			}
			return value != null;
		}

		// Returns null when FieldSpecifier is absent or the SDT reference does not resolve.
		// Exceptions from GetItem are not caught here, unlike in the Description case.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				SDT sdt;
				if ((sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"))) != null)
				{
					return (SDTItem)sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
				}
			}
			return null;
		}

		// Returns true only when the reference resolves to a Domain or an Attribute whose DBType
		// is BLOB; a null reference, an unresolved object, or any other object type gives false.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject basedOnObj = (KBObject)model.Objects.Get(basedOnRef);
				if (basedOnObj != null &&
					((basedOnObj as Domain)?.DBType == Genexus.Common.eDBType.BLOB ||
					(basedOnObj as Jalnora.Genexus.Common.Objects.Attribute)?.DBType == Genexus.Common.eDBType.BLOB))
				{
					return true;
				}
			}
			return false;
		}
	}
}
