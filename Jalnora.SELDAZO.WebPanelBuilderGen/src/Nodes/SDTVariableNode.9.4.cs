/*
 * Declares, through attributes, the controls, variables, icons and methods that an SDT variable
 * node contributes to a generated web panel; the controls, variables and methods are named by
 * templates containing {InternalName}. GetAvailableConditionalControlClasses builds the list of
 * conditional control classes offered for the node. It starts from
 * GetAvailableConditionalColumnClasses, adds the classes from the base-node helper, then the grid
 * item classes when the node sits under a grid column, and adds selector and response classes only
 * for nodes that are not read-only. IsVisible and ToString expose the node's calculated visibility
 * and its object code.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Types;
using Artech.Architecture.UI.Framework.Services.UINT;
using Artech.Common.Framework.CIF;
using Artech.Common.Framework.Organizer;
using Artech.Common.Framework.Transactions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI.Framework.Sessions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Framework;
using Jalnora.SELDAZO.Admin.CustomImageControl.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.CustomControlsProvider;
using Jalnora.SELDAZO.ObjectDesigner.Editor.Forms.ObjectViewer;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.ImageHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ItemReferring;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectViewer.Editor;
using Jalnora.SELDAZO.Packages.Editors.UI.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SpecialItems;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types.GridServicesNodeDataTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Validation;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition pairs a logical name with a name template in which {InternalName} stands for
    // the node's internal name, so the "Variable" control for a node named Customer follows
    // SDTVar_{InternalName} and the iterator variable follows {InternalName}_Iterator.
    [ControlDef("ContextHelpImage", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "Table_Container_{InternalName}", true)]//G0183 Unify - This is the container in which a customizable grid column is rendered
    [ControlDef("GridSettingsContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_GridSettingsContainer", true)]
    [NodeDefinition("SDTVariable", false,
        "LanviRa.Resources.Icons, SDT",                       //Node image
        typeof(Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field",
        ImageProperties = "ElementRelativePosition:Visible:Required")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("Label", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "TextBlock_var_{InternalName}", true)]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.RouteByParentIdentation, "IsVisibleSDTVar_{InternalName}", true)]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.RouteByParentIdentation, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RouteByParent, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Subroutine_Reference_OutsideEvent_Code, MethodVisibilityType_Enum.RouteByParent, "&{InternalName}.CreateItem", true)]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("Variable", ControlType_Enum.Image, ControlVisibilityType_Enum.RouteByParentIdentation, "SDTVar_{InternalName}", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_SourceDPItem", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_Iterator", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.RouteByParentIdentation, "S_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.RouteByParentIdentation, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.RouteByParentIdentation, "SelectionSummary_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn
    {
        #region Control Variables Definition
        #region Common Controls
        // The list is filled in a fixed order: column classes, then base-node classes, then grid
        // item classes, then input-only classes. It is a plain List, so a type returned by more
        // than one source appears more than once.
        protected override List<Type> GetAvailableConditionalControlClasses()
        {
            List<Type> _result = new List<Type>();

            // Column classes come first and contribute nothing unless the node's Type matches the
            // SDT field and the KB has web panel designer settings.
            _result.AddRange(GetAvailableConditionalColumnClasses());

            //IGetAvailableConditionalControlClasses from BaseDesignerNode
            _result.AddRange(_iGetAvailableConditionalColumnClasses_BaseDesignerNodeInterface.GetAvailableConditionalControlClasses(this));

            //Grid Item Classes:
            if (GridColumnNode != null)
                _result.AddRange(GridColumnNode.GetAvailableConditionalGridItemClasses());

            //Inputs All
            if (!Readonly)
            {
                // Looks up the runtime selector attached to the node's grid; the status icon check
                // below depends on it and is skipped when no such selector exists.
                var selectionNode = this.GetGridSelector(SelectorType.RuntimeSelector);
                // The multiple selection status icon class is offered only when the runtime
                // selector itself offers the multiple selection data selector class, so the icon
                // never appears for a selector without multi-selection.
                if (selectionNode!=null && selectionNode.GetAvailableConditionalControlClasses().Any(element=>element==typeof(MultipleSelection_DataSelectorClass)))
                {
                    _result.Add(typeof(MultipleSelection_StatusIconClass));
                }

                // The modal response classes cover four states (visited, selected, filtered out,
                // range) and are offered to every editable node, whether or not a selector was
                // found above.
                _result.Add(typeof(DDOModalResponse_VisitedClass));
                _result.Add(typeof(DDOModalResponse_SelectedClass));
                _result.Add(typeof(DDOModalResponse_FilteredOutClass));
                _result.Add(typeof(DDOModalResponse_RangeClass));
                // Selector control classes follow a pattern of selected, filtered out and visited
                // states for the modal, numeric, collapse, table and table column filter selector
                // types.
                _result.Add(typeof(SelectorControlTypeModal_VisitedClass));
                _result.Add(typeof(SelectorControlTypeModal_SelectedClass));
                _result.Add(typeof(SelectorControlTypeModal_FilteredOutClass));
                // The transaction selection combo class is grouped with the editable-node classes,
                // so read-only nodes never receive it.
                _result.Add(typeof(Combo_TransactionSelectionClass));
                _result.Add(typeof(SelectorControlNumericType_SelectedClass));
                _result.Add(typeof(SelectorControlNumericType_FilteredOutClass));
                _result.Add(typeof(SelectorControlNumericType_VisitedClass));
                _result.Add(typeof(SelectorControlTypeCollapse_SelectedClass));
                _result.Add(typeof(SelectorControlTypeCollapse_FilteredOutClass));
                _result.Add(typeof(SelectorControlTypeCollapse_VisitedClass));
                _result.Add(typeof(SelectorControlTypeTable_SelectedClass));
                _result.Add(typeof(SelectorControlTypeTable_FilteredOutClass));
                _result.Add(typeof(SelectorControlTypeTable_VisitedClass));
                _result.Add(typeof(SelectorControlTypeTableColumnFilter_SelectedClass));
                _result.Add(typeof(SelectorControlTypeTableColumnFilter_FilteredOutClass));
                _result.Add(typeof(SelectorControlTypeTableColumnFilter_VisitedClass));
                // The table column selector type uses only a filtered / not filtered pair instead
                // of the three-state set used by the other selector types.
                _result.Add(typeof(SelectorControlTypeTableColumn_FilteredClass));
                _result.Add(typeof(SelectorControlTypeTableColumn_NotFilteredClass));
            }
            // For a read-only node outside a grid column, only the column classes and the
            // base-node classes reach the caller.
            return _result;
        }

        // The new modifier hides the inherited IsVisible, so callers holding the node through a
        // base-class reference get the base member, not this calculated value.
        public new bool IsVisible
        { //This code is not repeated due to the current inheritance level of WebPanel generator. Do NOT remove it
            get
            {
                // Visibility is recomputed on each read instead of being stored, so it reflects
                // the node's current state every time.
                return GetCalculatedInternalIsVisible();
            }
        }
        //No Control to create for Variable node (except for grid item column)

        //G0183 - Unify customizable grid columns - No more control to create for SDT variable node. They are automatically translated to conditional columns with special TableContainerClass control
        #endregion

        #endregion

        #region Overloads

        public override string ToString()
        {
            // The object code is built from the KB object that the node's SDT reference resolves
            // to in the current model.
            return K2BDesignerNodeHelper.GetObjectCode(this, GetSDTReference().GetKBObject(Model));
        }

        /// <summary>Returns the Conditional Control Classes that can be applied to the different intermediate grid columns</summary>
        /// <returns>Conditional Control Classes</returns>
        public List<Type> GetAvailableConditionalColumnClasses()
        {
            // Settings are read per call from the KB of the node's model; when none are stored,
            // the method falls through to the empty-list branch.
            var webPanelDesignerSettings = KBHelper.GetKBSettings<WebPanelDesignerSettings>(this.Model);
            // Both a settings instance and a Type matching the SDT field constant are required; a
            // node of any other type gets no column classes even when settings exist.
            if (webPanelDesignerSettings != null && StringHelper.Match(this.Type, Constants.GUIFields.SDT, true))
            {
                // The settings' own list is handed back, so it reflects whatever classes the KB
                // settings currently hold.
                return webPanelDesignerSettings.AvailableConditionalClasses;
            }
            else
            {
                // Returning an empty list instead of null lets
                // GetAvailableConditionalControlClasses call AddRange on the result without a null
                // check.
                return new List<Type>();
            }
        }

        #endregion
    }
}
