/*
 * Represents an SDT variable placed on a web panel in the designer and decides which of its
 * properties the designer shows. Each property's value is read and written through the node's
 * property store under a string key. IsVisibleProperty uses that same key to pick a visibility
 * rule. The rules mostly depend on whether the parent is a grid-columns node, on the root web
 * form's generator mode, and on other property values. NeedShowGridKey links the SelectedKey
 * property to multiple selection on the enclosing grid.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UIFramework.Designer.Styles;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SpecificObjects;
using Artech.Genexus.Common.Parts.WebForm.MVC;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef and ControlDef name template fills {InternalName} from the node, so a node
    // named Customer gets a variable SDTVar_Customer and a key variable GridKey_Customer. Every
    // entry here is declared NonVisual, and every ControlDef uses the Label control type.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NonVisual, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NonVisual, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NonVisual, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NonVisual, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisual, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisual, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisual, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisual, "{InternalName}_var_LeftText", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisual, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisual, "{InternalName}_var_ContextHelpImage", true)]

    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisual, "Table_Container_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisual, "SDTVar_{InternalName}", true)]

    public partial class SDTVariableNode : BaseDesignerNode,
                                    INoSkip,
                                    IWebFormGenerator,
                                    IAbstractWebFormGenerator,
                                    INodeIsVisibleProperty,
                                    INodeGetDefaultValue,
                                    IVariablesGenerator,
                                    IGridSDTVariableNode,
                                    IGridItem,
                                    IGetAvailableConditionalColumnClasses
    {
        // Its designer visibility comes from the RightTextTheme case in IsVisibleProperty, which
        // needs Visible to be true and a non-blank RightText.
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Theme)]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            // The string key must match the property name used in IsVisibleProperty and in the
            // resolver attributes, or lookups for this property will no longer line up.
            get { return GetPropertyValue<ClassType>("RightTextTheme"); }
            set { SetPropertyValue("RightTextTheme", value); }
        }

        // When this is true, the Width and Height cases in IsVisibleProperty hide both size
        // properties.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [Category("Appearance")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Entered values are checked by MeasureValidResolver. The property is shown only while
        // AutoResize is false.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // The four ShowIn flags appear only for a column inside a grid-columns node when the root
        // web form uses the Abstract generator.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        // Its default resolver refers to ShowInMedium. ShowInMedium's resolver refers to
        // ShowInLarge, which has a fixed default of true, so the chain of defaults ends there.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        // Maps a property name to whether the designer shows it. Some cases read values from the
        // supplied property bag, and others read this node's own properties such as Visible,
        // Required and Readonly. A name without a case falls through to the exception at the end,
        // so every new property needs a case added here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                case "ShowInLarge":
                    // The root is cast with as and used directly, so this rule needs the root to
                    // be a WebFormNode.
                    return this.Parent is GridColumnsNode && (this.Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
                case "SelectedKey":
                    return this.NeedShowGridKey;
                case "NoSkip":
                    // This compares the exact type, unlike the is checks elsewhere in the method.
                    // A subclass of GridColumnsNode therefore passes the ShowIn checks but not
                    // this one.
                    return this.Parent.GetType() == typeof(GridColumnsNode);

                case "LeftText":
                case "RightText":
                    return Visible && this.Parent.GetType() == typeof(GridColumnsNode);

                case "MaxNumbersOfLines":
                    return false;

                case "DescriptionTheme":
                    // The description style matters only when a description text exists and the
                    // variable sits in a grid column.
                    return !String.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<String>("Description")) && this.Parent.GetType() == typeof(GridColumnsNode);

                case "RightTextTheme":
                    return Visible && !String.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<String>("RightText"));

                case "LeftTextTheme":
                    return Visible && !String.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<String>("LeftText"));

                case "Required":
                    // A read-only variable never shows the Required option, because the user
                    // cannot enter a value.
                    return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");

                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    // This is the reverse of the ShowIn rule: the required marker options appear
                    // only when the generator is not Abstract, and only for a required, editable
                    // variable.
                    return Required && !Readonly && (this.Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;

                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "ReturnOnClick":
                    return Readonly;

                case "Width":
                case "Height":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                case "ContextualHelpValue":
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");

                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");

                case "AlternateText":
                    {
                        // The SDT item comes from the bag's values. If no item is found, the
                        // alternate text stays hidden, and otherwise it is shown only when the
                        // item's BasedOn type is an image.
                        SDTItem sdtItem = PropertyToSDTITem(propertyBag);
                        return (sdtItem == null) ? false : IsImageVariable(sdtItem.BasedOn, this.Instance.Model);
                    }

                case "SelectedByDefault":
                    // Both flags must be on. For example, if the grid allows runtime column
                    // selection but this column does not, SelectedByDefault is hidden.
                    return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;

                case "ConditionalCellClasses":
                    return (this.Parent is GridColumnsNode);

                case "AllowRuntimeColumnSelection":
                    // This assumes a grid-columns parent always has a GridNode as its own parent,
                    // because the as cast is dereferenced without a null check.
                    return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
            }
            // The message is formatted with the unknown property name and this node's Name.
            throw new WebPanelDesignerException(String.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.EventsMessages.UnknownPropertyError, propertyName, this.Name));
        }

        // Controls the SelectedKey case. It is false when the node is not inside any grid, and
        // true only when the enclosing grid allows multiple selection.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode grid = this.GetBaseGridNodeIfInsideGrid();
                return grid != null && grid.IsMultipleSelected;
            }
        }
    }
}
