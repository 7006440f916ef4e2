/*
 * Defines the designer node for an SDT variable, which can sit directly on a web form or among a
 * grid's columns. The class attributes declare the controls and root-level variables created for
 * the node, each named from a template containing the {InternalName} token. The properties store
 * their values by string key through GetPropertyValue and SetPropertyValue, and their resolver
 * attributes refer to other properties by name. IsVisibleProperty decides, for each property name,
 * whether the designer shows it, based on the parent node type, the root form's orientation and
 * other property values. NeedShowGridKey reports whether an enclosing grid is multi-selection.
 */
#region

using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Localization;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Attribute;
using LanviRa.Utils;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template embeds {InternalName}, so every node instance gets its own control and
    // variable names; the first constructor argument is the logical key of each control or
    // variable.
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.InRoot, "IsVisibleSDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof (LanviRa.Resources.Icons), CaptionProperties = "SDT:Field", InternalNameVisible = false, InternalNameDescription = "Name")]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.InRoot, "S_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.InRoot, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.InRoot, "GridKey_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {

        // The visibility of this theme depends on the right text: IsVisibleProperty shows it only
        // when the node is Visible and the bag's RightText is non-empty.
        [NodePropertyDefinitionAttribute]
        [BaseClassType(BaseClassTypesEnum.Variable_NoGridParticipation | BaseClassTypesEnum.AttributeVariable | BaseClassTypesEnum.Image_NoGridParticipation | BaseClassTypesEnum.Text_NoGridParticipation | BaseClassTypesEnum.Date_NoGridParticipation | BaseClassTypesEnum.Time_NoGridParticipation)]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            // The string key must match the property name exactly, because IsVisibleProperty and
            // the resolver attributes refer to properties by these same strings.
            get { return GetPropertyValue<ClassType>("RightTextTheme"); }
            set { SetPropertyValue("RightTextTheme", value); }
        }

        // When AutoResize is true in the bag, IsVisibleProperty hides Width and Height.
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [Category("Appearance")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Width and Height have a visibility resolver keyed on AutoResize and are validated as
        // measures through MeasureValidResolver.
        [NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // The four responsive flags are shown only for a grid column whose root form is
        // horizontal; see the matching case in IsVisibleProperty.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinitionAttribute]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        // The defaults cascade downward: ShowInSmall takes its default from ShowInMedium, and
        // ShowInMedium takes its default from ShowInLarge.
        [Category("Responsive Design")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        // If ShowInLarge is left at true, then ShowInMedium and, through it, ShowInSmall also
        // default to true unless they are set explicitly.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        // This DefaultValue of true is the anchor that starts the responsive default chain.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinitionAttribute]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }


        #region Types
        // Some cases read this node's own members (Readonly, Visible, Required, Parent), while
        // others read the supplied propertyBag. Any name without a case throws, so each property
        // that uses a visibility resolver needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ReturnOnClick":
                    // ReturnOnClick is offered only when the node itself is Readonly.
                    return this.Readonly;
                case "LeftText":
                case "RightText":
                    // This is an exact type comparison, so only a parent whose runtime type is
                    // GridColumnsNode hides the side texts; the responsive case below uses an is
                    // test instead.
                    return Visible && Parent.GetType() != typeof(GridColumnsNode);
                case "Height":
                case "Width":
                    // Width and Height are shown only when AutoResize is false, because with
                    // AutoResize on no explicit size applies.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Under grid columns the answer follows the root form: for example, with a
                    // Horizontal orientation the flags are shown, and with any other orientation
                    // they are hidden.
                    if (Parent is GridColumnsNode)
                        return (Instance.RootNode as WebFormNode).WebFormOrientation == WebFormGenerators_Enum.Horizontal;
                    else
                        return false;
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "ContextualHelpValue":
                    return (propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly"));
                case "AlternateText":
                    // The SDT item is resolved from the bag. If none is found, alternate text is
                    // hidden; otherwise it is shown only when the item's BasedOn is an image type.
                    SDTItem sdtItem = PropertyToSDTITem(propertyBag);
                    if (sdtItem == null)
                        return false;
                    return IsImageVariable(sdtItem.BasedOn, Instance.Model);
                case "Required":
                    return (Visible && !propertyBag.GetPropertyValue<bool>("Readonly"));
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    // The required symbol needs Required, not Readonly, and a root form
                    // orientation other than Horizontal.
                    return (Required && !Readonly && (Instance.RootNode as WebFormNode).WebFormOrientation != WebFormGenerators_Enum.Horizontal);
                case "DescriptionTheme":
                    // A description theme is shown only when a description is set and the node is
                    // not a direct grid column.
                    return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() != typeof(GridColumnsNode);
                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                case "LeftTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                case "SelectedByDefault":
                    //Only in Grid Columns
                    if (Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection)
                        return AllowRuntimeColumnSelection;
                    else
                        return false;
                case "ConditionalCellClasses":
                    //Only in Grid Columns
                    return ((Parent is GridColumnsNode));
                // The selected key is shown only when the node lies inside a multi-selection grid.
                case "SelectedKey":
                    return NeedShowGridKey;
                // MaxNumbersOfLines is never shown for this node type.
                case "MaxNumbersOfLines":
                    return false;
                case "NoSkip":
                    //Only in Web Form 
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "AllowRuntimeColumnSelection":
                    //Only in Grid Columns
                    return this.Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                default:
                    // The exception message is formatted with the unknown property name and the
                    // Model.
                    throw new WebPanelDesignerException(String.Format(MessagesHelper.GetMessage(MsgFile.RES_UNKNOWN_TYPE), propertyName, Model));
            }
        }
        #endregion


        // This is true only when GetBaseGridNodeIfInsideGrid finds an enclosing grid and that grid
        // has IsMultiSelection set; outside any grid the lookup returns null and the result is
        // false.
        internal bool NeedShowGridKey
        {
            get
            {
                var parent = GetBaseGridNodeIfInsideGrid();
                return (parent != null && parent.IsMultiSelection);
            }
        }
    }
}
