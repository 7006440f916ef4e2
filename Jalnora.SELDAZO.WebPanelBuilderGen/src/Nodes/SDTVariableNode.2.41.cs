/*
 * Supplies default property values for a designer node that stands for one field of a structured
 * data type (SDT). The node also declares, through attributes, the controls and variables it
 * contributes to the form. GetDefaultValue switches on the property name. It derives each default
 * from the node's property bag, its place in the designer tree, the form's
 * WebPanelDesignerSettings, or the referenced SDT or BasedOn object. Some defaults chain, so
 * ShowInSmall follows ShowInMedium, which follows ShowInLarge. Two private helpers find the SDT
 * item named by FieldSpecifier and test whether a BasedOn reference resolves to a BLOB-typed
 * domain or attribute.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Attributes;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Services;
using Artech.GXplorer.Common.Services;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Strings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every ControlDef and VariableDef format below embeds the {InternalName} placeholder, so each
	// contributed control and variable name is tied to this node's internal name.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Image, visibilityType: ControlVisibilityType_Enum.Visible, controlFormat: "{InternalName}_var_ContextHelpImage", isPartVar: true)]
	[ControlDef("TableContainer", ControlType_Enum.DataContainer, visibilityType: ControlVisibilityType_Enum.Visible, controlFormat: "Table_Container_{InternalName}", isPartVar: true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, visibilityType: ControlVisibilityType_Enum.Visible, controlFormat: "TextBlock_var_Required_{InternalName}", isPartVar: true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.DataContainer, visibilityType: ControlVisibilityType_Enum.Visible, controlFormat: "{InternalName}_ColumnsFilterSection", isPartVar: true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, visibilityType: ControlVisibilityType_Enum.Visible, controlFormat: "RunTimeSelector_TextBlock_{InternalName}", isPartVar: true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, visibilityType: ControlVisibilityType_Enum.Visible, controlFormat: "{InternalName}_var_RightText", isPartVar: true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, controlFormat: "IsVisibleSDTVar_{InternalName}", isPartVar: true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, controlFormat: "S_{InternalName}", isPartVar: true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, controlFormat: "GridKey_{InternalName}", isPartVar: true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, visibilityType: ControlVisibilityType_Enum.Visible, controlFormat: "TextBlock_var_{InternalName}", isPartVar: true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, visibilityType: ControlVisibilityType_Enum.Visible, controlFormat: "{InternalName}_var_LeftText", isPartVar: true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, controlFormat: "SelectionSummary_{InternalName}", isPartVar: true)]
	[ControlDef("Variable", ControlType_Enum.DataContainer, visibilityType: ControlVisibilityType_Enum.Visible, controlFormat: "SDTVar_{InternalName}", isPartVar: true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// The result says whether value holds a usable default. Every handled branch assigns value
		// before returning, and any property name not listed raises WebPanelDesignerException.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out Object value)
		{
			WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings theme;
			string parentSDTAndLevel;
			SDTItem item;
			AttributesNode parent;

			switch (propertyName)
			{
				case "SDT":
					// The object returned by GetParentSDTAndLevel becomes the default SDT
					// reference. The level string it also returns is not used here.
					value = GetParentSDTAndLevel(this, out parentSDTAndLevel);
					return value != null;

				case "Description":
					// Starting from an empty string means that a missing SDT or FieldSpecifier, or
					// an item with no description, ends in a false result from the IsNullOrEmpty
					// check.
					value = "";
					SDT sdtFromSDTReference = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdtFromSDTReference != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						// Any exception thrown while looking up the item is swallowed, and the
						// method then reports no default with a null value.
						try
						{
							SDTItem sdtItem = sdtFromSDTReference.Structure.GetItem(properties.GetPropertyValue<string>("FieldSpecifier")) as SDTItem;
							if (sdtItem != null)
								value = sdtItem.Description;
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
					return !String.IsNullOrEmpty((string)value);

				case "FieldSpecifier":
					// The parent's level path prefixes the field name. For example, level "Orders"
					// and Field "Total" give "Orders.Total", while an empty level gives just
					// "Total".
					parentSDTAndLevel = string.Empty;
					GetParentSDTAndLevel(this, out parentSDTAndLevel);
					if (!String.IsNullOrEmpty(parentSDTAndLevel))
						value = parentSDTAndLevel + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					return value != null;

				case "DescriptionTheme":
					value = this.GetDefaultDescriptionThemeValue();
					return true;

				case "RequiredSymbolTheme":
					// RequiredSymbolTheme and RequiredSymbol come straight from the form's
					// designer settings and count as a default only when the setting is non-null.
					theme = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = theme.RequiredSymbolTheme;
					return value != null;

				case "RequiredSymbol":
					theme = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = theme.RequiredSymbol;
					return value != null;

				case "LeftTextTheme":
					// The root node is cast with as and then dereferenced at once. A form
					// generated as a WebPanel uses the SideLabel class, and any other generator
					// gets the TextBlock_LeftText class.
					if ((base.FormDesignerPart.GetRootNode() as WebFormNode).WebFormGenerateAs != WebFormGenerators_Enum.WebPanel)
						value = new ClassType(this.Model, "TextBlock_LeftText");
					else
						value = new ClassType(this.Model, "SideLabel");
					return value != null;

				case "RightTextTheme":
					if ((base.FormDesignerPart.GetRootNode() as WebFormNode).WebFormGenerateAs != WebFormGenerators_Enum.WebPanel)
						value = new ClassType(this.Model, "TextBlock_RightText");
					else
						value = new ClassType(this.Model, "SideLabel");
					return value != null;

				case "Width":
				case "Height":
					// Width and Height are empty when there is no BasedOn reference or the node
					// sits under GridColumnsNode. Otherwise they are copied from the BasedOn
					// object's GxWidth or GxHeight. The result is true even for the empty string.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null || this.DesignerParent is GridColumnsNode)
						value = "";
					else
					{
						Jalnora.Common.Properties.PropertiesObject basedOnObject = (Jalnora.Common.Properties.PropertiesObject)this.Model.Get(properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn").ToRef());
						value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					}
					return true;

				case "Readonly":
					value = true;
					return true;

				case "Theme":
					// The exact type comparison means a subclass of GridColumnsNode takes the else
					// branch. The grid-column branch reads the node's own SDT and FieldSpecifier,
					// not the property bag, and gives BLOB fields the image grid class.
					if (this.DesignerParent.GetType() == typeof(GridColumnsNode))
					{
						item = (SDTItem)GetSDTFromReference(this.SDT).Structure.GetItem(this.FieldSpecifier);
						if (item != null && item.Type == eDBType.BLOB)
							value = new ClassType(this.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(this.Model, "Attribute_Grid");
					}
					else
					{
						// Outside grid columns, an enclosing AttributesNode whose parent is a grid
						// or a multiple-selection node gets Attribute_Box. Every other case picks
						// among the transaction, date, datetime and checkbox classes by field
						// type.
						parent = base.GetParent<AttributesNode>();
						if (parent != null && (parent.DesignerParent is BaseGridNode || parent.DesignerParent is MultipleSelectionNode))
							value = new ClassType(this.Model, "Attribute_Box");
						else
							value = this.GetDefaultThemeForItem(this.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}
					return true;

				case "AutoResize":
					// With no BasedOn the node auto-resizes by default. Otherwise it inherits the
					// BasedOn object's AutoResize value.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null)
						value = true;
					else
					{
						Jalnora.Common.Properties.PropertiesObject po = (Jalnora.Common.Properties.PropertiesObject)this.Model.Get(properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn").ToRef());
						value = po.GetPropertyValue<bool>("AutoResize");
					}
					return true;

				case "ShowInSmall":
					// Visibility defaults cascade downward. If ShowInLarge is false, ShowInMedium
					// and ShowInSmall also default to false unless they are set explicitly.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInExtraSmall":
					// By default only the first child among its siblings is shown on extra-small
					// screens.
					value = this.DesignerParent.DesignerChildren.First() == this;
					return true;

				case "AlternateText":
					value = null;
					// Only fields whose BasedOn resolves to a BLOB domain or attribute get
					// alternate text, taken from Description. Any other field returns null and
					// false.
					item = this.PropertyToSDTITem(properties);
					if (item != null && this.IsImageVariable(item.BasedOn, this.Model))
						value = properties.GetPropertyValue<string>("Description");
					return value != null;

				default:
					throw new WebPanelDesignerException(MessageCatalog.GetMessage("VariableDesigner_GDV_NoAssignment",
						propertyName, this.ToString()));
			}
		}

		// Resolves the SDT item from the property bag values rather than the node's own
		// properties. It returns null when the SDT reference does not resolve or FieldSpecifier is
		// null.
		private SDTItem PropertyToSDTITem(Jalnora.Common.Properties.IPropertyBag properties)
		{
			SDT sdtRef = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

			if (sdtRef != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				return (SDTItem)sdtRef.Structure.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
			return null;
		}

		// Returns true only when the reference resolves to a Domain or an Attribute whose type is
		// BLOB. A null reference, any other object kind or any other type yields false.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			KBObject basedOnObj;
			if (basedOnRef != null)
			{
				basedOnObj = model.Get(basedOnRef.ToRef());
				if ((basedOnObj is Domain) && ((Domain)basedOnObj).Type.Equals(eDBType.BLOB))
					return true;
				else if (basedOnObj is Jalnora.Genexus.Common.Objects.Attribute && ((Jalnora.Genexus.Common.Objects.Attribute)basedOnObj).Type.Equals(eDBType.BLOB))
					return true;
			}
			return false;
		}
	}
}
