/*
 * Builds the form variables that an SDT variable node adds to a generated web form, as one part of
 * the partial SDTVariableNode class. The class attributes register the kinds of control and
 * variable the node can produce, each by name, type, visibility and id pattern. GetVariables
 * yields variables tagged with the four VariableDef names registered there. It is a lazy iterator,
 * so nothing is built until a caller enumerates it, and each enumeration creates new Variable
 * objects from varParts. The node's flags and its enclosing grid decide which variables appear.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Panels;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities.Genexus;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.WebForms;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WinFormsControls.NodePropertiesEditor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Designers = Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using E=Jalnora.SELDAZO.ObjectDesigner.Global.Definitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef attribute below names a variable kind that GetVariables can yield:
    // IsVisibleSDTVariable, RowSelectionVariable, GridKeySDT and SelectionSummaryVariable. The
    // ControlDefAttribute entries declare control kinds, which this method does not produce.
    [Designers.Interop.NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
        typeof (Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties = "SDT:Field")]
    [ControlDefAttribute(Definitions.Property_Value_ControlType_ContextHelpImage_Name, Definitions.Property_Value_ControlType_ContextHelpImage_ControlType, Definitions.Property_Value_ControlType_ContextHelpImage_VisibilityType, Definitions.Property_Value_ControlType_ContextHelpImage_IdPattern, Definitions.Property_Value_ControlType_ContextHelpImage_SyncCaptionInGAM)]
    [ControlDefAttribute(Definitions.Property_Value_ControlType_TableContainer_Name, Definitions.Property_Value_ControlType_TableContainer_ControlType, Definitions.Property_Value_ControlType_TableContainer_VisibilityType, Definitions.Property_Value_ControlType_TableContainer_IdPattern, Definitions.Property_Value_ControlType_TableContainer_SyncCaptionInGAM)]
    [ControlDefAttribute(Definitions.Property_Value_ControlType_RequiredTextBlock_Name, Definitions.Property_Value_ControlType_RequiredTextBlock_ControlType, Definitions.Property_Value_ControlType_RequiredTextBlock_VisibilityType, Definitions.Property_Value_ControlType_RequiredTextBlock_IdPattern, Definitions.Property_Value_ControlType_RequiredTextBlock_SyncCaptionInGAM)]
    [ControlDefAttribute(Designers.Global.Definitions.Property_Value_ControlType_ColumnsFilterSection_Name, Designers.Global.Definitions.Property_Value_ControlType_ColumnsFilterSection_ControlType, Designers.Global.Definitions.Property_Value_ControlType_ColumnsFilterSection_VisibilityType, Designers.Global.Definitions.Property_Value_ControlType_ColumnsFilterSection_IdPattern, Designers.Global.Definitions.Property_Value_ControlType_ColumnsFilterSection_SyncCaptionInGAM)]
    [ControlDefAttribute(Definitions.Property_Value_ControlType_RunTimeSelectorTextBlock_Name, Definitions.Property_Value_ControlType_RunTimeSelectorTextBlock_ControlType, Definitions.Property_Value_ControlType_RunTimeSelectorTextBlock_VisibilityType, Definitions.Property_Value_ControlType_RunTimeSelectorTextBlock_IdPattern, Definitions.Property_Value_ControlType_RunTimeSelectorTextBlock_SyncCaptionInGAM)]
    [ControlDefAttribute(Definitions.Property_Value_ControlType_RightText_Name, Definitions.Property_Value_ControlType_RightText_ControlType, Definitions.Property_Value_ControlType_RightText_VisibilityType, Definitions.Property_Value_ControlType_RightText_IdPattern, Definitions.Property_Value_ControlType_RightText_SyncCaptionInGAM)]
    [VariableDef(Definitions.Property_Value_VariableType_IsVisibleSDTVariable_Name, Definitions.Property_Value_VariableType_IsVisibleSDTVariable_VariableVisibilityType, Definitions.Property_Value_VariableType_IsVisibleSDTVariable_IdPattern, true)]
    [VariableDef(Definitions.Property_Value_VariableType_RowSelectionVariable_Name, Definitions.Property_Value_VariableType_RowSelectionVariable_VariableVisibilityType, Definitions.Property_Value_VariableType_RowSelectionVariable_IdPattern, true)]
    [VariableDef(Definitions.Property_Value_VariableType_GridKeySDT_Name, Definitions.Property_Value_VariableType_GridKeySDT_VariableVisibilityType, Definitions.Property_Value_VariableType_GridKeySDT_IdPattern, true)]
    [ControlDefAttribute(Definitions.ControlType_Label_Name, Definitions.ControlType_Label_ControlType, Definitions.ControlType_Label_VisibilityType, Definitions.ControlType_Label_IdPattern, Definitions.ControlType_Label_SyncCaptionInGAM)]
    [ControlDefAttribute(Definitions.Property_Value_ControlType_LeftText_Name, Definitions.Property_Value_ControlType_LeftText_ControlType, Definitions.Property_Value_ControlType_LeftText_VisibilityType, Definitions.Property_Value_ControlType_LeftText_IdPattern, Definitions.Property_Value_ControlType_LeftText_SyncCaptionInGAM)]
    [VariableDef(Definitions.Property_Value_VariableType_SelectionSummaryVariable_Name, Definitions.Property_Value_VariableType_SelectionSummaryVariable_VariableVisibilityType, Definitions.Property_Value_VariableType_SelectionSummaryVariable_IdPattern, true)]
    [ControlDefAttribute(Definitions.Property_Value_VariableType_Variable_Name, Definitions.Property_Value_VariableType_Variable_ControlType, Definitions.Property_Value_VariableType_Variable_VisibilityType, Definitions.Property_Value_VariableType_Variable_IdPattern, Definitions.Property_Value_VariableType_Variable_SyncCaptionInGAM)]
    public partial class SDTVariableNode : BaseDesignerNode, Designers.Interop.IWebFormGenerator, Designers.Interop.IAbstractWebFormGenerator, Designers.Interop.INodeIsVisibleProperty, Designers.Interop.INodeGetDefaultValue, Designers.Interop.IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, INoSkip
    {
        // Yields zero to four variables in a fixed order: the is-visible flag, the grid key, the
        // row selection and the selection summary. The property checks run only while the caller
        // enumerates. If a property changes between two enumerations, the second one can yield a
        // different set.
        public IEnumerable<FormVariable> GetVariables()
        {
            // Both conditions must hold. Because of short-circuit evaluation,
            // NeedsIsVisibleVariable is not called when Visible is false.
            if (Visible && NeedsIsVisibleVariable())
            {
                // Is the SDT Visible?
                var varIsVisibleSDT = new Variable(this.varParts);
                // The flag is given BOOLEAN directly, not a type taken from the SDT item as the
                // other three variables are.
                varIsVisibleSDT.Type = eDBType.BOOLEAN;
                yield return new FormVariable(varIsVisibleSDT, Definitions.Property_Value_VariableType_IsVisibleSDTVariable_Name);
            }

            // This test is independent of the is-visible block, so a node can yield both variables
            // or either one alone.
            if (SelectedKey && NeedShowGridKey)
            {
                // GridKey SDT
                var varGridSDT = new Variable(this.varParts);
                // The grid key takes its definition from the node's SDT item through
                // DefineVariableBasedOnSDTITem, the same helper used for the row selection and
                // selection summary variables.
                this.DefineVariableBasedOnSDTITem(varGridSDT);
                yield return new FormVariable(varGridSDT, Definitions.Property_Value_VariableType_GridKeySDT_Name);
            }

            // This check depends only on GenerateRowSelectionVariable, not on SelectedKey or on
            // any grid. A row selection variable can therefore appear even when the node is not
            // inside a grid.
            if (GenerateRowSelectionVariable)
            {
                var varRowSelection = new Variable(this.varParts);
                this.DefineVariableBasedOnSDTITem(varRowSelection);
                yield return new FormVariable(varRowSelection, Definitions.Property_Value_VariableType_RowSelectionVariable_Name);
            }

            // The grid is looked up only after the first three variables have been yielded,
            // because only the selection summary depends on it.
            var grid = GetParent<BaseGridNode>();

            // With no BaseGridNode parent, enumeration stops here, but variables already yielded
            // stay in the result. For example, a visible node that needs the flag and has
            // SelectedKey and NeedShowGridKey set, placed outside a grid, yields exactly two
            // variables.
            if (grid == null)
                yield break;

            // The grid decides, through GridDefinesSDT, whether this node needs a selection
            // summary. A node inside a grid that does not define it yields nothing more here.
            if (grid.GridDefinesSDT(this))
            {
                var varSelectionSummary = new Variable(this.varParts);
                this.DefineVariableBasedOnSDTITem(varSelectionSummary);
                // The selection summary is always the last variable yielded, after the is-visible,
                // grid key and row selection variables whenever those are present.
                yield return new FormVariable(varSelectionSummary, Definitions.Property_Value_VariableType_SelectionSummaryVariable_Name);
            }
        }
    }
}
