/*
 * Declares the SDTVariable designer node. Its attributes register the controls and variables it
 * may own under name templates built on {InternalName}. Its two iterator methods report which
 * conditional column node types it accepts and which form variables to create. Each FormVariable
 * yielded by GetVariables is tagged with the logical name of one VariableDef declared on the
 * class, so the two must be kept in step when either changes.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Orchestrator;
using Jalnora.SELDAZO.ObjectDesigner.Utils.Menu;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.PropertyHandlers;
using Artech.Common.Helpers;
using LanviRa.Utils;
using Artech.Architecture.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Artech.Common.Classes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.GenerationVersion;
using Jalnora.SELDAZO.ObjectDesigner.Generator.GridHtmlTags;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

/* -----------------------------------------------------
 'Created NodeDefinition file for type SDTVariable
'-----------------------------------------------------*/

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a logical name with a naming template containing
	// {InternalName}. The four VariableDef names are the exact keys GetVariables passes to
	// FormVariable, so renaming one here without renaming it there leaves them mismatched.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
        InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode, "TextBlock_var_Required_{InternalName}",
        true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode, "RunTimeSelector_TextBlock_{InternalName}",
        true)]
    [ControlDef("TableContainer", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode, "Table_Container_{InternalName}",
        true)]
    [ControlDef("Label", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode, "TextBlock_var_{InternalName}",
        true)]
    [ControlDef("Variable", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode, "SDTVar_{InternalName}",
        true)]
    [ControlDef("LeftText", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode, "{InternalName}_var_LeftText",
        true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode, "{InternalName}_var_ContextHelpImage",
        true)]
    [ControlDef("RightText", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode, "{InternalName}_var_RightText",
        true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ControlHandledInCode, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ControlHandledInCode, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode,
        "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ControlHandledInCode, "SelectionSummary_{InternalName}",
        true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.NoToggable, ControlVisibilityType_Enum.ControlHandledInCode, "{InternalName}_ColumnsFilterSection",
        true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.ControlHandledInCode, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn
    {

        #region IWebFormGenerator Members

        /// <summary>
        /// Iterator: ControlInfoNode is offered for every node, and PopOverNode only while Readonly
        /// is true. A read-only node therefore yields two types and an editable one yields one.
        /// Readonly is read when enumeration reaches that step, not when the method is called.
        /// </summary>
        public IEnumerable<Type> GetAvailableConditionalColumnClasses()
        {
            yield return typeof(ControlInfoNode);
            if (this.Readonly)
            {
                yield return typeof(PopOverNode);
            }
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Builds up to four form variables lazily, in a fixed order: visibility flag, grid key,
        /// row selection, selection summary. If no condition holds, the sequence is empty.
        /// Conditions are read during enumeration, so state changes between the call and iteration
        /// affect the result.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // Both Visible and NeedsIsVisibleVariable must be true. This flag is the only variable
            // typed directly as Boolean rather than from the SDT item.
            if (this.Visible && this.NeedsIsVisibleVariable())
            {
                Genexus.Common.Variable isVisibleVar = new Genexus.Common.Variable(varParts);
                isVisibleVar.Type = eDBType.Boolean;
                yield return new FormVariable(isVisibleVar, "IsVisibleSDTVariable");
            }

            // The key variable needs both SelectedKey and NeedShowGridKey. Its type comes from
            // DefineVariableBasedOnSDTITem, as with the two variables below.
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                Genexus.Common.Variable gridKeyVar = new Genexus.Common.Variable(varParts);
                this.DefineVariableBasedOnSDTITem(gridKeyVar);
                yield return new FormVariable(gridKeyVar, "GridKeySDT");
            }

            // GenerateRowSelectionVariable alone controls this variable, independent of the
            // visibility and key checks above, so it may be yielded with or without them.
            if (this.GenerateRowSelectionVariable)
            {
                Genexus.Common.Variable rowSelectionVar = new Genexus.Common.Variable(varParts);
                this.DefineVariableBasedOnSDTITem(rowSelectionVar);
                yield return new FormVariable(rowSelectionVar, "RowSelectionVariable");
            }

            // A node with no BaseGridNode ancestor gets null here. The check below then skips the
            // summary variable rather than calling through a null grid, and the parent grid
            // decides membership via ContainsGridItemInSummary.
            BaseGridNode parentGrid = GetParent<BaseGridNode>();

            if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
            {
                /* This variable contains the selection information shared between an inner grid and its parent grids*/
                Genexus.Common.Variable selectionSummaryVar = new Genexus.Common.Variable(varParts);
                this.DefineVariableBasedOnSDTITem(selectionSummaryVar);
                yield return new FormVariable(selectionSummaryVar, "SelectionSummaryVariable");
            }
        }
		#endregion
	}
}
