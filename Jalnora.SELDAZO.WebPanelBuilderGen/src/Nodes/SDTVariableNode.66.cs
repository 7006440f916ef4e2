/*
 * Declares a designer node for a variable of a structured data type placed on a web form. The
 * class attributes register the node along with the private variables and controls it owns, each
 * named from a template containing {InternalName}. Each property keeps its value in the base
 * node's store through GetPropertyValue and SetPropertyValue. IsVisibleProperty decides, by
 * property name, whether the designer shows a property. It reads current values from the supplied
 * property bag or from the node itself, and looks at where the node sits: directly under grid
 * columns, the grid's runtime column selection, and the root web form's generator.
 */
using System;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // False when the node is not inside a grid; otherwise the grid node's own NeedShowGridKey
        // answers. IsVisibleProperty uses this for "SelectedKey".
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridNode = this.GetBaseGridNodeIfInsideGrid();
                if (gridNode == null)
                    return false;
                return gridNode.NeedShowGridKey;
            }
        }

        // IsVisibleProperty shows this only when the node is Visible and RightText in the bag is
        // neither null nor empty.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.VisualTheme)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            get { return GetPropertyValue<ClassType>(); }
            set { SetPropertyValue(value); }
        }

        // When true, IsVisibleProperty hides both Width and Height.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }
        // Checked by MeasureValidResolver, and shown only while AutoResize is false.
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public String Width
        {
            get { return GetPropertyValue<String>(); }
            set { SetPropertyValue(value); }
        }

        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public String Height
        {
            get { return GetPropertyValue<String>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        // The default-value resolvers chain down the sizes: ShowInSmall names ShowInMedium,
        // ShowInMedium names ShowInLarge, and ShowInLarge has a fixed default of true.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        // Like the other ShowIn flags, it is shown only for a node directly under GridColumnsNode
        // on a form whose generator is Abstract.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        // Returns whether the named property is shown for the current state. Some cases read the
        // passed bag and others read the node's own Visible, Required or Readonly. Any name
        // without a case falls to the default and throws, so each property routed here needs a
        // case.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "RightTextTheme":
                    // Both themes follow the same rule: hidden when the node is not visible,
                    // otherwise shown only if the matching text in the bag has content.
                    if (!this.Visible)
                    {
                        return false;
                    }
                    return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                case "LeftTextTheme":
                    if (!this.Visible)
                    {
                        return false;
                    }
                    return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                // Height and Width are shown only while AutoResize is off.
                case "Height":
                    return !propertyBag.GetPropertyValue<Boolean>("AutoResize");
                case "Width":
                    return !propertyBag.GetPropertyValue<Boolean>("AutoResize");
                // Needs a non-empty Description. The parent check compares the exact runtime type,
                // so a parent of a type derived from GridColumnsNode still counts as outside grid
                // columns, unlike the later `is` checks.
                case "DescriptionTheme":
                    if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                    {
                        return false;
                    }
                    return this.GetSingleParent().GetType() != typeof(GridColumnsNode);
                case "NoSkip":
                    return this.GetSingleParent().GetType() != typeof(GridColumnsNode);
                // The side texts are hidden for an invisible node and for a node placed directly
                // in grid columns.
                case "LeftText":
                case "RightText":
                    if (!this.Visible)
                    {
                        return false;
                    }
                    return this.GetSingleParent().GetType() != typeof(GridColumnsNode);
                // An invite message only applies to editable input, so it is hidden when Readonly
                // is set.
                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<Boolean>("Readonly");
                case "Tooltip":
                    return propertyBag.GetPropertyValue<Boolean>("Visible");
                case "Required":
                    if (!this.Visible)
                    {
                        return false;
                    }
                    return !propertyBag.GetPropertyValue<Boolean>("Readonly");
                case "ContextualHelpValue":
                    if (!propertyBag.GetPropertyValue<Boolean>("Visible"))
                    {
                        return false;
                    }
                    return !propertyBag.GetPropertyValue<Boolean>("ReadOnly");
                // All three conditions must hold. For example, with Required true, Readonly false
                // and an Abstract generator, the symbol stays hidden. The root node is cast with
                // `as` to WebFormNode to read its generator.
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    if (!this.Required)
                    {
                        return false;
                    }
                    if (this.Readonly)
                    {
                        return false;
                    }
                    return (this.GetParentItem().RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract;
                // Never shown, whatever the state.
                case "MaxNumbersOfLines":
                    return false;
                // Shown only for a read-only node.
                case "ReturnOnClick":
                    return this.Readonly;
                case "ShowInLarge":
                case "ShowInExtraSmall":
                case "ShowInMedium":
                case "ShowInSmall":
                    // Shown only directly under GridColumnsNode, and then only when the form's
                    // generator is Abstract. A node in grid columns on a form with a different
                    // generator gets false.
                    if (!(this.GetSingleParent() is GridColumnsNode))
                    {
                        return false;
                    }
                    return (this.GetParentItem().RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Abstract;
                // The grandparent is taken as the GridNode, and the node only offers this option
                // when that grid allows runtime column selection.
                case "AllowRuntimeColumnSelection":
                    if (this.GetSingleParent() is GridColumnsNode)
                    {
                        GridNode grid = this.GetSingleParent().GetSingleParent() as GridNode;
                        return grid.AllowRuntimeColumnSelection;
                    }
                    return false;
                // Needs both the grid's AllowRuntimeColumnSelection and this node's own
                // AllowRuntimeColumnSelection. If the grid disallows it, the node's flag is not
                // consulted.
                case "SelectedByDefault":
                    if (this.GetSingleParent() is GridColumnsNode)
                    {
                        GridNode grid = this.GetSingleParent().GetSingleParent() as GridNode;
                        if (!grid.AllowRuntimeColumnSelection)
                        {
                            return false;
                        }
                        return this.AllowRuntimeColumnSelection;
                    }
                    return false;
                // The bag is turned into the selected SDT item, and alternate text is offered only
                // when that item's BasedOn is an image variable in the parent item's model.
                case "AlternateText":
                    {
                        Jalnora.Genexus.Common.Parts.SDT.SDTItem item = PropertyToSDTITem(propertyBag);
                        return IsImageVariable(item.BasedOn, this.GetParentItem().Model);
                    }
                case "SelectedKey":
                    return NeedShowGridKey;
                // Conditional cell classes apply only to a node placed directly under grid
                // columns.
                case "ConditionalCellClasses":
                    return this.GetSingleParent() is GridColumnsNode;
                // The message is built from the ClassWasNotHandled resource with the property name
                // and this node's internal name.
                default:
                    throw new WebPanelDesignerException(string.Format(WebPanelBuilderGen.Resources.ClassWasNotHandled, propertyName, this.InternalName));
            }
        }
    }
}
