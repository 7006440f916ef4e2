/*
 * Computes default values for the designer properties of a node bound to a field of an SDT, from
 * its property bag, its place in the node tree, the form owner's model and the generator settings.
 * The attributes on the class register the node's internal variables, controls, subroutine and
 * event methods, and icons. Each registration has a name pattern built on {InternalName}.
 * GetDefaultValue answers one property name per call. It returns whether a usable default was
 * produced and throws for any property name it does not handle.
 */
using System;
using System.Linq;
using System.ComponentModel;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Variable Definitions    
    // The Variable, Control, Method and Container Class Definitions regions are repeated several
    // times below, so the registrations of one kind are spread across several blocks rather than
    // grouped together.
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    #endregion
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    #region Container Class Definitions
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    #endregion
    #region Control Definitions
    [ControlDef("ContextHelpImage", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
    #endregion

    #region Variable Definitions
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
    #endregion

    #region Method Definitions
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem", true)]
    #endregion
    #region Control Definitions
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    #endregion
    #region Container Class Definitions

    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    #endregion
    #region Control Definitions
    [ControlDef("RequiredTextBlock", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
    #endregion
    #region Container Class Definitions
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    #endregion
    #region Variable Definitions
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
    #endregion
    #region Control Definitions
    [ControlDef("Label", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [ControlDef("Variable", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
    #endregion
    #region Variable Definitions
    [VariableDef("Iterator", VariableVisibilityType_Enum.Internal, "{InternalName}_Iterator", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Internal, "{InternalName}_MatchCount", true)]
    #endregion
    #region Control Definitions
    [ControlDef("RightText", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    #endregion
    #region Container Class Definitions
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    #endregion
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Sets value on every handled path; the bool tells the caller whether that value should be
        // taken as the default. Several cases read other properties from the same bag, so their
        // defaults depend on how those properties resolve.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                    #region properties' Default Values
                // Description starts as an empty string, and that empty value is reported as no
                // default. Any exception during the item lookup turns into null and false instead
                // of propagating.
                case "Description":
                    {
                        value = "";
                        Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                        // FieldSpecifier is read from the bag here, so when it is unset it may
                        // itself come from the "FieldSpecifier" case further down, which combines
                        // the parent level with Field.
                        if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                        {
                            try
                            {
                                SDTItem targetSDTItem = sdt.GetItemOrNull(properties.GetPropertyValue<string>("FieldSpecifier"));
                                if (targetSDTItem != null)
                                    value = targetSDTItem.Description;
                            }
                            catch (System.Exception)
                            {
                                value = null;
                                return false;
                            }
                        }
                        // An item found with an empty description gives the same false result as
                        // an item that was not found.
                        return !String.IsNullOrEmpty((string)value);
                    }
                // Width and Height share one branch. The property name chooses GxWidth or GxHeight
                // on the based-on object.
                case "Width":
                case "Height":
                    {
                        // With no BasedOn, or inside a GridColumnsNode parent or any subclass
                        // (this is an is test), the default is an empty string, and it still
                        // counts as a valid default.
                        if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
                        {
                            value = "";
                            return true;
                        }
                        BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                        // The based-on object is loaded by key from the form owner's model and
                        // read through PropertiesObject.
                        KBObject basedOnObject = KBObject.Get(GetFormOwner().Model, basedOn.ObjectKey);
                        value = ((PropertiesObject)basedOnObject).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        return true;
                    }
                // Alternate text is offered only for items whose BasedOn is an image. It then
                // mirrors the Description property, so it also inherits that property's default
                // path.
                case "AlternateText":
                    {
                        value = null;
                        SDTItem sdtItem = PropertyToSDTITem(properties);
                        if (sdtItem != null && IsImageVariable(sdtItem.BasedOn, GetFormOwner().Model))
                            value = properties.GetPropertyValue<string>("Description");
                        return value != null;
                    }
                // AutoResize is true without BasedOn; otherwise it copies the based-on object's
                // AutoResize flag.
                case "AutoResize":
                    {
                        if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
                        {
                            value = true;
                            return true;
                        }
                        BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                        KBObject basedOnObject = KBObject.Get(GetFormOwner().Model, basedOn.ObjectKey);
                        value = ((PropertiesObject)basedOnObject).GetPropertyValue<bool>("AutoResize");
                        return true;
                    }
                case "Theme":
                    {
                        // An exact type comparison, unlike the is test in the Width case, so
                        // subclasses of GridColumnsNode fall through to the attribute-based
                        // themes. This branch uses the node's own SDT and FieldSpecifier members
                        // rather than the property bag.
                        if (Parent.GetType() == typeof(GridColumnsNode))
                        {
                            SDTItem sdtItem = GetSDTFromReference(SDT).GetItemOrNull(FieldSpecifier);
                            // A BITMAP field gets the image grid class; every other type, and an
                            // item that cannot be found, gets Attribute_Grid.
                            if (sdtItem != null && sdtItem.Type == eDBType.BITMAP)
                                value = new ClassType(GetFormOwner().Model, "Attribute_Image_Grid");
                            else
                                value = new ClassType(GetFormOwner().Model, "Attribute_Grid");

                            return true;
                        }

                        // The nearest AttributesNode ancestor decides the theme. Under a grid or a
                        // multiple-selection node the field uses Attribute_Box. Otherwise
                        // GetDefaultThemeForItem chooses among the transaction, date, datetime and
                        // checkbox classes.
                        AttributesNode attributesNode = this.GetParent<AttributesNode>();
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                            value = new ClassType(GetFormOwner().Model, "Attribute_Box");
                        else
                            value = GetDefaultThemeForItem(GetFormOwner().Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");

                        return true;
                    }

                // The responsive flags cascade downward: ShowInSmall defaults to ShowInMedium,
                // which defaults to ShowInLarge. Setting only ShowInLarge to false therefore hides
                // the field at medium and small sizes as well.
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowInExtraSmall":
                    // Only the first child of the parent is shown at extra-small size by default.
                    // For example, a second field in the same container gets false.
                    value = Parent.Children.First() == this;
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "LeftTextTheme":
                    // Any generator other than Classic gets the TextBlock_LeftText class, while
                    // Classic gets SideLabel. A new ClassType is never null, so the result is
                    // true.
                    if ((GetFormOwner().RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Classic)
                        value = new ClassType(GetFormOwner().Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(GetFormOwner().Model, "SideLabel");

                    return value != null;
                case "RightTextTheme":
                    // Same rule as the left text, using TextBlock_RightText for non-Classic
                    // generators.
                    if ((GetFormOwner().RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Classic)
                        value = new ClassType(GetFormOwner().Model, "TextBlock_RightText");
                    else
                        value = new ClassType(GetFormOwner().Model, "SideLabel");

                    return value != null;
                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;
                case "RequiredSymbol":
                    // The required symbol and its theme come from the form owner's
                    // WebPanelDesignerSettings. A null setting is reported as no default.
                    var generatorSettings = GetFormOwner().GetSettingsProperties<WebPanelDesignerSettings>();
                    value = generatorSettings.RequiredSymbol;
                    return value != null;
                case "RequiredSymbolTheme":
                    // The generatorSettings variable declared in the RequiredSymbol section is in
                    // scope for the whole switch, so it is reassigned here rather than redeclared.
                    generatorSettings = GetFormOwner().GetSettingsProperties<WebPanelDesignerSettings>();
                    value = generatorSettings.RequiredSymbolTheme;
                    return value != null;
                case "SDT":
                    {
                        string levelStr;
                        // The SDT is taken from the ancestors through GetParentSDTAndLevel; the
                        // level path it also returns is discarded in this case.
                        value = GetParentSDTAndLevel(this, out levelStr);
                        return value != null;
                    }
                case "FieldSpecifier":
                    {
                        string levelStr;
                        GetParentSDTAndLevel(this, out levelStr);
                        // The level path prefixes Field with a dot. For example, level "Items" and
                        // Field "Name" give "Items.Name", while an empty level gives just "Name".
                        // A null Field with no level yields false.
                        if (!String.IsNullOrEmpty(levelStr))
                            value = levelStr + "." + properties.GetPropertyValue<string>("Field");
                        else
                            value = properties.GetPropertyValue<string>("Field");
                        return value != null;
                    }
                case "DatePicker":
                    // Any value of the generator's idUSE_WEB_DATEPICKER property other than the
                    // exact string "No", null included, turns the date picker on.
                    if (((PropertiesObject)GetFormOwner().Generator).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No")
                        value = true;
                    else
                        value = false;
                    return true;
                case "Readonly":
                    // These fields default to read-only, and the default is always reported as
                    // valid.
                    value = true;
                    return true;
                default:
                    // Any property name without a case here throws WebPanelDesignerException,
                    // formatted with the property name and this node's Name. A new property that
                    // needs a default therefore must get a case in this switch.
                    throw new WebPanelDesignerException(String.Format(MessageHelper.UnknownPropertyMessage, propertyName, Name));
                    #endregion

            }
        }
    }
}
