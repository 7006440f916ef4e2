/*
 * Extends the Grid designer node with the names it declares for generated variables, controls and
 * events, the columns a user may customize at runtime, and an extra generator for export. Column
 * customization is built lazily. The base class's customizable columns come first. Then, if
 * runtime column selection is allowed, the hideable attribute, variable and SDT variable columns
 * found among the grid's column children follow. The export generator is exposed through the
 * object-generation interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Architecture.Language.Parser;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Expressions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.Interop;
using Jalnora.SELDAZO.WebDesignerUtils;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Expressions;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each variable, control and method declaration below uses a name template with the
    // {InternalName} placeholder, so every generated name carries this grid's own internal name.
    [NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType.Private, "ExcelErr_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType.Private, "GridColumn_{InternalName}", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType.Private, "GridColumns_{InternalName}", true)]
    [VariableDefAttribute("GridOrder", VariableVisibilityType.Private, "GridOrder_{InternalName}", true)]
    [VariableDefAttribute("GridOrders", VariableVisibilityType.Private, "GridOrders_{InternalName}", true)]
    [VariableDefAttribute("GridTotal", VariableVisibilityType.Private, "GridTotal_{InternalName}", true)]
    [VariableDefAttribute("GridTotals", VariableVisibilityType.Private, "GridTotals_{InternalName}", true)]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType.Private, "SelectedOrderBy_{InternalName}", true)]
    [ControlDefAttribute("ColumnFilterSections", ControlType.Control, ControlVisibilityType.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDefAttribute("ExportControl", ControlType.Control, ControlVisibilityType.Private, "Export_{InternalName}", false)]
    [ControlDefAttribute("GridFiltersUC", ControlType.Control, ControlVisibilityType.Private, "GridFiltersUC_{InternalName}", false)]
    [ControlDefAttribute("GridTotalsUC", ControlType.Control, ControlVisibilityType.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDefAttribute("OrderByUC", ControlType.Control, ControlVisibilityType.Private, "OrderByUC_{InternalName}", false)]
    [ControlDefAttribute("SelectColumns", ControlType.Control, ControlVisibilityType.Private, "K2BSelectColumns{InternalName}", false)]
    [MethodDefAttribute("ExportEvent", MethodType.EventHandler, MethodVisibilityType.Private, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("HideShowColumns", MethodType.NonEventHandler, MethodVisibilityType.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType.EventHandler, MethodVisibilityType.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType.NonEventHandler, MethodVisibilityType.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType.EventHandler, MethodVisibilityType.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDefAttribute("SelectColumns", MethodType.EventHandler, MethodVisibilityType.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("SwitchToGridView", MethodType.EventHandler, MethodVisibilityType.PrivateSameThemeElements, "'ToggleContentView_{InternalName}'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Lazy iterator. Nothing is computed, including the hideable-column lookup, until a caller
        // enumerates, and each enumeration repeats the whole work.
        public IEnumerable<ICustomizableColumn> CustomizableColumnNodes
        {
            get
            {
                // Inherited customizable columns are always yielded first, whether or not runtime
                // column selection is enabled.
                foreach (ICustomizableColumn column in base.CustomizableColumnNodes)
                {
                    yield return column;
                }
                // When runtime column selection is off, only the inherited columns are returned.
                if (this.GetAllowRuntimeColumnSelectionValue())
                {
                    IEnumerable<AttributeNode> hideableColumns;
                    IEnumerable<VariableNode> hideableVariables;
                    IEnumerable<SDTVariableNode> sdtVariables;
                    // The three out sequences are the sets that the column children are tested
                    // against. Each node kind is checked only against its own set.
                    this.GetHideableColumns(out hideableColumns, out hideableVariables, out sdtVariables);
                    GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
                    // Iterating the column container's children keeps the grid's column order
                    // rather than the order of the hideable sets. For example, with children [A
                    // (hideable attribute), V (non-hideable variable), S (hideable SDT variable)],
                    // the iterator yields the base columns, then A, then S.
                    foreach (BaseDesignerNode child in gridColumnsNode.Children)
                    {
                        // Each branch tests the runtime type before the Contains check and casts
                        // only after both pass. Children of any other node type, or not in the
                        // matching set, are skipped.
                        if (child is AttributeNode && hideableColumns.Contains<AttributeNode>(child as AttributeNode))
                        {
                            yield return (ICustomizableColumn)child;
                        }
                        else if (child is VariableNode && hideableVariables.Contains<VariableNode>(child as VariableNode))
                        {
                            yield return (ICustomizableColumn)child;
                        }
                        else if (child is SDTVariableNode && sdtVariables.Contains<SDTVariableNode>(child as SDTVariableNode))
                        {
                            yield return (ICustomizableColumn)child;
                        }
                    }
                }
            }
        }

        // Explicit interface implementation, so the generator list is visible only when the node
        // is used as IGenerateObject.
        IEnumerable<IObjectGenerator> IGenerateObject.ExternalGenerators
        {
            get
            {
                // Exactly one external generator is returned, the export generator, which is
                // paired with the ExportControl and ExportEvent declared above.
                yield return this.ExportGenerator;
            }
        }
    }
}
