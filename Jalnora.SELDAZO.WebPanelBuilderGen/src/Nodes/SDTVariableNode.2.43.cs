/*
 * Default values for an SDT-variable node in the web panel form designer come from one switch on
 * the property name. Each case fills the out value from one of four sources: the designer settings
 * of the root part, the SDT structure item that the node points at, the knowledge-base object
 * named by BasedOn, or other entries in the same property bag. The boolean result says whether a
 * usable default was found. Several defaults feed each other. FieldSpecifier joins the SDT level
 * with Field, and Description and AlternateText then look up the item through FieldSpecifier.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	// Each ControlDef and VariableDef pairs a role name with a name pattern built around
	// {InternalName}.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name",
	CaptionProperties = "SDT:Field")]

	[ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Returns true when value holds a default for propertyName and false when none applies. An
		// unrecognised name throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RequiredSymbol":
					{
						// The root node is cast to FormDesignerPart, so a different root type
						// raises InvalidCastException here.
						WebPanelDesignerSettings settings = ((FormDesignerPart)GetRootNode()).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						return value != null;
					}
				case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)GetRootNode()).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						return value != null;
					}
				case "SDT":
					{
						// Only the SDT reference is wanted, so the level output is ignored.
						value = GetParentSDTAndLevel(this, out string sdtLevel);
						return value != null;
					}
				case "FieldSpecifier":
					{
						string basedOn = string.Empty;
						// Given a level "A.B" and Field "C", the result is "A.B.C". With an empty
						// level the result is just "C".
						GetParentSDTAndLevel(this, out basedOn);
						if (!string.IsNullOrEmpty(basedOn))
						{
							value = basedOn + "." + properties.GetPropertyValue<string>("Field");
						}
						else
						{
							value = properties.GetPropertyValue<string>("Field");
						}
						return value != null;
					}
				case "Description":
					{
						// Starting from an empty string makes a missing SDT or FieldSpecifier fall
						// through to a false result.
						value = "";
						Jalnora.Genexus.Common.Objects.SDT sDTFromReference = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						if (sDTFromReference != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								SDTItem sDTItem = (SDTItem)sDTFromReference.Structure.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
								if (((object)sDTItem) != null)
								{
									value = sDTItem.Description;
								}
							}
							catch (System.Exception)
							{
								// Any failure while resolving the item leaves no default, and it
								// does not propagate to the caller.
								value = null;
								return false;
							}
						}
						// An item with an empty description counts as having no default.
						return !string.IsNullOrEmpty((string)value);
					}
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "Theme":
					// This is an exact type comparison, so a subclass of GridColumnsNode takes the
					// non-grid branch below.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						SDTItem sDTItem = null;
						try
						{
							// This case reads the node's own SDT and FieldSpecifier properties
							// rather than the bag passed in.
							Jalnora.Genexus.Common.Objects.SDT sDTFromReference = GetSDTFromReference(SDT);
							if (sDTFromReference != null && FieldSpecifier != null)
							{
								sDTItem = (SDTItem)sDTFromReference.Structure.GetItem(FieldSpecifier);
							}
						}
						catch (System.Exception)
						{
							sDTItem = null;
						}
						// Inside a grid column, image items get Attribute_Image_Grid and every
						// other item gets Attribute_Grid.
						if (((object)sDTItem) != null && sDTItem.Type == eDBType.IMAGE)
						{
							value = new ClassType(GetModel(), "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(GetModel(), "Attribute_Grid");
						}
						return true;
					}
					{
						AttributesNode parent = GetParent<AttributesNode>();
						// Attributes placed under a grid or a multiple-selection node share the
						// Attribute_Box class.
						if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
						{
							value = new ClassType(GetModel(), "Attribute_Box");
						}
						else
						{
							value = GetDefaultThemeForItem(GetModel(), "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}
						return true;
					}
				case "Width":
				case "Height":
					// This test uses is, so GridColumnsNode subclasses match here, unlike the
					// Theme case. Both Width and Height default to an empty string when there is
					// no BasedOn or the node sits in a grid column.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					{
						BasedOnReference basedOnReference = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						KBObject kBObject = KBObject.Get(GetModel(), basedOnReference.ObjectKey);
						// Width is read from GxWidth and Height from GxHeight on the BasedOn
						// object.
						value = ((PropertiesObject)kBObject).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						return true;
					}
				case "AutoResize":
					// Without a BasedOn object, AutoResize defaults to true.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
					{
						value = true;
						return true;
					}
					{
						BasedOnReference basedOnReference = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						KBObject kBObject = KBObject.Get(GetModel(), basedOnReference.ObjectKey);
						value = ((PropertiesObject)kBObject).GetPropertyValue<bool>("AutoResize");
						return true;
					}
				case "LeftTextTheme":
					// Any generator id other than the enum's default value selects
					// TextBlock_LeftText. The default id selects SideLabel.
					if ((((FormDesignerPart)GetRootNode()).ObjectToGenerate as WebFormNode).WebFormGeneratorId != default(WebFormGenerators_Enum))
					{
						value = new ClassType(GetModel(), "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(GetModel(), "SideLabel");
					}
					// A new ClassType is always assigned, so this returns true.
					return value != null;
				case "RightTextTheme":
					if ((((FormDesignerPart)GetRootNode()).ObjectToGenerate as WebFormNode).WebFormGeneratorId != default(WebFormGenerators_Enum))
					{
						value = new ClassType(GetModel(), "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(GetModel(), "SideLabel");
					}
					return value != null;
				case "ShowInMedium":
					// Visibility cascades from large to small sizes. If the bag's ShowInLarge is
					// false, ShowInMedium defaults to false, and ShowInSmall, which reads
					// ShowInMedium, follows it.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent is shown at extra-small size by default.
					value = Parent.Children.First() == this;
					return true;
				case "Readonly":
					value = true;
					return true;
				case "AlternateText":
					{
						value = null;
						// Unlike the Description case, a failing item lookup here is not caught.
						SDTItem sDTItem = PropertyToSDTITem(properties);
						// Only items whose BasedOn resolves to an image domain or attribute take
						// their alternate text from Description.
						if (sDTItem != null && IsImageVariable(sDTItem.BasedOn, GetModel()))
						{
							value = properties.GetPropertyValue<string>("Description");
						}
						return value != null;
					}
				default:
					// The message includes the property name and the node type.
					throw new WebPanelDesignerException(string.Format(Properties.Messages.PropertyNotImplemented_Exception, propertyName, GetType()));
			}
		}

		#region Private Methods

		// Resolves the SDT item named by the bag's FieldSpecifier. It returns null when
		// FieldSpecifier or the SDT is missing, and any exception from GetItem reaches the caller.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				Jalnora.Genexus.Common.Objects.SDT sDTFromReference = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (sDTFromReference != null)
				{
					return (SDTItem)sDTFromReference.Structure.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
				}
			}
			return null;
		}

		// Returns true only for a Domain or an Attribute of IMAGE type. A null reference, an
		// object that cannot be found, or any other object kind gives false.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
			{
				return false;
			}
			KBObject kBObject = KBObject.Get(model, basedOnRef.ObjectKey);
			if (kBObject == null)
			{
				return false;
			}
			if (kBObject is Domain domain)
			{
				return domain.Type == eDBType.IMAGE;
			}
			if (kBObject is Jalnora.Genexus.Common.Objects.Attribute attribute)
			{
				return attribute.Type == eDBType.IMAGE;
			}
			return false;
		}
		#endregion

	}
}
