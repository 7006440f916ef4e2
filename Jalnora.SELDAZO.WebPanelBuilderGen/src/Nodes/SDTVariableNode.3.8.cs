/*
 * Decides which properties of a designer node for a structured-data-type variable are offered for
 * editing. The answer depends on the property's name, the node's current settings, the values in
 * the supplied property bag and where the node sits in the designer tree. The class attributes
 * declare the variables, events, controls and icons the node contributes. Their names come from
 * templates holding an {InternalName} placeholder. IsVisibleProperty is one switch: some cases
 * read the node's own properties (Visible, Readonly, Required, DatePicker) and others read the bag
 * passed in. NeedShowGridKey ties the SelectedKey property to the enclosing grid's selection
 * column.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Udm.Framework;
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.MasterPage;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.Execution;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ClassGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.HtmlGenerator;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.HtmlGenerators;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers.Launching;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Errors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{  
    // Each name template embeds {InternalName}, so every generated variable, event and control is
    // named after this node. The caption is taken from the SDT:Field property, and the icon from
    // the ElementRelativePosition, Visible and Required properties.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), 
        InternalNameVisible = false, InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]    
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]

    #region Methods
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.UDPEvent, MethodVisibilityType_Enum.Private, @"'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.ClassEvent, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
    #endregion Methods

    #region Controls
    [ControlDef("Variable", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, @"TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Temporary, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    #endregion Controls

    #region Variables
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
    #endregion Variables

    #region Icons
    [IconDef("SDT", @"LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", @"LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", @"LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", @"LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleSDTItem", @"LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    #endregion Icons
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
        #region Public Methods
        /// <summary>
        /// Returns whether the named property should be shown for this node. Any name without a
        /// case throws WebPanelDesignerException carrying the property name and the node name, so
        /// every property the node exposes needs a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Filled only by the AlternateText and DatePicker cases from the bag's selected
            // structure item. A null item makes either property hidden.
            Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem;
            switch (propertyName)
            {
                // LeftText and RightText need an exact GridColumnsNode parent type, while the
                // ShowIn cases below use an is check that also accepts derived types.
                case "RightText":
                    return Visible && Parent.GetType() == typeof(GridColumnsNode);
                // A theme is shown only once its matching text in the bag is non-empty. For
                // example, a blank LeftText hides LeftTextTheme.
                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                case "LeftTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                case "LeftText":
                    return Visible && Parent.GetType() == typeof(GridColumnsNode);
                // The four responsive-size options apply only to grid columns and only with the
                // CSharp web form generator.
                case "ShowInExtraSmall":
                {
                    return Parent is GridColumnsNode && WebFormGenerator == WebFormGenerators_Enum.CSharp;
                }
                case "ShowInSmall":
                {
                    return Parent is GridColumnsNode && WebFormGenerator == WebFormGenerators_Enum.CSharp;
                }
                case "ShowInMedium":
                {
                    return Parent is GridColumnsNode && WebFormGenerator == WebFormGenerators_Enum.CSharp;
                }
                case "ShowInLarge":
                {
                    return Parent is GridColumnsNode && WebFormGenerator == WebFormGenerators_Enum.CSharp;
                }
                // Always hidden for this node, whatever the bag holds.
                case "MaxNumbersOfLines":
                {
                    return false;
                }
                // A prompt inside the field is only meaningful when the bag says the field is
                // editable.
                case "InviteMessage":
                {
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                }
                // Offered only for read-only nodes, the opposite of most editing options here.
                case "ReturnOnClick":
                    return Readonly;
                // Shown only when the selected structure item's type is an image type in the
                // current model.
                case "AlternateText":
                    sdtItem = PropertyToSDTITem(propertyBag);     
                    return sdtItem != null && IsImageVariable(sdtItem.Type, KBModel); 
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                // Needs an editable node and a date-typed structure item.
                case "DatePicker":
                {                    
                    sdtItem = PropertyToSDTITem(propertyBag);
                    return Readonly == false && sdtItem != null && IsDateVariable(sdtItem.Type, KBModel);
                }
                // Recurses into the DatePicker case, so DisplayFlat needs both the node's
                // DatePicker setting and DatePicker itself being visible. For example, a read-only
                // node with DatePicker true still hides DisplayFlat.
                case "DisplayFlat":
                    return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                // Expects a GridColumnsNode to sit under a GridNode and reads that grid's setting.
                // The short-circuit skips the cast entirely when the parent is not a column
                // collection.
                case "AllowRuntimeColumnSelection":
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                // Needs the grid to allow runtime column selection and this column to opt in
                // through its own AllowRuntimeColumnSelection.
                case "SelectedByDefault":
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;
                // Follows whether the enclosing grid shows a selection column; see
                // NeedShowGridKey.
                case "SelectedKey":
                    return NeedShowGridKey;
                case "ContextualHelpValue":
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                case "DescriptionTheme":
                    // Needs a non-empty Description in the bag and an exact GridColumnsNode
                    // parent.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() == typeof(GridColumnsNode);
                // The required marker is hidden for the CSharp generator and for read-only or
                // optional nodes. RequiredSymbolTheme repeats the same rule so the symbol and its
                // theme appear together.
                case "RequiredSymbol":
                    return Required && !Readonly && WebFormGenerator != WebFormGenerators_Enum.CSharp;
                case "RequiredSymbolTheme":
                    return Required && !Readonly && WebFormGenerator != WebFormGenerators_Enum.CSharp;
                case "Required":
                    // Visibility comes from the node, but editability comes from the bag's
                    // Readonly value.
                    return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case "Height":
                    // Explicit sizes only matter when the bag's AutoResize is off; Width below
                    // follows the same rule.
                    return propertyBag.GetPropertyValue<bool>("AutoResize") == false;
                case "Width":
                    return propertyBag.GetPropertyValue<bool>("AutoResize") == false;
                default:
                    // The message template receives the unknown property name and this node's
                    // name.
                    throw new WebPanelDesignerException(string.Format(DesignerMessages.UnExpectedPropertyName, propertyName, this.Name));
            }
        }
        #endregion Public Methods

        /// <summary>
        /// True only when the node lies inside a grid whose base grid node uses a selection column.
        /// Outside any grid the lookup yields null and the result is false.
        /// </summary>
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode baseGridNode = GetBaseGridNodeIfInsideGrid();
                return baseGridNode != null && baseGridNode.UseSelectionColumn();
            }
        }
    }
}
