/*
 * Supplies default property values for a variable node bound to a field of a structured data type
 * (SDT) in a web panel designer. GetDefaultValue picks the value by property name. It draws on
 * designer settings, the parent SDT and field path, the object the node is based on in the model,
 * and where the node sits in the tree: a grid column, or an attributes node under a grid or a
 * multiple selection. PropertyToSDTITem and IsImageVariable serve the AlternateText case by
 * finding the SDT item at FieldSpecifier and checking whether its based-on domain or attribute
 * holds images.
 */
using System;
using System.Linq;
using Artech.Core.InternalObjects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Udm.Framework;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs.REST;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.AppDesObjects.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.GridComponents;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ContextMenu;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.MetadataInitializer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ExternalAPI.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

	[ControlDef( "Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.Library, "SDTVar_{InternalName}", true )]
	[ControlDef( "Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Library, "TextBlock_var_{InternalName}", true )]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Library, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Library, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Library, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Library, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Library, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Library, "Table_Container_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Library, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Library, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Library, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Library, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Library, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Cases that end with break return whether value is non-null (see the end of the method).
		// Most other cases return true outright, even when the value is an empty string.
		// Description returns true only for a non-empty description.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RequiredSymbol":
					{
						WebPanelDesignerSettings settings = GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						break;
					}
				case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings settings = GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						break;
					}
				case "FieldSpecifier":
					{
						// Qualifies Field with the SDT name filled in by GetParentSDTAndLevel. For
						// example, "Customer" and "Name" give "Customer.Name"; an empty or null
						// name leaves just "Name".
						string sdtName = string.Empty;
						GetParentSDTAndLevel(this, out sdtName);
						if (!string.IsNullOrEmpty(sdtName))
							value = sdtName + "." + properties.GetPropertyValue<string>("Field");
						else
							value = properties.GetPropertyValue<string>("Field");
						break;
					}
				case "SDT":
					{
						string sdtName;
						// Uses the same helper as FieldSpecifier but keeps its return value and
						// discards the name.
						value = GetParentSDTAndLevel(this, out sdtName);
						break;
					}
				case "Height":
				case "Width":
					{
						// Grid columns and nodes with no BasedOn get an empty size, and true is
						// still returned. Otherwise GxWidth or GxHeight is read from the based-on
						// object, depending on which property was asked for.
						if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
							value = "";
						else
						{
							KBObject item = this.Model.Get(properties.GetPropertyValue<BasedOnReference>("BasedOn"));
							value = item.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						}
						return true;
					}
				case "Description":
					{
						value = "";
						// Starts from an empty string so that a missing SDT, a missing
						// FieldSpecifier or an unresolved path all end in a false return.
						Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								SDTItem valueOfCurrentElem = sdt.GetSDTItemFromPath(properties.GetPropertyValue<string>("FieldSpecifier"));
								if (valueOfCurrentElem != null)
									value = valueOfCurrentElem.Description;
							}
							catch (System.Exception)
							{
								// A path lookup that throws is reported as no default, with value
								// set to null.
								value = null;
								return false;
							}
						}
						return !string.IsNullOrEmpty((string)value);
					}
				case "Readonly":
					value = true;
					return true;
				case "AutoResize":
					// Copies AutoResize from the based-on object and falls back to true when there
					// is none.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null)
					{
						KBObject basedOnObject = this.Model.Get(properties.GetPropertyValue<BasedOnReference>("BasedOn"));
						value = basedOnObject.GetPropertyValue<bool>("AutoResize");
					}
					else 
						value = true;
					return true;
				case "AlternateText":
					{
						// Only image-typed fields get alternate text, taken from the node's
						// Description. Otherwise value stays null and the method returns false.
						value = null;
						SDTItem sdtItem = PropertyToSDTITem(properties);
						if (sdtItem != null && IsImageVariable(sdtItem.BasedOn, this.Model))
							value = properties.GetPropertyValue<string>("Description");
						break;
					}
				case "Theme":
					// This is an exact type check, so a subclass of GridColumnsNode takes the
					// non-grid branch.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						Jalnora.Genexus.Common.Objects.SDT sdtObject = GetSDTFromReference(SDT);
						SDTItem item = sdtObject != null ? sdtObject.GetSDTItemFromPath(FieldSpecifier) : null;
						// Image fields in a grid column get an image-specific grid class. A
						// missing SDT or an unresolved field falls back to the plain grid class.
						if (item != null && item.Type == eDBType.IMAGE)
							value = new ClassType(this.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(this.Model, "Attribute_Grid");
					}
					else
					{
						AttributesNode attributesNode = GetParent<AttributesNode>();
						// Attributes nested under a grid or a multiple selection use a box class.
						// Other attributes get a theme chosen by GetDefaultThemeForItem from the
						// four candidates passed in.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(this.Model, "Attribute_Box");
						else
							value = GetDefaultThemeForItem(this.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}
					return true;
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "LeftTextTheme":
					// Inside a grid web form the side texts get their own text block classes.
					// Elsewhere both sides share SideLabel.
					if (GetWebFormNode() == WebFormGenerators_Enum.Grid)
						value = new ClassType(this.Model, "TextBlock_LeftText");
					else
						value = new ClassType(this.Model, "SideLabel");
					break;
				case "RightTextTheme":
					if (GetWebFormNode() == WebFormGenerators_Enum.Grid)
						value = new ClassType(this.Model, "TextBlock_RightText");
					else
						value = new ClassType(this.Model, "SideLabel");
					break;
				case "ShowInMedium":
					// Visibility defaults cascade: Medium follows Large, and Small follows Medium,
					// so a node hidden in Large is hidden in Small too unless one of them is set
					// explicitly.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent is shown on extra-small screens by
					// default. Parent must have at least one child, which holds since this node is
					// one of them.
					value = Parent.Children.First() == this;
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				default:
					// Any property without a case here is an error rather than a silent false.
					throw new WebPanelDesignerException(string.Format(@"No default value found for property {0} in class {1}.", propertyName, this.GetType().Name));
			}

			return (value != null);
		}

		// Returns null when the SDT reference does not resolve or FieldSpecifier is null. Unlike
		// the Description case, an exception from the path lookup is not caught here.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		private Jalnora.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			Jalnora.Genexus.Common.Objects.SDT SDT;

			SDT = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (SDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return SDT.GetSDTItemFromPath(properties.GetPropertyValue<string>("FieldSpecifier"));
			}

			return null;
		}

		// Reports true only when basedOnRef resolves to a Domain or an Attribute whose type is
		// IMAGE. A null reference or any other kind of object gives false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			KBObject attribute;

			if (basedOnRef != null)
			{
				attribute = model.Get(basedOnRef.ToKBObjectReference());

				if (attribute is Domain)
				{
					if ((attribute as Domain).Type == eDBType.IMAGE)
						return true;
				}
				else if (attribute is Jalnora.Genexus.Common.Objects.Attribute)
				{
					if ((attribute as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.IMAGE)
						return true;
				}
			}

			return false;
		}
	}
}
