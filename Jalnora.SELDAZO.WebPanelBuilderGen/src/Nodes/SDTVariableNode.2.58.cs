/*
 * Supplies default property values for a designer node bound to one field of a structured data
 * type, chosen by property name in GetDefaultValue. Defaults come from the node's place among its
 * siblings and parents, from the object named by the BasedOn reference, from the form designer
 * settings, from the root form's generator, or from the SDT item resolved from the SDT and
 * FieldSpecifier properties. PropertyToSDTITem and IsImageVariable serve the AlternateText case,
 * and GetDefaultThemeForItem picks a theme class from the item's data type and control info.
 * Several defaults read other properties from the same bag, so they chain: Description and
 * AlternateText depend on SDT and FieldSpecifier, and ShowInSmall depends on ShowInMedium.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Upgrade;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The variable and control names are built from the node's InternalName by the patterns shown;
    // for an InternalName of Price the variable control is SDTVar_Price and its label
    // TextBlock_var_Price.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.Variables, "GridKey_{InternalName}", true)]
    [VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Variables, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Variables, "SelectionSummary_{InternalName}", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Variables, "S_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Collection, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Collection, "{InternalName}_var_RightText", true)]
    [ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Collection, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Collection, "TextBlock_var_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Collection, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Collection, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Collection, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Collection, "RunTimeSelector_TextBlock_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
                                   INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
                                   IGridSDTVariableNode, IGridItem,
                                    IGetAvailableConditionalColumnClasses
    {
        // Returns true when value holds a usable default; several cases return false when the
        // computed value is null or empty, and any unlisted property name throws instead of
        // returning.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ShowInExtraSmall":
                    // Only the first child of the parent is shown at extra small size by default.
                    value = Parent.Children.First() == this;
                    return true;
                case "Width":
                case "Height":
                    // Grid columns and nodes with no BasedOn reference get an empty size;
                    // otherwise the size is copied from the referenced object.
                    if (properties.GetPropertyValue<ObjectDesigner.Types.BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    var sizeBasedOn = properties.GetPropertyValue<ObjectDesigner.Types.BasedOnReference>("BasedOn");
                    KBObject sizeObject = KBObject.Get(this.Part.Model, sizeBasedOn.ObjectKey);
                    // Width maps to the object's GxWidth property and Height to GxHeight.
                    value = sizeObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    return true;

                case "FieldSpecifier":
                    string parentAddress = string.Empty;
                    // GetParentSDTAndLevel reports the path of the enclosing SDT levels through
                    // parentAddress, which is empty at the top level.
                    GetParentSDTAndLevel(this, out parentAddress);
                    if (!string.IsNullOrEmpty(parentAddress))
                    {
                        // A parent address of Items and a Field of Price give Items.Price.
                        value = $"{parentAddress}.{properties.GetPropertyValue<string>("Field")}";
                        return value != null;
                    }
                    value = properties.GetPropertyValue<string>("Field");
                    return value != null;

                case "RightTextTheme":
                    // Forms using a non-default generator get side-text classes named for the
                    // side; the default generator uses SideLabel for both sides.
                    if ((this.Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default)
                    {
                        value = new ClassType(this.Part.Model, "TextBlock_RightText");
                        return value != null;
                    }
                    value = new ClassType(this.Part.Model, "SideLabel");
                    return value != null;

                case "LeftTextTheme":
                    if ((this.Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default)
                    {
                        value = new ClassType(this.Part.Model, "TextBlock_LeftText");
                        return value != null;
                    }
                    value = new ClassType(this.Part.Model, "SideLabel");
                    return value != null;

                case "RequiredSymbol":
                    // Required symbol and its theme come from the WebPanelDesignerSettings of the
                    // containing form designer part.
                    value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbol;
                    return value != null;

                case "RequiredSymbolTheme":
                    value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().RequiredThemeClass;
                    return value != null;

                case "SDT":
                    // The SDT is the one found by walking the parents; the address output is not
                    // needed here.
                    value = GetParentSDTAndLevel(this, out _);
                    return value != null;

                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;

                case "Description":
                    // Starting from an empty string makes a missing SDT, field or item end with a
                    // false result.
                    value = "";
                    var descriptionSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (descriptionSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            var descriptionItem = descriptionSDT.FindSDTItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (descriptionItem != null)
                            {
                                value = descriptionItem.Description;
                            }
                        }
                        catch (System.Exception)
                        {
                            // A lookup that throws is reported as no default rather than passed on
                            // to the caller.
                            value = null;
                            return false;
                        }
                    }
                    return !string.IsNullOrEmpty((string)value);

                case "Readonly":
                    // SDT variables shown by this node default to read-only.
                    value = true;
                    return true;

                case "AutoResize":
                    // Without a BasedOn reference the control resizes; otherwise it inherits
                    // AutoResize from the referenced object.
                    if (properties.GetPropertyValue<ObjectDesigner.Types.BasedOnReference>("BasedOn") == null)
                    {
                        value = true;
                        return true;
                    }
                    var autoResizeBasedOn = properties.GetPropertyValue<ObjectDesigner.Types.BasedOnReference>("BasedOn");
                    KBObject autoResizeObject = KBObject.Get(this.Part.Model, autoResizeBasedOn.ObjectKey);
                    value = autoResizeObject.GetPropertyValue<bool>("AutoResize");
                    return true;

                case "ShowInSmall":
                    // Each size falls back to the next larger one, so with only ShowInLarge set,
                    // ShowInMedium takes its value and ShowInSmall then takes ShowInMedium's.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "Theme":

                    // This compares the exact type, so only a parent that is exactly
                    // GridColumnsNode takes this branch; it reads the node's own SDT and
                    // FieldSpecifier, not the property bag.
                    if (Parent.GetType() == typeof(GridColumnsNode))
                    {
                        if (GetSDTFromReference(SDT).FindSDTItem(FieldSpecifier).Type != eDBType.IMAGE)
                        {
                            value = new ClassType(this.Part.Model, "Attribute_Grid");
                            return true;
                        }
                        value = new ClassType(this.Part.Model, "Attribute_Image_Grid");
                        return true;
                    }

                    // Fields placed in an AttributesNode whose parent is a grid or a multiple
                    // selection use the box style.
                    var attributesNode = GetParent<AttributesNode>();
                    if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                    {
                        value = new ClassType(this.Part.Model, "Attribute_Box");
                        return true;
                    }

                    // Outside grids the theme depends on the field's type and control; see
                    // GetDefaultThemeForItem.
                    value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate",
                        "Attribute_TrnDateTime", "CheckBoxAttribute");
                    return true;

                case "AlternateText":
                    value = null;
                    // Alternate text defaults to the Description only when the item is based on an
                    // image domain or attribute; any other item yields null and false.
                    var imageItem = PropertyToSDTITem(properties);
                    if (imageItem == null || !IsImageVariable(imageItem.BasedOn, this.Part.Model))
                    {
                        return value != null;
                    }
                    value = properties.GetPropertyValue<string>("Description");
                    return value != null;
            }

            // Every property this node handles has a case above, so reaching here means the name
            // is not one of them.
            throw new WebPanelDesignerException(MessagesPlatform.INVALID_PROPERTY.GetMessage(propertyName, this.FullPath));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            // Returns null when the SDT reference does not resolve or FieldSpecifier is unset, so
            // callers must check for null.
            var sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (sdt != null)
            {
                if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    return sdt.FindSDTItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            // Only a domain or attribute whose type is IMAGE counts; a null reference, an
            // unresolved key or any other object kind gives false.
            if (basedOnRef == null)
                return false;

            KBObject attOrDom = KBObject.Get(model, basedOnRef.ObjectKey);

            if (attOrDom == null)
                return false;

            if (attOrDom is Domain && (attOrDom as Domain).Type == eDBType.IMAGE)
                return true;

            if (attOrDom is Jalnora.Genexus.Common.Objects.Attribute && (attOrDom as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.IMAGE)
                return true;

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            // The checks run in order: DATE, then DATETIME, then a checkbox or radio button
            // control, then the fallback, so a date field shown as a checkbox still gets the date
            // theme.
            SDTItem att = GetSDTFromReference(SDT).FindSDTItem(FieldSpecifier);

            if (att.Type == eDBType.DATE)
                return new ClassType(model, dateTheme);
            else if (att.Type == eDBType.DATETIME)
                return new ClassType(model, dateTimeTheme);
            else if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox) || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton))
                return new ClassType(model, checkBoxTheme);

            // The fallback is returned as the plain theme name string, while the other branches
            // return a ClassType.
            return defaultTheme;
        }
    }
}
