/*
 * Declares in attributes the named controls and variables that an SDT variable node adds to a
 * generated web form, each with a name template that embeds {InternalName}. It also yields the
 * form variables the node needs. GenerateFormVariables checks four independent conditions in a
 * fixed order and yields a FormVariable for each one that holds. Each is tagged with a key that
 * matches a VariableDef name in the attribute. The visibility flag is typed Boolean, while the
 * other three variables are set up by DefineVariableBasedOnSDTITem.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The string keys in these ControlDef and VariableDef entries are the ones the generator code
    // refers to, such as "GridKeySDT" in GenerateFormVariables, so renaming a key here breaks that
    // link.
    [NodeDefinition("SDTVariable",
                   false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
                   InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field"),

    ControlDef("ContextHelpImage", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true),
    ControlDef("TableContainer", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true),
    ControlDef("RequiredTextBlock", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true),
    ControlDef("ColumnsFilterSection", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true),
    ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true),
    ControlDef("RightText", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true),
    VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true),
    VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true),
    VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true),
    ControlDef("Label", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true),
    ControlDef("LeftText", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true),
    VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true),
    ControlDef("Variable", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true),
    ]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        #region IVariablesGenerator Members

        // Because this is an iterator, nothing runs until the caller enumerates the result, and
        // each enumeration repeats every check. The result holds zero to four variables. For
        // example, a visible node that needs the flag, with no selected key, no row selection and
        // no column filters, yields only the IsVisibleSDTVariable entry.
        public IEnumerable<FormVariable> GenerateFormVariables(VariablesPart varParts)
        {
            if (this.Visible && this.NeedsIsVisibleVariable())
            {
                Variable isVisibleVariable = new Variable(varParts);
                isVisibleVariable.Type = eDBType.Boolean;
                yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
            }

            // The grid key needs both SelectedKey and NeedShowGridKey; either one alone yields
            // nothing.
            if (this.SelectedKey && NeedShowGridKey)
            {
                Variable gridKeyVariable = new Variable(varParts);
                this.DefineVariableBasedOnSDTITem(gridKeyVariable);
                yield return new FormVariable(gridKeyVariable, "GridKeySDT");
            }

            if (GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varParts);
                this.DefineVariableBasedOnSDTITem(rowSelectionVariable);
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // Selection summary variable
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            // A node with no BaseGridNode ancestor gets no summary variable, and the null check
            // keeps ColumnFiltersExistForColumn from being called on a missing parent.
            if (grid != null && grid.ColumnFiltersExistForColumn(this))
            {
                Variable summaryVariable = new Variable(varParts);
                this.DefineVariableBasedOnSDTITem(summaryVariable);
                yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
            }
        }
        #endregion
    }
}
