/*
 * Works out default values for the properties of an SDT variable node in a web panel designer,
 * choosing the default by property name. Each case builds its value from the node's place in the
 * tree, its parent SDT, a referenced BasedOn object, the designer settings or the object's
 * properties. It returns whether a value was found, and it throws for names it does not handle.
 * Some defaults read other properties, so FieldSpecifier uses Field, Description uses SDT and
 * FieldSpecifier, and ShowInSmall follows ShowInMedium, which follows ShowInLarge.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonNodeProperties;
using Jalnora.SELDAZO.Common.CommonProperties;
using Jalnora.SELDAZO.Common.CommonWebHelper;
using Jalnora.SELDAZO.Common.CommonWebHelper.CurrentThemeInfo;
using Jalnora.SELDAZO.Common.CommonWebHelper.Grid;
using Jalnora.SELDAZO.Common.CommonWebHelper.Themes.GX.Generation;
using Jalnora.SELDAZO.Common.CommonWebHelper.WorkWithPlus;
using Jalnora.SELDAZO.Common.CommonWebHelper.WorkWithPlusGrid;
using Jalnora.SELDAZO.Common.CommonWebHelper.WorkWithPlusGrid.GridFilter;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.EditorTypes;
using Jalnora.SELDAZO.Common.Infrastructure;
using Jalnora.SELDAZO.Common.Infrastructure.ObjectDesigner;
using Jalnora.SELDAZO.Common.Infrastructure.ObjectDesigner.DocViewerHelper.LightText;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.ThemeClasses;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Images;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlNodes.InteractiveGridNodes.GridPatternNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlNodes.InteractiveGridNodes.MultipleSelectionNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls.Base;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CommonInterfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutTableColumn;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Property;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.StandardGridNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.StandardGridNodes.StandardGridColumn;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.StandardForm.WebForm.Generator.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.StandardForm.WebForm.Generator.Node;
using Jalnora.SELDAZO.WebPanelBuilderGen.StandardForm.WebForm.Generator.Strategy;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class-level attributes declare the controls, variables, methods and icons tied to this
	// node type, and most of their name patterns embed the {InternalName} placeholder.
	[ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "TextBlock_var_{InternalName}", true)]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Normal, "IsVisibleSDTVar_{InternalName}", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Normal, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Standard, MethodVisibilityType_Enum.Normal, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "&{InternalName}.CreateItem", true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Normal, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Normal, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Normal, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Normal, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Normal, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Normal, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Normal, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Normal, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Normal, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		/// <summary>
		/// Gets the default value of the property with the name specified
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="properties">Properties node containing the property</param>
		/// <param name="value">Returned value of the property</param>
		/// <returns>True if the property can determine its value, false otherwise</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Each case sets the out value and returns true only when a usable default exists, and
			// a false return tells the caller this method gave no value.
			switch (propertyName)
			{
			    // The SDT default comes from walking up to the parent SDT, and the specifier
			    // produced by that walk is not used here.
			    case "SDT":
			        string parentSpecifier;
			        value = GetParentSDTAndLevel(this, out parentSpecifier);
			        return value != null;

			    // The parent's specifier is joined to Field with a dot. For example, a specifier
			    // "Customer" and Field "Name" give "Customer.Name", while an empty specifier gives
			    // just "Name".
			    case "FieldSpecifier":
			        string sdtSpecifier;
			        GetParentSDTAndLevel(this, out sdtSpecifier);

			        if (!string.IsNullOrEmpty(sdtSpecifier))
			            value = sdtSpecifier + "." + properties.GetPropertyValue<string>("Field");
			        else
			            value = properties.GetPropertyValue<string>("Field");
			        // This is false only when there is no specifier and Field is null.
			        return value != null;

			    case "DescriptionTheme":
			        value = GetDefaultDescriptionThemeValue();
			        return true;

			    case "Description":
			        // The value starts as empty, so a missing SDT or FieldSpecifier ends in the
			        // false return below.
			        value = string.Empty;
			        SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			        if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			        {
			            try
			            {
			                // The SDT item is looked up by its full dotted specifier, and any
			                // exception from the lookup is handled as a missing default.
			                SDTItem descriptionItem = SDTHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
			                if (descriptionItem != null)
			                    value = descriptionItem.Description;
			            }
			            catch (System.Exception)
			            {
			                // Clearing the value before returning false keeps a partly resolved
			                // description from reaching the caller.
			                value = null;
			                return false;
			            }
			        }
			        // An item found with an empty description also counts as no default.
			        return !string.IsNullOrEmpty((string)value);

			    // Height and Width share one path, and the property name picks which Gx dimension
			    // to read.
			    case "Height":
			    case "Width":
			        BasedOnReference basedOnProperty = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			        // Without a BasedOn reference, or when the node sits inside grid columns, the
			        // dimension defaults to an empty string and still counts as resolved.
			        if (basedOnProperty == null || this.Parent is GridColumnsNode)
			        {
			            value = string.Empty;
			            return true;
			        }

			        // The referenced object is fetched from the model by its key and used without
			        // a null check.
			        KBObject imageObj = this.Model.Get<KBObject>(basedOnProperty.ObjectKeyGuid);
				    // Width maps to GxWidth and anything else reaching here, which means Height,
				    // maps to GxHeight.
				    value = imageObj.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");

			        return true;

			    case "AutoResize":
			        BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			        // With no BasedOn object, auto resize defaults to on.
			        if (basedOn == null)
			        {
			            value = true;
			            return true;
			        }

			        // Otherwise the node takes the AutoResize setting of the referenced object.
			        KBObject imageBasedOn = this.Model.Get<KBObject>(basedOn.ObjectKeyGuid);
			        value = imageBasedOn.GetPropertyValue<bool>("AutoResize");

			        return true;
			    case "Readonly":
			        // Boxing true gives a non-null object, so this case returns true.
			        value = (object)true;
			        return value != null;

			    case "ShowInExtraSmall":
			        // Only the first child of the parent is shown at extra-small size by default,
			        // and its siblings default to false.
			        value = this.Parent.Children.First() == this;
			        return true;

			    case "LeftTextTheme":
			        // The GX common web form generator uses the shared SideLabel class, and other
			        // generators use a class specific to left text.
			        if (this.GetWebFormNode().WebFormType != WebFormGenerators_Enum.GXCommonWebFormGenerator)
			            value = (object)new ClassType(this.Model, "TextBlock_LeftText");
			        else
			            value = (object)new ClassType(this.Model, "SideLabel");
			        return value != null;

			    case "RightTextTheme":
			        // This mirrors the left-text rule with a class specific to right text.
			        if (this.GetWebFormNode().WebFormType != WebFormGenerators_Enum.GXCommonWebFormGenerator)
			            value = (object)new ClassType(this.Model, "TextBlock_RightText");
			        else
			            value = (object)new ClassType(this.Model, "SideLabel");
			        return value != null;

			    case "ShowInMedium":
			        // The medium-size default follows the node's ShowInLarge value.
			        value = (object)properties.GetPropertyValue<bool>("ShowInLarge");
			        return true;

			    case "ShowInSmall":
			        // The small-size default follows ShowInMedium, so the large setting can carry
			        // down two levels.
			        value = (object)properties.GetPropertyValue<bool>("ShowInMedium");
			        return true;

			    case "RequiredSymbolTheme":
			        // Both required-symbol defaults come from the designer settings of the owning
			        // form part, which must be a FormDesignerPart for the cast to succeed.
			        WebPanelDesignerSettings themeSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			        value = themeSettings.RequiredSymbolTheme;
			        return value != null;

			    case "RequiredSymbol":
			        WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			        value = settings.RequiredSymbol;
			        return value != null;

			    case "DatePicker":
			        // The date picker defaults to on unless the object's property holds exactly
			        // "No", so a missing or different value still gives true.
			        value = (!"No".Equals(((PropertiesObject)this.Part.KBObject).GetPropertyValue<string>("idUSE_WEB_DATEPICKER"))) ? (object)true : false;
			        return value != null;

			    case "Theme":
			        // This checks the exact type, so subclasses of GridColumnsNode do not take the
			        // grid-column path.
			        if (this.Parent.GetType() == typeof(GridColumnsNode))
			        {
			            // The column's SDT item is found from this node's own SDT and
			            // FieldSpecifier values rather than from the properties bag.
			            SDTItem columnItem = SDTHelper.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			            // Bitmap items get the image grid class, and every other item, or a
			            // missing one, gets the plain grid class.
			            if (columnItem != null && columnItem.Type == eDBType.BITMAP)
			                value = new ClassType(this.Model, "Attribute_Image_Grid");
			            else
			                value = new ClassType(this.Model, "Attribute_Grid");
			            return true;
			        }

			        // When the attributes container belongs to a grid or a multiple selection
			        // node, the box class is used.
			        AttributesNode attributesNode = GetParent<AttributesNode>();
			        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
			            value = new ClassType(this.Model, "Attribute_Box");
			        else
			            value = GetDefaultThemeForItem(this.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
			        // In every other case the class is chosen from the four candidates by the
			        // default-theme helper.
			        return true;

			    case "AlternateText":
			        value = null;
			        // The SDT item is resolved from the property bag, and only an item based on an
			        // image gets an alternate text default.
			        SDTItem sdtItem = PropertyToSDTITem(properties);
			        if (sdtItem != null && IsImageVariable(sdtItem.BasedOn, this.Model))
			            value = properties.GetPropertyValue<string>("Description");
			        // Non-image items leave the value null, so the case reports no default.
			        return value != null;

			    default:
			        // Any property name not listed above causes an exception that names both the
			        // property and the node, instead of returning false.
			        throw new WebPanelDesignerException(string.Format(CultureInfo.InvariantCulture, "Property '{0}' is not supported for node {1}", propertyName, this.AsString()));
			}
		}
	}
}
