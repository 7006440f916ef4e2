/*
 * Describes an SDT variable as a node in the web panel designer, along with the controls and
 * variables generated for it. Each designer property stores its value in the node's property bag
 * under a string key equal to its own name. IsVisibleProperty decides whether each property is
 * offered for editing. It weighs this node's current flags, values read from the supplied property
 * bag, the node's parent (whether it sits among grid columns) and the root web form's generator
 * setting. Grid-related answers go to the enclosing grid node.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ConstantsUtils;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.ModelUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums.Interfaces;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts.UIPattern;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.Permissions;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef or VariableDef pairs a logical name with a name pattern built around the
    // {InternalName} token. For example, the "Variable" control uses "SDTVar_{InternalName}" and
    // the row selection variable uses "S_{InternalName}".
    [ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
    public partial class SDTVariableNode :
         BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Its visibility resolver points at "RightText", and IsVisibleProperty shows it only while
        // the node is Visible and the bag's RightText is non-empty.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [NodePropertyDefinition]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            // The string key must match the case label in IsVisibleProperty; a mismatch reads a
            // different bag entry.
            get { return base.GetPropertyValue<ClassType>("RightTextTheme"); }
            set { this.SetPropertyValue("RightTextTheme", value); }
        }
        // When AutoResize is true, IsVisibleProperty hides Width and Height, since those cases
        // return the negation of this flag.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public bool AutoResize
        {
            get { return base.GetPropertyValue<bool>("AutoResize"); }
            set { this.SetPropertyValue("AutoResize", value); }
        }
        // Values are checked by MeasureValidResolver. Visibility is resolved through AutoResize,
        // so a fixed width is offered only when auto-resizing is off.
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Width
        {
            get { return base.GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return base.GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }
        // The four ShowIn flags are offered only for a node placed among grid columns, and only
        // when the root form's generator is the enum's default value.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }
        // The default comes from ShowInMedium, which in turn defaults from ShowInLarge. Left
        // untouched, all three therefore follow ShowInLarge's default of true.
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public bool ShowInSmall
        {
            get { return base.GetPropertyValue<bool>("ShowInSmall"); }
            set { this.SetPropertyValue("ShowInSmall", value); }
        }
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public bool ShowInMedium
        {
            get { return base.GetPropertyValue<bool>("ShowInMedium"); }
            set { this.SetPropertyValue("ShowInMedium", value); }
        }
        // Head of the default chain for the responsive flags: its plain DefaultValue of true feeds
        // ShowInMedium and, through it, ShowInSmall.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return base.GetPropertyValue<bool>("ShowInLarge"); }
            set { this.SetPropertyValue("ShowInLarge", value); }
        }
        // Every property that names a visibility resolver must have a case here, because an
        // unknown name falls through to the exception at the end. Some checks read this node's own
        // Required, Readonly and Visible values, while others read the candidate values in
        // propertyBag.
        public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
        {
                switch (propertyName)
                {
                    case "RequiredSymbol":
                    // Shown only for a required, editable variable on a form whose generator is
                    // not the default. This is the opposite generator condition from the
                    // responsive flags below.
                    case "RequiredSymbolTheme": return Required && !Readonly && (Instance.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
                    // Resolves the SDT item that the bag's BasedOn value points to and shows the
                    // field only when that item is an image variable.
                    case "AlternateText": return IsImageVariable(PropertyToSDTITem(propertyBag).BasedOn, Instance.Model);
                    // Requires a non-empty Description and an exact parent type of
                    // GridColumnsNode; a subclass of that type would not match.
                    case "DescriptionTheme": return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.ParentNode.GetType() == typeof(GridColumnsNode);
                    case "ContextualHelpValue": return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                    case "InviteMessage": return !propertyBag.GetPropertyValue<bool>("Readonly");
                    case "LeftTextTheme": return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                    case "LeftText":
                    // Side texts are offered only for a visible variable that is a direct child of
                    // the grid's columns node.
                    case "RightText": return Visible && this.ParentNode.GetType() == typeof(GridColumnsNode);
                    case "RightTextTheme": return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                    case "Required": return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                    case "ReturnOnClick": return Readonly;
                    // Follows NeedShowGridKey, so the key selector appears only when an enclosing
                    // grid asks for its key to be shown.
                    case "SelectedKey": return NeedShowGridKey;
                    // Both the grandparent grid and this node must allow runtime column selection.
                    // The first check makes sure the parent is a columns node before its parent is
                    // treated as a GridNode.
                    case "SelectedByDefault": return this.ParentNode is GridColumnsNode && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                    case "ShowInLarge":
                    case "ShowInSmall":
                    case "ShowInMedium":
                    // A grid column on a default-generator form gets the responsive flags; any
                    // other combination hides all four.
                    case "ShowInExtraSmall": return this.ParentNode is GridColumnsNode && (Instance.RootNode as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
                    case "AllowRuntimeColumnSelection": return this.ParentNode is GridColumnsNode && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;
                    case "NoSkip": return this.ParentNode.GetType() == typeof(GridColumnsNode);
                    case "Height":
                    // Width and Height share one rule: visible exactly when the bag's AutoResize
                    // is false.
                    case "Width": return !propertyBag.GetPropertyValue<bool>("AutoResize");
                    case "Tooltip": return propertyBag.GetPropertyValue<bool>("Visible");
                    // Never offered, whatever the node's placement or values.
                    case "MaxNumbersOfLines": return false;
                    case "ConditionalCellClasses": return this.ParentNode is GridColumnsNode;
                    default:
                        // Reports the unhandled property name together with ANAME so a missing
                        // case can be identified.
                        throw new WebPanelDesignerException(String.Format(ERR_PropertyNameNotDefinedInIsVisibleProperty, propertyName, ANAME));
                }
        }
        // False outside a grid, because the lookup below yields null there. Inside a grid, it
        // reports that grid's own NeedShowGridKey.
        internal bool NeedShowGridKey
        { 
            get
            {
                BaseGridNode baseGridNode = GetBaseGridNodeIfInsideGrid();
                return baseGridNode != null && baseGridNode.NeedShowGridKey;
            }
        }
    }
}
