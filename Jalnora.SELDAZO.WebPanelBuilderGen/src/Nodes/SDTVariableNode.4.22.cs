/*
 * Supplies default values for the properties of a designer node bound to a field of an SDT
 * variable, choosing by property name. GetDefaultValue first reads the web panel designer settings
 * from the topmost FormDesignerPart, then branches on the name. The defaults come from those
 * settings, the node's own property bag, the referenced SDT and its items, the BasedOn object, the
 * root web form's generator and the node's place among its siblings. Some defaults chain:
 * ShowInSmall copies ShowInMedium, which in turn copies ShowInLarge. An unknown property name
 * throws.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Objects.Wiki;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Core.UI;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.EntityDesigner;
using Jalnora.SELDAZO.Common.EntityDesigner.Interface;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Types.Reference;
using Jalnora.SELDAZO.Common.WebForms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Control;
using Jalnora.SELDAZO.ObjectDesigner.Editors.GridView;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Visitor;
using Jalnora.SELDAZO.ObjectDesigner.Widgets.ObjectExplorer;
using Jalnora.SELDAZO.ObjectDesigner.WebForms;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Services.NodeProperties;
using Artech.Architecture.UI.Framework.Services.Tabbing;
using Jalnora.SELDAZO.ObjectDesigner.CustomProperties;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Services;
using Artech.Common.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node kind, its icon and its caption source, and declares the variables,
	// controls and methods tied to each node through name templates built on {InternalName}.
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

	[VariableDefAttribute("IsVisibleSDTVariable",     VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}",     true)]

	[ControlDefAttribute("Label",                     ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("Variable",                  ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
	[ControlDefAttribute("ColumnsFilterSection",      ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDefAttribute("RunTimeSelectorTextBlock",  ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("TableContainer",  ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("GridSettingsContainer",  ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
	[ControlDefAttribute("ContextHelpImage",  ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDefAttribute("RequiredTextBlock",  ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("RightText",  ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
	[ControlDefAttribute("LeftText",  ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]

	[MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.Fixed, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", true)]
	[MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", true)]
	[VariableDefAttribute("SELDAZODynamicComboSourceDPItem",        VariableVisibilityType_Enum.Public, "{InternalName}_SourceDPItem",           true)]
	[VariableDefAttribute("SELDAZODynamicComboValue",               VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValue",      true)]
	[VariableDefAttribute("SELDAZODynamicComboValues",              VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValues",     true)]
	[VariableDefAttribute("SELDAZODynamicComboCategoryValue",       VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDefAttribute("GridKeySDT",                         VariableVisibilityType_Enum.Public, "GridKey_{InternalName}",                true)]
	[VariableDefAttribute("RowSelectionVariable",               VariableVisibilityType_Enum.Public, "S_{InternalName}",                      true)]
	[VariableDefAttribute("SelectionSummaryVariable",           VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}",       true)]
	public partial class SDTVariableNode : BaseDesignerNode, IGridSDTVariableNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region INodeGetDefaultValue Members
		// NoInlining keeps the JIT from inlining this method, so it stays a separate frame at run
		// time.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Starts as null so that cases ending in break report "no default" through the final
			// null check unless they assign something.
			value = null;

			// Read before the switch for every property name, not only for the two that use it, so
			// each call needs a FormDesignerPart ancestor.
			WebPanelDesignerSettings settings = GetTopMostParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "RequiredSymbol":
					value = settings.RequiredSymbol;
					break;
				case "RequiredSymbolTheme":
					value = settings.RequiredSymbol_Theme;
					break;
				// Prefixes the field with the enclosing SDT path: a parent SDT "Customer" and a
				// Field "Name" give "Customer.Name", and no parent SDT gives just "Name". Only the
				// out value of GetParentSDTAndLevel is used here.
				case "FieldSpecifier":
					string parentSDT = string.Empty;
					GetParentSDTAndLevel(this, out parentSDT);
					if (string.IsNullOrEmpty(parentSDT))
						value = properties.GetPropertyValue<string>("Field");
					else
						value = string.Concat(parentSDT, ".", properties.GetPropertyValue<string>("Field"));
					break;
				case "RightTextTheme":
					// Generators other than HTML get the TextBlock_RightText class, and HTML gets
					// SideLabel; LeftTextTheme below follows the same split.
					if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.HTML)
						value = new ClassType(Model, "TextBlock_RightText");
					else
						value = new ClassType(Model, "SideLabel");
					break;
				case "LeftTextTheme":
					if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.HTML)
						value = new ClassType(Model, "TextBlock_LeftText");
					else
						value = new ClassType(Model, "SideLabel");
					break;
				// Without a BasedOn reference the default is true; otherwise it copies the
				// referenced object's AutoResize. Returning true directly means a false value
				// still counts as a default.
				case "AutoResize":
					var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
						value = true;
					else
						value = (KBObject.Get(Model, basedOn.Reference) as PropertiesObject).GetPropertyValue<bool>("AutoResize");
					return true;
				case "Theme":
					// This is an exact type match, so nodes whose parent is a subclass of
					// GridColumnsNode fall through to the checks below. Inside grid columns, a
					// BITMAP item gets the image grid class and every other item gets
					// Attribute_Grid.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						var gridItem = GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
						if (gridItem != null && gridItem.Type == eDBType.BITMAP)
							value = new ClassType(Model, "Attribute_Image_Grid");
						else
							value = new ClassType(Model, "Attribute_Grid");
						return true;
					}
					// Outside grid columns, fields in an AttributesNode under a grid or multiple
					// selection node get Attribute_Box; everything else lets the helper pick among
					// the four named classes.
					AttributesNode attributesNode = GetParent<AttributesNode>();
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						value = new ClassType(Model, "Attribute_Box");
					else
						value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				// Readonly defaults to true.
				case "Readonly":
					value = true;
					break;
				// Uses the return value of GetParentSDTAndLevel; the out path is discarded.
				// Because the case breaks, a null result means no default.
				case "SDT":
					value = GetParentSDTAndLevel(this, out parentSDT);
					break;
				case "Width":
				case "Height":
					// Gives an empty string when there is no BasedOn or the node sits in grid
					// columns. Otherwise it reads GxWidth or GxHeight from the based-on object,
					// matching the requested name. It returns true even for the empty string.
					var ibAttr = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (ibAttr == null || Parent is GridColumnsNode)
					{
						value = "";
					}
					else
					{
						var att = (KBObject.Get(Model, ibAttr.Reference) as PropertiesObject);
						value = att.GetPropertyValue<string>((propertyName == "Width") ? "GxWidth" : "GxHeight");
					}
					return true;
				// Starts from "" and takes the description of the SDT item named by
				// FieldSpecifier. Any exception while resolving the item yields null and false. A
				// default is reported only for a non-empty description.
				case "Description":
					value = "";
					var sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							var sdtItem = GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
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
				// Only image variables get an alternate text, copied from their Description; all
				// other items leave null, so no default is reported.
				case "AlternateText":
					value = null;
					var item = PropertyToSDTITem(properties);
					if (item != null && IsImageVariable(item.BasedOn, Model))
						value = properties.GetPropertyValue<string>("Description");
					break;
				// True only for the first child of the parent, so only the leading field shows on
				// extra small screens by default.
				case "ShowInExtraSmall":
					value = (this.Parent.Nodes.First() == this);
					break;
				// Together with ShowInMedium below, this makes smaller breakpoints inherit
				// visibility: ShowInLarge flows to ShowInMedium and then to ShowInSmall.
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					break;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					break;
				// False only when the KB object's idUSE_WEB_DATEPICKER is exactly "No"; any other
				// value, null included, gives true.
				case "DatePicker":
					if (((PropertiesObject)Part.KBObject).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") == "No")
					{
						value = false;
					}
					else
					{
						value = true;
					}
					return true;

				// Any property name the switch does not list is an error, reported with the
				// property and the node's internal name.
				default:
					throw new WebPanelDesignerException(string.Format(ExceptionMessages.InvalidDefaultValueError, propertyName, InternalName));
			}

			// Reached only by cases that break, so those report a default only when they assigned
			// a non-null value.
			return value != null;
		}
		#endregion
	}
}
