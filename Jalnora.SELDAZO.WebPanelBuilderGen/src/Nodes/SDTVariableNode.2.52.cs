/*
 * Supplies default values for the properties of a designer node that stands for an SDT-typed
 * variable in a web panel form. GetDefaultValue switches on the property name and builds each
 * default from the property bag, the node's place in the tree, the BasedOn object in the model, or
 * the designer settings. Several defaults feed on others: FieldSpecifier prefixes the Field name
 * with a path found by walking the parent nodes. Description and AlternateText both look up the
 * SDT item through the SDT and FieldSpecifier values in the bag. The two private helpers do that
 * item lookup and test whether a BasedOn object is an image domain or attribute.
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Definition.Part;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Parts;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structures;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field", InternalNameVisible = false, InternalNameDescription = "Name")]
	[ControlDef("Label", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.GENERATED, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.GENERATED, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.GENERATED, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.GENERATED, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.GENERATED, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.GENERATED, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.GENERATED, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.GENERATED, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.GENERATED, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.GENERATED, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.GENERATED, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.GENERATED, "GridKey_{InternalName}", true)]
	/// <summary>
	/// Represents a node that models a Variable(of type SDT) that is shown in a results grid as opposed to a filterable column
	///  Use for showing a variable in a grid
	/// </summary>
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Returns true when value holds a usable default and false when there is none, such as a
		// null settings symbol or an empty description; a name outside the switch throws instead
		// of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					{
						Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOnRefObject = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
						// A node whose direct parent is a GridColumnsNode takes no size from
						// BasedOn, and neither does a node without BasedOn; both get an empty
						// string. Otherwise Width reads the BasedOn object's GxWidth and Height
						// reads its GxHeight.
						if (basedOnRefObject != null && !(this.GetParent() is GridColumnsNode))
						{
							KBObject basedOnObject = Model.GetObject(basedOnRefObject.Reference);
							value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
							return true;
						}
						else
						{
							value = "";
							return true;
						}
					}
				case "AutoResize":
					{
						Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOnRefObject = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
						// With no BasedOn reference AutoResize defaults to true; otherwise it
						// copies the AutoResize value of the BasedOn object.
						if (basedOnRefObject != null)
						{
							KBObject basedOnObject = Model.GetObject(basedOnRefObject.Reference);
							value = basedOnObject.GetPropertyValue<bool>("AutoResize");
						}
						else
							value = true;
						return true;
					}
				case "RequiredSymbol":
					{
						WebPanelDesignerSettings settings = GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						// A null setting means no default, so the method reports false.
						return value != null;
					}
				case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings settings = GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						return value != null;
					}
				case "FieldSpecifier":
					{
						string prefix = string.Empty;
						// Only the prefix output is used here; the helper's return value is
						// dropped. Example: prefix "Customer" and Field "Name" give
						// "Customer.Name", while an empty prefix gives "Name" alone.
						GetParentSDTAndLevel(this, out prefix);

						if (!string.IsNullOrEmpty(prefix))
							value = prefix + "." + properties.GetPropertyValue<string>("Field");
						else
							value = properties.GetPropertyValue<string>("Field");
						return value != null;
					}

				case "SDT":
					{
						string prefix;
						// The same helper's return value becomes the SDT default, and its prefix
						// output is dropped.
						value = GetParentSDTAndLevel(this, out prefix);
						return value != null;
					}

				case "Description":
					{
						value = "";
						SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						// The lookup needs both an SDT and a FieldSpecifier in the bag. Any
						// exception while fetching the item turns the result into null and false.
						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								SDTItem item = (SDTItem)sdt.GetSDTItem(properties.GetPropertyValue<string>("FieldSpecifier"));
								if (item != null)
									value = item.Description;
							}
							catch (System.Exception)
							{
								value = null;
								return false;
							}
						}
						// When the item is missing or has no description, value stays "" and the
						// method reports false.
						return !string.IsNullOrEmpty((string)value);
					}

				case "AlternateText":
					{
						value = null;
						SDTItem item = PropertyToSDTITem(properties);
						// Alternate text is given only to items whose BasedOn is an image domain
						// or attribute, and it then reuses the Description value from the bag.
						if (item != null && IsImageVariable(item.BasedOn, Model))
							value = properties.GetPropertyValue<string>("Description");
						return value != null;
					}
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "Theme":
					// The check compares exact types, so subclasses of GridColumnsNode go to the
					// else branch. This branch reads the node's own SDT and FieldSpecifier members
					// rather than the bag, and it picks Attribute_Image_Grid for image items and
					// Attribute_Grid for all others.
					if (this.GetParent().GetType() == typeof(GridColumnsNode))
					{
						SDTItem item = (SDTItem)GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);
						if (item != null && item.Type == eDBType.IMAGE)
							value = new ClassType(Model, "Attribute_Image_Grid");
						else
							value = new ClassType(Model, "Attribute_Grid");
						return true;
					}
					else
					{
						AttributesNode attributesNode = GetParent<AttributesNode>();
						// Attributes placed under a grid or a multiple-selection node get
						// Attribute_Box; any other placement passes four candidate class names to
						// GetDefaultThemeForItem.
						if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
							value = new ClassType(Model, "Attribute_Box");
						else
							value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						return true;
					}
				case "LeftTextTheme":
					// Any generator other than the enum's default value selects
					// TextBlock_LeftText, and the default value selects SideLabel; RightTextTheme
					// below follows the same rule.
					if ((Part.RootNode as WebFormNode).Generator != default(WebFormGenerators_Enum))
						value = new ClassType(Model, "TextBlock_LeftText");
					else
						value = new ClassType(Model, "SideLabel");
					return value != null;
				case "RightTextTheme":
					if ((Part.RootNode as WebFormNode).Generator != default(WebFormGenerators_Enum))
						value = new ClassType(Model, "TextBlock_RightText");
					else
						value = new ClassType(Model, "SideLabel");
					return value != null;
				case "ShowInExtraSmall":
					{

						// Only the parent's first child defaults to showing at the extra-small
						// size; every later sibling defaults to false.
						value = this.GetParent().AsEnumerable().First() == this;
						return true;
					}
				case "ShowInMedium":
					// Each smaller size copies the next larger one from the bag: Medium copies
					// Large here, and Small copies Medium below.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "Readonly":
					// A variable of this node is read-only unless set otherwise.
					value = true;
					return true;
				default:
					// The error message is formatted with the requested property name and this
					// node's name.
					throw new WebPanelDesignerException(String.Format(MessageService.Get(Constants.PropertyNotSupported), propertyName, this.GetName()));

			}
		}
		#region IGridItem Members

		// Returns null when the bag has no FieldSpecifier or its SDT reference cannot be resolved;
		// otherwise it returns the item found at that specifier path.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			string fieldSpecifier = properties.GetPropertyValue<string>("FieldSpecifier");
			if (fieldSpecifier != null)
			{
				SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (sdt != null)
				{
					return (SDTItem)sdt.GetSDTItem(fieldSpecifier);
				}
			}
			return null;
		}

		// A null reference gives false. Otherwise the referenced object counts as an image when it
		// is a Domain or an Attribute whose type is IMAGE.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			KBObject basedOnObj;
			if (basedOnRef != null)
			{
				basedOnObj = model.GetObject(basedOnRef.Reference);
				if (basedOnObj as Jalnora.Genexus.Common.Objects.Domain != null && basedOnObj as Jalnora.Genexus.Common.Objects.Domain != null && (basedOnObj as Jalnora.Genexus.Common.Objects.Domain).Type == eDBType.IMAGE)
				{
					return true;
				}

				if (basedOnObj as Jalnora.Genexus.Common.Objects.Attribute != null && (basedOnObj as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.IMAGE)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
