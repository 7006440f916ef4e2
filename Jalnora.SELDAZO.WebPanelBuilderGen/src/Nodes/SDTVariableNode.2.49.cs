/*
 * Supplies default values for the properties of a designer node bound to one field of an SDT,
 * whether it sits in a form, in grid columns or under an attributes node. GetDefaultValue picks a
 * branch by property name. Each branch builds its value from other entries in the property bag,
 * from objects loaded from the designer model, from the node's parents and siblings, or from the
 * web panel designer settings. Two private helpers support the AlternateText branch: one turns the
 * bag's SDT and FieldSpecifier into an SDT item, and one tests whether that item's BasedOn points
 * to an image-typed domain or attribute. A property name with no branch raises an exception
 * instead of returning false.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums_Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control and variable definition here uses the OnlyForManualActivation visibility, and
    // each name template contains the {InternalName} placeholder.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
        InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field",
        InternalNameVisible = false)]
    [ControlDef("Label", ControlType.TextBlock, ControlVisibilityType.OnlyForManualActivation, "TextBlock_var_{InternalName}", true),
    ControlDef("Variable", ControlType.TextBlock, ControlVisibilityType.OnlyForManualActivation, "SDTVar_{InternalName}", true),
    ControlDef("RequiredTextBlock", ControlType.TextBlock, ControlVisibilityType.OnlyForManualActivation, "TextBlock_var_Required_{InternalName}", true),
    ControlDef("LeftText", ControlType.TextBlock, ControlVisibilityType.OnlyForManualActivation, "{InternalName}_var_LeftText", true),
    ControlDef("RightText", ControlType.TextBlock, ControlVisibilityType.OnlyForManualActivation, "{InternalName}_var_RightText", true),
    ControlDef("ContextHelpImage", ControlType.TextBlock, ControlVisibilityType.OnlyForManualActivation, "{InternalName}_var_ContextHelpImage", true),
    VariableDef("RowSelectionVariable", VariableVisibilityType.OnlyForManualActivation, "S_{InternalName}", true),
    VariableDef("SelectionSummaryVariable", VariableVisibilityType.OnlyForManualActivation, "SelectionSummary_{InternalName}", true),
    ControlDef("TableContainer", ControlType.TextBlock, ControlVisibilityType.OnlyForManualActivation, "Table_Container_{InternalName}", true),
    ControlDef("RunTimeSelectorTextBlock", ControlType.TextBlock, ControlVisibilityType.OnlyForManualActivation, "RunTimeSelector_TextBlock_{InternalName}", true),
    VariableDef("GridKeySDT", VariableVisibilityType.OnlyForManualActivation, "GridKey_{InternalName}", true),
    VariableDef("IsVisibleSDTVariable", VariableVisibilityType.OnlyForManualActivation, "IsVisibleSDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses
    {
        // The return value says whether the out value should be used as the default. Many branches
        // return value != null, so a missing lookup reports false rather than a null default.
        public bool GetDefaultValue(string propertyName,
            Jalnora.Common.Properties.IPropertyBag properties,
            out object value)
        {
            switch (propertyName)
            {
                // The default stays null unless the item's BasedOn resolves to an image domain or
                // attribute. In that case the alternate text falls back to the node's Description.
                case "AlternateText":
                    value = null;
                    Jalnora.Genexus.Common.Parts.SDT.SDTItem altItem = this.PropertyToSDTITem(properties);
                    if (altItem != null && IsImageVariable(altItem.BasedOn, FormDesignerPart.Model))
                        value = properties.GetPropertyValue<string>("Description");
                    return value != null;

                // With no BasedOn the default is true. Otherwise the setting is copied from the
                // model object that BasedOn refers to.
                case "AutoResize":
                    if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
                    {
                        value = true;
                        return true;
                    }
                    BasedOnReference imageVariableRef = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
                    KBObject img = FormDesignerPart.Model.Get(imageVariableRef.Key);
                    value = img.GetPropertyValue<bool>("AutoResize");
                    return true;

                // Any generator other than Default gets TextBlock_LeftText, and Default gets
                // SideLabel. Both branches assign a ClassType, so this case returns true.
                case "LeftTextTheme":
                    if ((FormDesignerPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators.Default)
                        value = new ClassType(FormDesignerPart.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(FormDesignerPart.Model, "SideLabel");
                    return value != null;

                case "RightTextTheme":
                    if ((FormDesignerPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators.Default)
                        value = new ClassType(FormDesignerPart.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(FormDesignerPart.Model, "SideLabel");
                    return value != null;

                // Read from the designer-wide settings, so every node of this kind shares the same
                // default. The case returns false when the settings hold no symbol.
                case "RequiredSymbol":
                    Settings.WebPanelDesignerSettings settings = ((ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RequiredSymbol;
                    return value != null;

                case "RequiredSymbolTheme":
                    settings = ((ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RequiredSymbolTheme;
                    return value != null;

                // Nodes under grid columns, or with no BasedOn, default to an empty string.
                // Otherwise the size is read from the referenced object, for example "Height"
                // reads its GxHeight property.
                case "Width":
                case "Height":
                    if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    BasedOnReference sizeRef = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
                    KBObject sizeObject = FormDesignerPart.Model.Get(sizeRef.Key);
                    value = sizeObject.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                    return true;

                // Only the returned SDT reference is used here, and the level text is discarded.
                case "SDT":
                    string parentLevel;
                    value = this.GetParentSDTAndLevel(this, out parentLevel);
                    return value != null;

                // The Field name is qualified with the parent level when there is one. For
                // example, level "Items" and Field "Price" give "Items.Price", and an empty level
                // gives just "Price".
                case "FieldSpecifier":
                    string levelDesc = string.Empty;
                    this.GetParentSDTAndLevel(this, out levelDesc);
                    if (string.IsNullOrEmpty(levelDesc))
                        value = properties.GetPropertyValue<string>("Field");
                    else
                        value = levelDesc + "." + properties.GetPropertyValue<string>("Field");
                    return value != null;

                // This is an exact type comparison, so a subclass of GridColumnsNode skips this
                // branch. Here the lookup uses the node's own SDT and FieldSpecifier members, not
                // the bag. Image fields get Attribute_Image_Grid and all other fields get
                // Attribute_Grid.
                case "Theme":
                    if (Parent.GetType() == typeof(GridColumnsNode))
                    {
                        Jalnora.Genexus.Common.Parts.SDT.SDTItem gridItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
                        if (gridItem != null && gridItem.Type == eDBType.IMAGE)
                            value = new ClassType(FormDesignerPart.Model, "Attribute_Image_Grid");
                        else
                            value = new ClassType(FormDesignerPart.Model, "Attribute_Grid");
                        return true;
                    }
                    // The Attribute_Box style applies only when the nearest AttributesNode sits
                    // directly under a grid or a multiple-selection node. Otherwise the theme is
                    // chosen by item type from the four classes given.
                    AttributesNode attributesNode = GetParent<AttributesNode>();
                    if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                        value = new ClassType(FormDesignerPart.Model, "Attribute_Box");
                    else
                        value = this.GetDefaultThemeForItem(FormDesignerPart.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                    return true;

                // The value starts as an empty string so that the final check returns false when
                // no description is found.
                case "Description":
                    value = "";
                    Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"));
                    if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)
                                sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (sdtItem != null)
                                value = sdtItem.Description;
                        }
                        catch (System.Exception)
                        {
                            // An exception while looking up the field turns into "no default"
                            // instead of reaching the caller.
                            value = null;
                            return false;
                        }
                    }
                    // An empty description counts as no default, just like a missing one.
                    return !string.IsNullOrEmpty((string)value);

                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;

                // The visibility defaults cascade: ShowInMedium follows ShowInLarge, and
                // ShowInSmall follows ShowInMedium. An unset chain therefore takes its value from
                // the Large setting.
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;


                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;


                // Only the first child of the parent is shown by default on extra-small screens.
                // Its siblings default to hidden.
                case "ShowInExtraSmall":
                    value = Parent.Children.First() == this;
                    return true;

                case "Readonly":
                    value = true;
                    return true;

           }

            // Reached only for names with no case above. The message includes both the property
            // name and the node Key.
            throw new WebPanelDesignerException(Properties.Resources.PropertyNotFound1.Args(propertyName, Key));
        }

        // Resolves the bag's SDT reference and looks up its FieldSpecifier. It returns null when
        // the SDT cannot be resolved or no FieldSpecifier is set. The result of GetItem is cast
        // straight to SDTItem.
        private Jalnora.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(Jalnora.Common.Properties.IPropertyBag properties)
        {
            Jalnora.Genexus.Common.Objects.SDT sdt;

            sdt = this.GetSDTFromReference(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"));

            if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                return (Jalnora.Genexus.Common.Parts.SDT.SDTItem)sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
            else
                return null;
        }


        // Takes the Genexus CustomTypes BasedOnReference, not the ObjectDesigner.Types one read
        // elsewhere in this class, and resolves it through ObjKey. It returns true only for a
        // Domain or an Attribute whose type is IMAGE. A null reference, an object missing from the
        // model, or an object of any other kind gives false.
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, Jalnora.Architecture.Common.Objects.KBModel model)
        {
            if (basedOnRef != null)
            {
                KBObject attRef = model.Get(basedOnRef.ObjKey);
                if (attRef == null)
                {
                    return false;
                }
                if (attRef is Jalnora.Genexus.Common.Objects.Domain)
                {
                    var domain = (Jalnora.Genexus.Common.Objects.Domain)attRef;
                    if (domain.Type == eDBType.IMAGE)
                    {
                        return true;
                    }
                }
                if (attRef is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    var attribute = (Jalnora.Genexus.Common.Objects.Attribute)attRef;
                    if (attribute.Type == eDBType.IMAGE)
                    {
                        return true;
                    }
                }
                return false;
            }
            else {
                return false;
            }
        }
    }
}
