/*
 * Supplies default values for the properties of a node that shows one field of a structured data
 * type (SDT) in a web panel designer. GetDefaultValue switches on the property name and builds
 * each default from a different source: the designer settings, the SDT item the node points at,
 * the object named in its BasedOn property, or the node's place in the designer tree.
 * PropertyToSDTITem and IsImageVariable back the AlternateText case by finding the SDT item and
 * checking whether it is based on a bitmap domain or attribute. A property name with no case
 * throws a designer exception.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a role name with a name pattern built around the
	// node's InternalName placeholder.
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.FormCode, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.FormCode, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.FormCode, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.FormCode, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.WebActionVariable, "GridKey_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.FormCode, "Table_Container_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.WebActionVariable, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.FormCode, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WebActionVariable, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.FormCode, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.FormCode, "SDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WebActionVariable, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Returns true when a default was produced and false when none applies. Several cases also
		// read other properties from the same bag, so their defaults follow the current values of
		// those properties.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RequiredSymbol":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						return value != null;
					}
				case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings themeSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
						value = themeSettings.RequiredSymbolTheme;
						return value != null;
					}
				case "SDT":
					{
						// The returned SDT reference is the default; the hierarchy level is not
						// used here.
						value = GetParentSDTAndLevel(this, out string hierarchyLevel);
						return value != null;
					}
				case "FieldSpecifier":
					{
						string hierarchyLevel = string.Empty;
						GetParentSDTAndLevel(this, out hierarchyLevel);
						// Items inside a nested level are prefixed with the level path. For
						// example, level "Lines" and Field "Amount" give "Lines.Amount"; at the
						// top level the bare Field name is used.
						if (!string.IsNullOrEmpty(hierarchyLevel))
						{
							value = string.Concat(hierarchyLevel, ".", properties.GetPropertyValue<string>("Field"));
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
						// Width and Height come from the based on object when not inside grid columns
						BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						// Inside grid columns, or without a BasedOn object, the default is an
						// empty string and no lookup is made.
						if (basedOnRef == null || Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}
						KBObject basedOnObject = Part.Model.Objects.Get(basedOnRef.ObjectKey);
						// The designer property name maps to the based-on object's GxWidth or
						// GxHeight. An object that cannot be found yields an empty string.
						value = basedOnObject == null ? "" : basedOnObject.GetPropertyValue<string>(string.Equals(propertyName, "Width") ? "GxWidth" : "GxHeight");
						return true;
					}
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "Theme":
					{
						// This compares the exact runtime type, unlike the later checks that use
						// "is", so types derived from GridColumnsNode do not take this branch.
						if (Parent.GetType() == typeof(GridColumnsNode))
						{
							// Inside grid columns, a bitmap field gets the image grid class and
							// any other field gets the plain grid class.
							if (GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier).Type == eDBType.BITMAP)
							{
								value = new ClassType(Part.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(Part.Model, "Attribute_Grid");
							}
							return true;
						}
						AttributesNode attrNode = GetParent<AttributesNode>();
						// Attributes under a grid or a multiple-selection node use the box class.
						// Elsewhere the class is chosen by item type, with separate date,
						// date-time and checkbox variants.
						if (attrNode != null && (attrNode.Parent is BaseGridNode || attrNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(Part.Model, "Attribute_Box");
						}
						else
						{
							value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}
						return true;
					}
				case "Description":
					{
						value = "";
						Jalnora.Genexus.Common.Objects.SDT externalSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						// The lookup is attempted only when both the SDT and a field specifier are
						// present; otherwise the empty default makes the method return false.
						if (externalSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								SDTItem item = GetSDTItem(externalSDT, properties.GetPropertyValue<string>("FieldSpecifier"));
								if (item != null)
								{
									value = item.Description;
								}
							}
							catch (System.Exception)
							{
								// A failing item lookup is reported as "no default" instead of
								// letting the exception escape.
								value = null;
								return false;
							}
						}
						// An empty description counts as no default, as does a missing one.
						return !string.IsNullOrEmpty((string)value);
					}
				case "LeftTextTheme":
					{
						// Horizontal layouts use the shared SideLabel class for side texts; every
						// other layout uses a class specific to left or right text.
						if ((Part.RootNode as WebFormNode).LayoutType != WebFormGenerators_Enum.HorizontalLayout)
						{
							value = new ClassType(Part.Model, "TextBlock_LeftText");
							return value != null;
						}
						value = new ClassType(Part.Model, "SideLabel");
						return value != null;
					}
				case "RightTextTheme":
					{
						if ((Part.RootNode as WebFormNode).LayoutType != WebFormGenerators_Enum.HorizontalLayout)
						{
							value = new ClassType(Part.Model, "TextBlock_RightText");
							return value != null;
						}
						value = new ClassType(Part.Model, "SideLabel");
						return value != null;
					}
				case "ShowInMedium":
					// Visibility flows down by size: Medium follows Large and Small follows
					// Medium. Unset sizes therefore inherit the nearest larger size.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// On extra-small screens only the first sibling under the parent is shown by
					// default.
					value = Parent.Nodes.Cast<BaseDesignerNode>().First() == this;
					return true;
				case "AutoResize":
					{
						// Without a BasedOn object the control auto-resizes; otherwise it copies
						// the AutoResize setting of the based-on object.
						if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
						{
							value = true;
							return true;
						}
						BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						KBObject attr = Part.Model.Objects.Get(basedOnRef.ObjectKey);
						value = attr.GetPropertyValue<bool>("AutoResize");
						return true;
					}
				case "Readonly":
					value = true;
					return true;
				case "AlternateText":
					{
						value = null;
						SDTItem item = PropertyToSDTITem(properties);
						// Alternate text applies only to image fields and reuses the Description
						// property.
						if (item != null && IsImageVariable(item.BasedOn, Part.Model))
						{
							value = properties.GetPropertyValue<string>("Description");
						}
						return value != null;
					}
			}
			// The message names both the property and the variable so the failing node can be
			// identified.
			throw new WebPanelDesignerException(string.Format(HelpMsg.PropertyNotSupplied(), propertyName, GetVarSanitizedName(this)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			// Returns null when either the SDT reference or the field specifier is missing.
			// Exceptions from GetSDTItem are not caught here.
			Jalnora.Genexus.Common.Objects.SDT externalSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (externalSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return GetSDTItem(externalSDT, properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			// A missing reference or an object that cannot be found counts as not an image. Only a
			// bitmap domain or a bitmap attribute returns true.
			if (basedOnRef != null)
			{
				KBObject basedOnObject = model.Objects.Get(basedOnRef.ObjectKey);
				if (basedOnObject != null)
				{
					if (basedOnObject is Domain && (basedOnObject as Domain).Type == eDBType.BITMAP)
					{
						return true;
					}
					if (basedOnObject is Attribute && (basedOnObject as Attribute).Type == eDBType.BITMAP)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
