/*
 * Supplies default values for the properties of an SDT variable node in the web panel designer
 * through a single switch on the property name. Each default comes from one of these: the node's
 * position in the tree (grid columns, an attributes node under a grid or multiple selection), the
 * SDT item selected by the field specifier, the object referenced by BasedOn, the form type, the
 * designer settings, or the edited KB object. The method returns true when it has produced a
 * usable default. It returns false when no value could be derived. Any property name it does not
 * handle raises a designer exception.
 */
#pragma warning disable CS0108, CS0114
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Design;

using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Packages;
using Artech.Common.Message;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Collections;

using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.CustomTypes;

using Artech.Core.UI;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UI.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

using Jalnora.SELDAZO.ObjectDesigner.Entities.Enumerations;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.Packages.Servers.QueryViewerEntities;
using Jalnora.SELDAZO.Packages.Services.TimeZone;
using LanviRa.Logger;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WBSpaGen;
using Jalnora.SELDAZO.WBSpaGen.SDT;

using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The definition attributes declare the controls, variables, methods and icons tied to this
	// node, and their name templates embed the node's InternalName placeholder.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("TableContainer", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Label", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.StringValueType, ControlVisibilityType_Enum.NeverGenerated, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NeverGenerated, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NeverGenerated, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.NeverGenerated, "GridKey_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.NeverGenerated, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.NeverGenerated, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.NeverGenerated, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.NeverGenerated, "{InternalName}_MatchCount", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NeverGenerated, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.NeverGenerated, "{InternalName}_SourceDPItem", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.NeverGenerated, "{InternalName}_Iterator", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.StringValueType, MethodVisibilityType_Enum.NeverGenerated, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.AttributeType, MethodVisibilityType_Enum.NeverGenerated, "&{InternalName}.CreateItem", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, INodeIsVisibleProperty, INodeGetDefaultValue
	{
		// Fills value and reports whether it should be used. Cases that can fail to find data
		// return false rather than a null or empty default. The exceptions are Width and Height,
		// which return an empty string with true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// These locals are declared before the switch because all case sections share one
			// scope, so several cases can reuse them without conflicting declarations.
			string baseGridFolder;
			SDT baseSDT;
			WebPanelDesignerSettings wbProperties;
			switch (propertyName)
			{
				case "Theme":
					// This is an exact type match, so a subclass of GridColumnsNode takes the
					// non-grid path below.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						// Finds the item named by FieldSpecifier in the referenced SDT, so that
						// bitmap items get the image variant of the grid attribute class.
						SDTItem gridSDTItem = (SDTItem)GetSDTFromReference(SDT).GetFirst<SDTItem>(FieldSpecifier);
						if (gridSDTItem != null && gridSDTItem.Type == eDBType.BITMAP)
						{
							value = new ClassType(Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(Model, "Attribute_Grid");
						}
						return true;
					}

					AttributesNode attributesNode = GetParent<AttributesNode>();
					// An attributes node placed directly under a grid or a multiple selection uses
					// the boxed attribute class instead of the transaction-style classes.
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
					{
						value = new ClassType(Model, "Attribute_Box");
					}
					else
					{
						// Outside grids, the choice among text, date, datetime and checkbox
						// classes is left to GetDefaultThemeForItem.
						value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}
					return true;
				case "AlternateText":
					value = null;
					// Alternate text is only defaulted for image-based items, where it copies the
					// node's Description. Any other item type leaves value null, so the case
					// returns false.
					SDTItem baseSDTItem = PropertyToSDTITem(properties);
					if (baseSDTItem != null && IsImageVariable(baseSDTItem.BasedOn, Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;
				case "SDT":
					// GetParentSDTAndLevel yields the SDT that the enclosing structure is based
					// on, and the out parameter is not needed here.
					value = GetParentSDTAndLevel(this, out baseGridFolder);
					return value != null;
				case "FieldSpecifier":
					// The call is made only for its out parameter, which gives the folder path of
					// the enclosing SDT level.
					GetParentSDTAndLevel(this, out baseGridFolder);
					if (!String.IsNullOrEmpty(baseGridFolder))
					{
						// For example, folder "Items" and Field "Price" give "Items.Price". With a
						// folder present the result is never null, so this branch always reports
						// true.
						value = baseGridFolder + "." + properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					return value != null;
				case "AutoResize":
					BasedOnReference basedOnSDT = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					// A node with no BasedOn reference resizes automatically by default.
					if (basedOnSDT == null)
					{
						value = true;
						return true;
					}
					// Otherwise the setting is inherited from the referenced object.
					KBObject baseSDTObject = Model.Objects.Get(basedOnSDT.Reference);
					value = baseSDTObject.GetPropertyValue<bool>("AutoResize");
					return true;
				case "ShowInSmall":
					// Visibility cascades downward: small follows medium, which follows large.
					// Changing the large setting therefore shifts both smaller defaults unless
					// they are set explicitly.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent is shown on extra-small screens by
					// default.
					value = ((IEnumerable<BaseDesignerNode>)Parent.Children).First() == this;
					return true;
				case "Width":
				case "Height":
					// Grid columns and nodes without BasedOn get an empty size. Otherwise the
					// referenced object's GxWidth or GxHeight is used.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					value = Model.Objects.Get(properties.GetPropertyValue<BasedOnReference>("BasedOn").Reference).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;
				case "RightTextTheme":
				case "LeftTextTheme":
					if ((this.FormDesignerPart as WebFormNode).WebFormType == WebFormGenerators_Enum.Grid)
					{
						// In grid forms the class is derived from the property name, so
						// "RightTextTheme" becomes "TextBlock_RightText". Every other form type
						// uses SideLabel.
						value = new ClassType(Model, "TextBlock_" + propertyName.Replace("Theme", string.Empty));
					}
					else
					{
						value = new ClassType(Model, "SideLabel");
					}
					return true;
				case "RequiredSymbolTheme":
					// The required marker's theme and symbol come from the designer-wide settings,
					// and a null setting makes the case return false.
					wbProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = wbProperties.RequiredTheme;
					return value != null;
				case "RequiredSymbol":
					wbProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = wbProperties.RequiredSymbol;
					return value != null;
				case "Description":
					value = "";
					// Starts from an empty description and reads the SDT and FieldSpecifier from
					// the property bag instead of the node's own accessors.
					baseSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (baseSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						SDTItem sdtItem;
						// A failing lookup, for example on a field specifier that no longer
						// resolves, is absorbed here and reported as no default.
						try
						{
							sdtItem = (SDTItem)baseSDT.GetFirst<SDTItem>(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (null != sdtItem)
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
					// Returns true only when a non-empty item description was found. A missing
					// SDT, a null specifier or an unmatched item all yield false.
					return !String.IsNullOrEmpty(value as string);
				case "Readonly":
					// SDT variables on this node default to read-only.
					value = true;
					return true;
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "DatePicker":
					// The date picker is enabled unless the KB object's property is exactly "No".
					// A null property value therefore also enables it.
					value = FormDesignerPart.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
					return true;
				default:
					// Any property name not handled above is treated as an error instead of
					// returning false. The message includes the property name and the node's
					// InternalName.
					throw new WebPanelDesignerException(String.Format(WebPanelDesignerException.GET_DEFAULT_VALUE_EXCEPTION, propertyName, this.InternalName));
			}
		}
	}
}
