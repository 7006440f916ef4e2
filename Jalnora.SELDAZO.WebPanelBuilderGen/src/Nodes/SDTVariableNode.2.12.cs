/*
 * Supplies the default value of each property of an SDT variable node when the property bag asks
 * for one. GetDefaultValue switches on the property name and builds the value from one of several
 * sources: the parent SDT and level, the resolved structure item, the kind of parent node, the
 * designer and model settings, or the object named by BasedOn. Some defaults chain to other
 * properties of the same bag, such as Description, FieldSpecifier and the ShowIn flags, so their
 * results depend on those being resolvable. An unrecognised property name throws instead of
 * returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using Artech.Core.Properties;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Site;
using Artech.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.xPat;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Analisis;
using Jalnora.SELDAZO.ObjectDesigner.Handlers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Locations;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WWP.Functions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the node's icons and the controls, variables and methods it
	// generates, each under a name template that includes {InternalName}.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Private, MethodVisibilityType_Enum.WPPublic, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Public, MethodVisibilityType_Enum.WPPublic, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns true when value holds a default to use and false when there is none. Every
		// returning branch assigns value. A property name with no case falls through to the
		// exception at the end.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SDT":
					{
						// The SDT default is whatever reference GetParentSDTAndLevel finds; a null
						// reference means this node has no SDT default.
						value = GetParentSDTAndLevel(this, out string sdtLevel);
						return value != null;
					}
				case "FieldSpecifier":
					{
						GetParentSDTAndLevel(this, out string sdtLevel);
						// With no level the specifier is the bare field name; otherwise the level
						// is prefixed with a dot, so level "Items" and Field "Name" give
						// "Items.Name".
						if (string.IsNullOrEmpty(sdtLevel))
						{
							value = properties.GetPropertyValue<string>("Field");
							return value != null;
						}

						value = $"{sdtLevel}.{properties.GetPropertyValue<string>("Field")}";
						return value != null;
					}
				case "Description":
					{
						// Starting from an empty string lets a missing SDT or an unresolved item
						// end as false through the IsNullOrEmpty check below.
						value = string.Empty;
						SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							// GetPartByReference can throw for a specifier that does not resolve;
							// that case is turned into a null value and false rather than
							// propagated.
							try
							{
								SDTItem finalSDTItem = sdt.GetPartByReference<SDTItem>(properties.GetPropertyValue<string>("FieldSpecifier"));
								if (finalSDTItem != null)
								{
									value = finalSDTItem.Description;
								}
							}
							catch (System.Exception)
							{
								value = null;
								return false;
							}
						}

						// An item whose description is empty counts as having no default.
						return !String.IsNullOrEmpty(value as string);
					}
				case "AlternateText":
					{
						value = null;
						// Alternate text defaults to the Description property, but only for items
						// whose BasedOn resolves to an image variable.
						SDTItem sdtItem = PropertyToSDTITem(properties);

						if (sdtItem != null && IsImageVariable(sdtItem.BasedOn, Part.Model))
						{
							value = properties.GetPropertyValue<string>("Description");
						}

						return value != null;
					}
				case "Theme":
					{
						// This is an exact type comparison, so a subclass of GridColumnsNode skips
						// this branch, unlike the "is" test in the Width and Height case.
						if (Parent.GetType() == typeof(GridColumnsNode))
						{
							SDTItem sdtItem = null;
							// Here the lookup uses the node's own SDT and FieldSpecifier
							// properties, not the ones in the passed bag.
							SDT sdt = GetSDTFromReference(SDT);
							if (sdt != null)
							{
								try
								{
									sdtItem = sdt.GetPartByReference<SDTItem>(FieldSpecifier);
								}
								catch (System.Exception)
								{
									// A field that does not resolve in the structure gets the
									// plain grid class below.
									sdtItem = null;
								}
							}

							// Grid columns of BITMAP items get the image grid class; every other
							// column, including one whose item is not found, gets Attribute_Grid.
							if (sdtItem != null && sdtItem.Type == eDBType.BITMAP)
							{
								value = new ClassType(Part.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(Part.Model, "Attribute_Grid");
							}

							return true;
						}

						AttributesNode attributesNode = GetParent<AttributesNode>();

						// Attributes under a grid or a multiple-selection node get the box class.
						// Elsewhere GetDefaultThemeForItem receives the plain class along with the
						// date, date-time and check-box variants.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(Part.Model, "Attribute_Box");
						}
						else
						{
							value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}

						return true;
					}
				case "RightTextTheme":
					{
						// Any core generator other than Default uses the dedicated right-text
						// class; the Default generator falls back to SideLabel.
						if (GetWebFormCoreGeneratorForNode(Part.RootNode as WebFormNode) != WebFormGenerators_Enum.Default)
						{
							value = new ClassType(Part.Model, "TextBlock_RightText");
							return value != null;
						}

						value = new ClassType(Part.Model, "SideLabel");
						return value != null;
					}
				case "LeftTextTheme":
					{
						// Mirrors RightTextTheme: any non-Default generator uses the left-text
						// class, and Default uses SideLabel.
						if (GetWebFormCoreGeneratorForNode(Part.RootNode as WebFormNode) != WebFormGenerators_Enum.Default)
						{
							value = new ClassType(Part.Model, "TextBlock_LeftText");
							return value != null;
						}

						value = new ClassType(Part.Model, "SideLabel");
						return value != null;
					}
				case "RequiredSymbol":
					{
						// Casting Part to FormDesignerPart throws InvalidCastException if the node
						// belongs to any other kind of part.
						WebPanelDesignerSettings webSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

						value = webSettings.RequiredSymbol;
						return value != null;
					}
				case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings webSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

						value = webSettings.RequiredSymbolTheme;
						return value != null;
					}
				case "DatePicker":
					{
						// Any setting value other than exactly "No", including null, turns the
						// date picker on.
						bool useWebDatePicker = ((PropertiesObject)Part.Settings).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";

						value = useWebDatePicker;
						return true;
					}
				case "DescriptionTheme":
					{
						value = GetDefaultDescriptionThemeValue();
						return true;
					}
				case "Readonly":
					{
						// SDT variables default to read-only.
						value = true;
						return true;
					}
				case "Width":
				case "Height":
					{
						Jalnora.SELDAZO.Common.Types.BasedOnReference basedOnReference = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");

						// With no BasedOn, or inside a grid columns node, the size defaults to an
						// empty string and not null, and the method still returns true.
						if (basedOnReference == null || Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}

						KBObject basedOn = KBObject.Get(Part.Model, basedOnReference.Key);
						// The size comes from the BasedOn object's GxWidth or GxHeight property,
						// chosen by which of the two was requested.
						value = ((PropertiesObject)basedOn).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						return true;
					}
				case "AutoResize":
					{
						Jalnora.SELDAZO.Common.Types.BasedOnReference basedOnReference = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");

						// Auto-resize defaults to true when there is no BasedOn object to copy it
						// from.
						if (basedOnReference == null)
						{
							value = true;
							return true;
						}

						KBObject basedOn = KBObject.Get(Part.Model, basedOnReference.Key);

						value = ((PropertiesObject)basedOn).GetPropertyValue<bool>("AutoResize");

						return true;
					}
				// The responsive flags cascade downward: ShowInSmall copies ShowInMedium, which
				// copies ShowInLarge. An unset small flag therefore follows the large one through
				// medium.
				case "ShowInSmall":
					{
						value = properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
					}
				case "ShowInMedium":
					{
						value = properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
					}
				case "ShowInExtraSmall":
					{
						// Only the first child of the parent is visible on extra-small screens by
						// default.
						value = ((IEnumerable<BaseDesignerNode>)Parent.Nodes).First() == this;
						return true;
					}
			}

			// Reaching this line means no case matched, and the message names both the property
			// and this node.
			throw new WebPanelDesignerException(String.Format(Resources.DefaultValueForPropertyNotFound, propertyName, Name));
		}
	}
}
