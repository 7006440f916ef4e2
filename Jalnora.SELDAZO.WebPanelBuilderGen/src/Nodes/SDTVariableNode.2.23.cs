/*
 * Supplies default values for the design properties of an SDT variable node in a web panel
 * designer. GetDefaultValue resolves each property name from the designer settings, the node's
 * place in the tree, a BasedOn object, or the SDT item the node points at. Several defaults read
 * other properties from the same bag: FieldSpecifier joins the parent SDT path with Field,
 * Description and AlternateText look up the SDT item through SDT and FieldSpecifier, and
 * ShowInSmall follows ShowInMedium, which follows ShowInLarge. PropertyToSDTITem is the SDT item
 * lookup used by AlternateText.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef attributes give each generated control, variable
    // and method a key and a name template built around the {InternalName} placeholder.
    [ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Visible, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        // Each case sets value and returns true when it produced a usable default. Some cases
        // return true even for an empty string, so callers get an explicit empty default rather
        // than none. A name with no case throws.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings;
            string fieldPath;
            Jalnora.SELDAZO.Common.Types.BasedOnReference basedOn;
            KBObject basedOnObject;
            SDTItem columnItem;
            SDTItem sdtItem;
            AttributesNode attributesNode;
            // Only the Description case assigns sdt; the default keeps the shared local definitely
            // assigned for the compiler.
            var sdt = default(Jalnora.Genexus.Common.Objects.SDT);

            switch (propertyName)
            {
                case "RequiredSymbol":
                    // Returns false when the designer settings have no RequiredSymbol, so no
                    // default is applied.
                    settings = Context.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RequiredSymbol;
                    return value != null;
                case "SDT":
                    // Only the returned parent SDT is used here; the field path from the out
                    // parameter is discarded.
                    value = GetParentSDTAndLevel(this, out fieldPath);
                    return value != null;
                case "Height":
                case "Width":
                    // With no BasedOn object, or inside a grid column, the size defaults to an
                    // empty string and is still reported as set.
                    if (properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn") == null)
                    {
                        value = "";
                        return true;
                    }
                    if (Parent is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
                    basedOnObject = Context.Model.Get<KBObject>(basedOn.Value);
                    // Width reads GxWidth and Height reads GxHeight from the BasedOn object, so
                    // the size follows the referenced definition.
                    value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    return true;
                case "FieldSpecifier":
                    fieldPath = string.Empty;
                    GetParentSDTAndLevel(this, out fieldPath);

                    // The field path of the enclosing SDT levels is prefixed when present. For
                    // example, path "Customer.Address" with Field "City" gives
                    // "Customer.Address.City". An empty path gives just "City".
                    if (!string.IsNullOrEmpty(fieldPath))
                        value = $@"{fieldPath}.{properties.GetPropertyValue<string>("Field")}";
                    else
                        value = properties.GetPropertyValue<string>("Field");
                    return value != null;
                case "RequiredSymbolTheme":
                    settings = Context.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RequiredSymbolTheme;
                    return value != null;
                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;
                case "DatePicker":
                    // Any property value other than exactly "No", including null, turns the date
                    // picker on.
                    if (Context.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No")
                        value = true;
                    else
                        value = false;
                    return true;
                case "Theme":
                    // Matches the exact parent type only, unlike the `is` test used for Height and
                    // Width, so a subclass of GridColumnsNode falls through to the non-grid
                    // themes.
                    if (Parent.GetType() == typeof(GridColumnsNode))
                    {
                        // This branch uses the node's own SDT and FieldSpecifier members, not the
                        // values in the passed property bag. Bitmap fields get the image grid
                        // class.
                        columnItem = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
                        if (columnItem != null && columnItem.Type == eDBType.BITMAP)
                            value = new ClassType(Context.Model, "Attribute_Image_Grid");
                        else
                            value = new ClassType(Context.Model, "Attribute_Grid");
                        return true;
                    }
                    attributesNode = GetParent<AttributesNode>();
                    // Attributes under a grid or a multiple selection node use the box class.
                    // Everything else gets a theme from GetDefaultThemeForItem, given transaction,
                    // date, datetime and checkbox class names.
                    if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                        value = new ClassType(Context.Model, "Attribute_Box");
                    else
                        value = GetDefaultThemeForItem(Context.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                    return true;
                case "Description":
                    // Starting from an empty string means a missing SDT, field specifier or item,
                    // or an empty description, all end in a false return at the end of the case.
                    value = "";
                    sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            sdtItem = (SDTItem)sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (sdtItem != null)
                                value = sdtItem.Description;
                        }
                        catch (System.Exception)
                        {
                            // A failed item lookup is treated as "no default", not as an error
                            // reaching the designer.
                            value = null;
                            return false;
                        }
                    }
                    return !string.IsNullOrEmpty((string)value);
                case "LeftTextTheme":
                    // Non-Abstract generators get the left text block class and the Abstract
                    // generator gets SideLabel. A new ClassType is never null, so this returns
                    // true.
                    if (WebFormHelper.GetWebFormGeneratorObject(Context.RootNode as WebFormNode) != WebFormGenerators_Enum.Abstract)
                        value = new ClassType(Context.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(Context.Model, "SideLabel");
                    return value != null;
                case "ShowInMedium":
                    // The responsive visibility defaults cascade. Medium copies Large and Small
                    // copies Medium, so turning off Large changes the defaults of both smaller
                    // sizes.
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "AutoResize":
                    // Without a BasedOn object the control auto-resizes. Otherwise the AutoResize
                    // flag is copied from the referenced object.
                    if (properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn") == null)
                    {
                        value = true;
                        return true;
                    }
                    basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
                    basedOnObject = Context.Model.Get<KBObject>(basedOn.Value);
                    value = basedOnObject.GetPropertyValue<bool>("AutoResize");
                    return true;
                case "ShowInExtraSmall":
                    // Only the first child of the parent is shown by default on extra small
                    // screens. For example, with three sibling nodes only the first gets true.
                    value = Parent.Children.First() == this;
                    return true;
                case "RightTextTheme":
                    if (WebFormHelper.GetWebFormGeneratorObject(Context.RootNode as WebFormNode) != WebFormGenerators_Enum.Abstract)
                        value = new ClassType(Context.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(Context.Model, "SideLabel");
                    return value != null;
                case "Readonly":
                    // SDT variable controls default to read-only.
                    value = true;
                    return true;
                case "AlternateText":
                    value = null;
                    // Alternate text applies only to items based on an image. The item is found
                    // through the bag's SDT and FieldSpecifier.
                    sdtItem = PropertyToSDTITem(properties);
                    if (sdtItem != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)sdtItem.BasedOn, Context.Model))
                        value = properties.GetPropertyValue<string>("Description");
                    return value != null;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                default:
                    // Names the property and the node's fully qualified name in the message, so
                    // the missing case can be traced to a specific node.
                    throw new WebPanelDesignerException(string.Format(MessageHelper.GetString("PELRETEC_DesignPropertyNotDefined"), propertyName, this.FullyQualifiedName));
            }
        }

        // Resolves the SDT item named by the bag's SDT reference and FieldSpecifier. Returns null
        // when either cannot be resolved. Unlike the Description case, it does not catch
        // exceptions from GetItem, so a failing lookup propagates to the AlternateText caller.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            var sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if ((sdt != null) && (properties.GetPropertyValue<string>("FieldSpecifier") != null))
                {                
                    // The result of GetItem is cast to SDTItem, so a different item kind would
                    // throw an invalid cast exception here.
                    return (SDTItem)sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                } 
                return null;
        } 
    }
}
