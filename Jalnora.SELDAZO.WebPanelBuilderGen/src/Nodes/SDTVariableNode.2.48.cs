/*
 * Supplies default property values for a designer node that places one field of an SDT on a web
 * form as a variable, and resolves that field from its SDT reference and field specifier.
 * GetDefaultValue switches on the property name and builds each default from several sources:
 * other values in the passed property bag, the node's own SDT and FieldSpecifier, its parent, the
 * current form's generator and settings, or the based-on object in the knowledge base model. Some
 * defaults chain: ShowInSmall reads ShowInMedium, which reads ShowInLarge. Two private helpers
 * turn the bag's SDT and FieldSpecifier into an SDT item and test whether a based-on attribute or
 * domain holds a bitmap.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.UdmFramework.ObjectDesigner;
using LanviRa.Resources;
using Settings = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Controls;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Layout;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Core.UI.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Architecture.Common.Collections;
using LanviRa.Utils;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Packages.Editors.UI.TableEditors.ItemsEditors.ItemEditors;
using Jalnora.Genexus.Common.Parts.SDT;
using static Jalnora.Genexus.Common.Helpers.SDTItemExtensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Workers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Utilities;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout.SDTVariableLayoutEditor;
using System.ComponentModel;
using Jalnora.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Class SDTVariableNode

	// The ControlDef and VariableDef attributes declare private controls and variables for the
	// node, each with a name pattern containing the {InternalName} placeholder.
	[ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, IGridItem
	{
		// Returns true when value holds a usable default for propertyName and false when none
		// could be found; any name without a case ends in an exception rather than a false result.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{			
			switch (propertyName)
			{
				case "Description":
					{
						// The empty string is the fallback, so a missing SDT, a missing specifier
						// or an unknown element all reach the final check with an empty value and
						// return false.
						value = "";
						Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							SDTItem selectedProperty;
							try
							{
								// A lookup that throws counts as having no default: value is set
								// to null and false is returned straight away.
								selectedProperty = sdt.GetSDTElementById(properties.GetPropertyValue<string>("FieldSpecifier"));
								if (selectedProperty != null)
									value = selectedProperty.Description;
							}
							catch (System.Exception)
							{
								value = null;
								return false;
							}
						}
						// Only a non-empty description counts as a default.
						return !string.IsNullOrEmpty((string)value);
					}
				case "RightTextTheme":
					{
						// Non-Classic generators get TextBlock_RightText and Classic gets
						// SideLabel; a new ClassType is never null, so this case returns true.
						if ((GetCurrentForm().RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Classic)
							value = new ClassType(GetKBModel(), "TextBlock_RightText");
						else
							value = new ClassType(GetKBModel(), "SideLabel");

						return value != null;
					}
				case "LeftTextTheme":
					{
						if ((GetCurrentForm().RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Classic)
							value = new ClassType(GetKBModel(), "TextBlock_LeftText");
						else
							value = new ClassType(GetKBModel(), "SideLabel");
						return value != null;
					}
				case "RequiredSymbolTheme":
					{
						// The required symbol and its theme both come from the current form's
						// designer settings, so a null setting means no default.
						Settings.WebPanelDesignerSettings workPanelSettings = GetCurrentForm().GetSettingsProperties<Settings.WebPanelDesignerSettings>();

						value = workPanelSettings.RequiredSymbolTheme;
						return value != null;
					}
				case "RequiredSymbol":
					{
						Settings.WebPanelDesignerSettings workPanelSettings = GetCurrentForm().GetSettingsProperties<Settings.WebPanelDesignerSettings>();

						value = workPanelSettings.RequiredSymbol;
						return value != null;
					}
				case "Theme":
					{
						// This is an exact type match, so a parent of a type derived from
						// GridColumnsNode takes the path below instead.
						if (Parent.GetType() == typeof(GridColumnsNode))
						{
							// Unlike most other cases, this reads the node's own SDT and
							// FieldSpecifier rather than the property bag, and picks the image
							// grid class only for BITMAP items.
							SDTItem item = GetSDTFromReference(SDT).GetSDTElementById(FieldSpecifier);
							if (item != null && item.Type == eDBType.BITMAP)
								value = new ClassType(GetKBModel(), "Attribute_Image_Grid");
							else
								value = new ClassType(GetKBModel(), "Attribute_Grid");
							return true;
						}

						AttributesNode attributesNode = GetParent<AttributesNode>();
						// Attributes placed directly under a grid or a multiple selection node get
						// Attribute_Box; elsewhere the class is chosen by the item's type from the
						// four names given.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(GetKBModel(), "Attribute_Box");
						else
							value = GetDefaultThemeForItem(GetKBModel(), "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						return true;
					}
				case "AlternateText":
					{
						value = null;
						SDTItem item = PropertyToSDTITem(properties);
						// Alternate text defaults to the description only when the item's based-on
						// object is a bitmap attribute or domain; otherwise value stays null and
						// false is returned.
						if (item != null && IsImageVariable(item.BasedOn, GetKBModel()))
							value = properties.GetPropertyValue<string>("Description");
						return value != null;
					}
				case "ShowInMedium":
					{
						// Each smaller breakpoint inherits the next larger one, so ShowInLarge
						// false makes Medium and Small default to false too.
						value = properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
					}
				case "ShowInSmall":
					{

						value = properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
					}
				case "ShowInExtraSmall":
					{
						// Only the parent's first child is shown on extra small screens by
						// default.
						value = Parent.Children.First() == this;
						return true;
					}
				case "SDT":
					{
						// The level from the parent lookup is not needed here; only the SDT
						// reference is kept.
						value = GetParentSDTAndLevel(this, out string level);
						return value != null;
					}
				case "FieldSpecifier":
					{
						string level = string.Empty;
						GetParentSDTAndLevel(this, out level);
						// With a level of "Items" and a Field of "Name" the specifier becomes
						// "Items.Name"; an empty level leaves just "Name".
						if (!string.IsNullOrEmpty(level))
							value = level + "." + properties.GetPropertyValue<string>("Field");
						else
							value = properties.GetPropertyValue<string>("Field");
						return value != null;
					}
				case "Width":
				case "Height":
					{
						BasedOnReference basedOnReference = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						// Without a based-on object, or inside grid columns, width and height
						// default to an empty string and still report success.
						if (basedOnReference == null || Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}
						KBObject basedOnObj = KBObject.Get(GetKBModel(), basedOnReference.ObjectKey);
						// Width maps to the based-on object's GxWidth and Height to its GxHeight.
						value = basedOnObj.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						return true;
					}
				case "AutoResize":
					{
						BasedOnReference basedOnReference = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOnReference == null)
						{
							// With no based-on object AutoResize defaults to true; otherwise it
							// copies the based-on object's setting.
							value = (bool)true;
							return true;
						}
						KBObject basedOnObj = KBObject.Get(GetKBModel(), basedOnReference.ObjectKey);
						value = basedOnObj.GetPropertyValue<bool>("AutoResize");
						return true;
					}
				case "Readonly":
					{
						value = (bool)true;
						return true;
					}
				case "DescriptionTheme":
					{
						value = GetDefaultDescriptionThemeValue();
						return true;
					}
			}
			// Reached only for property names that have no case above; the message carries both
			// the property name and this node's name.
			throw new WebPanelDesignerException(string.Format(Messages.PropertyGetDefaultValueNotImplemented, propertyName, this.Name));
		}
		// Returns the element named by FieldSpecifier in the bag's SDT, or null when either the
		// SDT or the specifier is missing.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdtREf;
			if ((sdtREf = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"))) != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return sdtREf.GetSDTElementById(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}
		// True only when the based-on object is an attribute or a domain whose DBType is BITMAP; a
		// null reference or any other object kind gives false.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject basedOnObj = KBObject.Get(model, basedOnRef.ObjectKey);
				if (basedOnObj is Jalnora.Genexus.Common.Objects.Attribute ||
					basedOnObj is Jalnora.Genexus.Common.Objects.Domain)
				{
					// The null-conditional casts let one test apply to attributes and the other to
					// domains, since a failed cast yields null and never equals BITMAP.
					if ((basedOnObj as Jalnora.Genexus.Common.Objects.Attribute)?.DBType == Jalnora.Genexus.Common.eDBType.BITMAP ||
						(basedOnObj as Domain)?.DBType == Jalnora.Genexus.Common.eDBType.BITMAP)
						return true;
				}
			}
			return false;
		}

	}
	#endregion
}
