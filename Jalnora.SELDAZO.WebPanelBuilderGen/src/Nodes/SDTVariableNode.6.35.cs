/*
 * Describes an SDT variable node on a generated web form. The class attributes declare the
 * controls and variables the node can produce, each with a name template built on {InternalName}.
 * The Variables method decides at enumeration time which of the four declared variables this node
 * actually needs. Each yielded FormVariable carries a name that matches one VariableDef attribute,
 * which ties the generated variable to its declared template.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef name here is used as the second argument of a FormVariable in Variables.
    // Renaming one side without the other breaks that match.
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.MAIN, "IsVisibleSDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("TableContainer", ControlType_Enum.TABLE, ControlVisibilityType_Enum.MAIN, "Table_Container_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.MAIN, "S_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.TABLE, ControlVisibilityType_Enum.MAIN, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TABLE, ControlVisibilityType_Enum.MAIN, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TABLE, ControlVisibilityType_Enum.MAIN, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TABLE, ControlVisibilityType_Enum.MAIN, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.MAIN, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.MAIN, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TABLE, ControlVisibilityType_Enum.MAIN, "TextBlock_var_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.MAIN, "GridKey_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TABLE, ControlVisibilityType_Enum.MAIN, "RunTimeSelector_TextBlock_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        #region IVariablesGenerator Members

        // This is a lazy iterator, so node state is read only when the caller enumerates, not when
        // the method is called. It yields between zero and four variables, always in this order:
        // visibility flag, grid key, row selection, selection summary. For example, if the node is
        // visible and needs the flag, SelectedKey is false, and GenerateRowSelectionVariable is
        // true outside any grid, it yields exactly IsVisibleSDTVariable then RowSelectionVariable.
        IEnumerable<FormVariable> IVariablesGenerator.Variables(VariablesPart varParts)
        {
            // A hidden node gets no visibility flag, even when NeedsIsVisibleVariable would return
            // true.
            if (this.Visible && NeedsIsVisibleVariable())
            {
                // Only this variable gets a fixed Boolean type. The other three are configured
                // through DefineVariableBasedOnSDTITem.
                Variable isVisible = new Variable(varParts);
                isVisible.Type = Jalnora.Genexus.Common.eDBType.Boolean;
                yield return new FormVariable(isVisible, "IsVisibleSDTVariable");
            }

            // Both flags must be true for the grid key variable to be generated.
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                Variable gridKey = new Variable(varParts);
                this.DefineVariableBasedOnSDTITem(gridKey);
                yield return new FormVariable(gridKey, "GridKeySDT");
            }

            if (this.GenerateRowSelectionVariable)
            {
                Variable variable = new Variable(varParts);
                this.DefineVariableBasedOnSDTITem(variable);
                yield return new FormVariable(variable, "RowSelectionVariable");
            }

            // GetParent returns null when the node has no BaseGridNode ancestor. The null check
            // comes first, so ShouldHideItem is never called without a grid.
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null && ShouldHideItem(grid, this))
            {
                Variable selectionSummary = new Variable(varParts);
                this.DefineVariableBasedOnSDTITem(selectionSummary);
                yield return new FormVariable(selectionSummary, "SelectionSummaryVariable");
            }
        }
        #endregion
    }
}
