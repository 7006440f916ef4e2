/*
 * Supplies the default value of each designer property for a node bound to one field of a
 * structured data type (SDT). GetDefaultValue switches on the property name and derives the value
 * from the SDT item, the object named by BasedOn, the parent node's type, the form type, the
 * designer settings or a sibling property. It returns true only when the value it leaves in the
 * out parameter is meant to be used, and throws for any name it does not handle. The class
 * attributes declare the controls, variables and methods tied to the node, each named from a
 * template containing {InternalName}.
 */
using System;
using System.Linq;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.ObjectParameter, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false,
	                InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Each case assigns the out value before returning; the bool says whether that value is a
		// real default (for example false for an empty description or a missing SDT).
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "Description": 
					{
						// Starting from the empty string makes the final check return false
						// whenever the SDT, the FieldSpecifier or the item is missing.
						value = "";
						SDT theStructure = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						if (theStructure != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								// A failing item lookup is swallowed here and reported as no
								// default (null, false) rather than an error.
								SDTItem item = this.GetSDTItem(theStructure, properties.GetPropertyValue<string>("FieldSpecifier"));
								if (item != null)
								{
									value = item.Description;
								}
							}
							catch (System.Exception)
							{
								value = null;
								return false;
							}
						}
						// A null or empty item description also yields false, so only a non-empty
						// description becomes the default.
						return !string.IsNullOrEmpty((string)value);
					}
				case "AutoResize":
					{
						// Without a BasedOn object AutoResize defaults to true; otherwise the
						// based-on object's own AutoResize value is copied.
						BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn == null)
						{
							value = true;
							return true;
						}
						KBObject basedOnObject = KBObject.Get(this.Part.Model, basedOn.ObjectKey);
						value = ((PropertiesObject)basedOnObject).GetPropertyValue<bool>("AutoResize");
						return true;
					}
				case "Readonly": 
					{
						value = true;
						return true;
					}
				case "Theme": 
					{
						// The exact-type comparison matches only GridColumnsNode itself; a
						// subclass of it falls through to the checks below.
						if (this.Parent.GetType() == typeof(GridColumnsNode))
						{
							SDTItem columnItem = this.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
							// Bitmap columns get the image grid class, every other grid column
							// gets Attribute_Grid.
							if (columnItem != null && columnItem.Type == eDBType.BITMAP)
							{
								value = new ClassType(this.Part.Model, "Attribute_Image_Grid");
								return true;
							}
							value = new ClassType(this.Part.Model, "Attribute_Grid");
							return true;
						}
						AttributesNode attributes = this.GetParent<AttributesNode>();
						// Fields listed under the attributes of a grid or a multiple-selection
						// node use the box class instead of the form classes.
						if (attributes != null && (attributes.Parent is BaseGridNode || attributes.Parent is MultipleSelectionNode))
						{
							value = new ClassType(this.Part.Model, "Attribute_Box");
							return true;
						}
						// The choice among these four class names is made by
						// GetDefaultThemeForItem.
						value = GetDefaultThemeForItem(this.Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						return true;
					}
				case "SDT":
					{
						string sdtName;
						// The SDT is taken from the parent chain; the structure name returned
						// alongside is not needed here.
						value = this.GetParentSDTAndLevel(this, out sdtName);
						return value != null;
					}
				case "DatePicker": 
					{
						// Only the exact string "No" turns the date picker off; any other setting,
						// including null, leaves it on.
						if (((PropertiesObject)this.Part.KBObject).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") == "No")
						{
							value = false;
							return true;
						}
						value = true;
						return true;
					}
				case "FieldSpecifier":
					{
						string sdtName = string.Empty;
						this.GetParentSDTAndLevel(this, out sdtName);
						if (!string.IsNullOrEmpty(sdtName))
						{
							// With a parent structure named "Customer" and Field "Name" the
							// specifier becomes "Customer.Name"; without one it is the bare field
							// name.
							value = sdtName + "." + properties.GetPropertyValue<string>("Field");
						}
						else
						{
							value = properties.GetPropertyValue<string>("Field");
						}
						return value != null;
					}
				case "Width":
				case "Height":
					{
						BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						// Grid columns, like nodes without a BasedOn object, get an empty size.
						if (basedOn == null || this.Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}
						KBObject basedOnObject = KBObject.Get(this.Part.Model, basedOn.ObjectKey);
						// Width is read from GxWidth and Height from GxHeight of the based-on
						// object.
						value = ((PropertiesObject)basedOnObject).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						return true;
					}
				case "ShowInMedium":
					{
						// ShowInMedium defaults to ShowInLarge, and ShowInSmall below defaults to
						// ShowInMedium, so the smaller sizes follow the larger ones.
						value = properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
					}
				case "LeftTextTheme":
					{
						WebFormNode form = this.Part.RootNode as WebFormNode;
						// Forms of any type other than Variable use the left-text class; Variable
						// forms use SideLabel for both side texts.
						if (form.FormType != WebFormGenerators_Enum.Variable)
						{
							value = new ClassType(this.Part.Model, "TextBlock_LeftText");
							// The value was just constructed, so this check is always true.
							return value != null;
						}
						value = new ClassType(this.Part.Model, "SideLabel");
						return value != null;
					}
				case "RightTextTheme":
					{
						WebFormNode form = this.Part.RootNode as WebFormNode;
						if (form.FormType != WebFormGenerators_Enum.Variable)
						{
							value = new ClassType(this.Part.Model, "TextBlock_RightText");
							return value != null;
						}
						value = new ClassType(this.Part.Model, "SideLabel");
						return value != null;
					}
				case "DescriptionTheme":
					{
						value = GetDefaultDescriptionThemeValue();
						return true;
					}
				case "RequiredSymbol":
					{
						// The required symbol and its class come from the part's designer
						// settings; a null setting means no default.
						WebPanelDesignerSettings settings = this.Part.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						return value != null;
					}
				case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings settings = this.Part.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						return value != null;
					}
				case "ShowInSmall":
					{
						value = properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
					}
				case "ShowInExtraSmall":
					{
						// By default only the first child of the parent is shown at the
						// extra-small size.
						value = this.Parent.Children.First() == this;
						return true;
					}
				case "AlternateText":
					{
						value = null;
						// Alternate text defaults to the Description property, and only when the
						// bound SDT item is an image variable.
						SDTItem item = this.PropertyToSDTITem(properties);
						if (item != null && this.IsImageVariable(item.BasedOn, this.Part.Model))
						{
							value = properties.GetPropertyValue<string>("Description");
						}
						return value != null;
					}
			}
			// Every property name not handled above ends here, with the node's name in the
			// message.
			throw new WebPanelDesignerException(string.Format("Unknown Property '{0}' in node {1}", propertyName, this.Name));
		}
	}
}
