/*
 * Generates script text for a grid node in the web panel designer. The save-settings code loads
 * the grid's stored configuration, copies each hideable column's visibility variable and the
 * runtime freeze setting into it, and saves it again. The load code emits a conditional row-class
 * case block. The remaining members return the column children found under the grid's Columns
 * child. ShouldGenerateRuntimeColumnSelection both decides whether the column-visibility loop is
 * emitted and hands that loop the filtered column sets it iterates over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using System.CodeDom.Compiler;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Extensions;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.Common.Descriptors;
using System.Diagnostics.CodeAnalysis;
using Jalnora.Architecture.Common.Extensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The logical names in these MethodDef, ControlDef and VariableDef attributes, such as
    // FreezeColumnTitles and SelectedOrderBy, are the same strings passed to GetVariableName in
    // the generated code below. Each pairs with a pattern built around {InternalName}.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

    [CodeParseHelper.MethodDef("ExportEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]

    [CodeParseHelper.MethodDef("OrderByUCClick", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [CodeParseHelper.MethodDef("ColumnOrderChanged", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]

    [CodeParseHelper.MethodDef("ExportToCsvEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Web_Form, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]

    //Switch View Mode
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ForcePrivate, "'ToggleContentView_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("ApplyGridConfiguration", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]                
    [CodeParseHelper.MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [CodeParseHelper.MethodDef("OnLineActivateEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [CodeParseHelper.MethodDef("ApplyFreezeColumnTitles", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]

    [CodeParseHelper.MethodDef("SelectColumns", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [CodeParseHelper.MethodDef("HideShowColumns", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.SDT, "SelectedOrderBy_{InternalName}", true)]

    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Web_Form, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Web_Form, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Web_Form, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Web_Form, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]

	[ControlDef("ExtendedGridUC", ControlType_Enum.Web_Form, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Web_Form, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.SDT, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.SDT, "GridOrders_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.Web_Form, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.SDT, "FreezeColumnTitles_{InternalName}", true)]
    #region Properties Information



    [VariableDef("GridMetadata", VariableVisibilityType_Enum.SDT, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.SDT, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.SDT, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.SDT, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.SDT, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.SDT, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.SDT, "GridMetadataActionGroup_{InternalName}", true)]
    #endregion
    public class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, Jalnora.SELDAZO.Common.IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
    {
        // Appends this grid's statements after the base class's save code. Inside the
        // grid-settings block the order matters: optionally load the available columns, load the
        // stored configuration, overwrite column visibility and freeze state, then save. Moving
        // the Save call earlier would persist the configuration before those assignments change
        // it.
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {

            WebFormNode panel;

            base.AppendSpecificSaveSettingsCode(sb);

            #region Grid settings
            if (ShouldGenerateGridConfiguration())
            {
                // The root element is required to be a WebFormNode. The cast uses as, so any other
                // root type leaves panel null, and the GetVariableName calls below would throw.
                panel = this.FormDesignerPart.RootElement as WebFormNode;

                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    // Emits a Do statement that calls the subroutine whose name
                    // LoadAvailableColumns holds.
                    sb.add("Do " + this.LoadAvailableColumns);
                }

                // Placeholder {0} is the panel's configuration variable and {1} is the grid's
                // Name, emitted as a literal. With Name Grid1 and variable Cfg, this produces
                // SELDAZOLoadGridConfiguration.Call(&Pgmname, !"Grid1", &Cfg).
                sb.add("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", panel.GetVariableName("GridConfiguration"), this.Name);

                if (GetAllowRuntimeColumnSelectionValue())
                {
                    IEnumerable<AttributeNode> hideableAtts;
                    IEnumerable<VariableNode> hideableVars;
                    IEnumerable<SDTVariableNode> hideableSDTVars;

                    // The out parameters are deferred LINQ queries, so the foreach loops below
                    // filter the grid's columns again when they run. The loop is emitted only when
                    // at least one of the three sets has an entry.
                    if (ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
                    {
                        // Emits one loop over the configuration's GridColumns, with a Do Case that
                        // matches each column by AttributeName. Attributes match on their plain
                        // name, variables on the name prefixed with &, and SDT variables on the
                        // name prefixed with SDT:. For an attribute CustomerName with visibility
                        // variable ShowCust, the case assigns &ShowCust to the column's
                        // ShowAttribute.
                        sb.add("For &{0} In &{1}", panel.GetVariableName("GridColumn"), panel.GetVariableName("GridConfiguration") + ".GridColumns");
                        sb.add("\tDo Case");
                        foreach (AttributeNode att in hideableAtts)
                        {
                            sb.add("\tCase &{1}.AttributeName = !\"{0}\"", att.Attribute_UC_Name, panel.GetVariableName("GridColumn"));
                            sb.add("\t\t&{1}.ShowAttribute = &{0}", att.IsVisibleVariable, panel.GetVariableName("GridColumn"));
                        }
                        foreach (VariableNode var in hideableVars)
                        {
                            sb.add("\tCase &{1}.AttributeName = !\"&{0}\"", var.VariableName, panel.GetVariableName("GridColumn"));
                            sb.add("\t\t&{1}.ShowAttribute = &{0}", var.IsVisibleVariable, panel.GetVariableName("GridColumn"));
                        }
                        foreach (SDTVariableNode sdtVar in hideableSDTVars)
                        {
                            sb.add("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtVar.SDT_Name, panel.GetVariableName("GridColumn"));
                            sb.add("\t\t&{1}.ShowAttribute = &{0}", sdtVar.IsVisibleSDTVariable, panel.GetVariableName("GridColumn"));
                        }
                        sb.add("\t\tEndCase");
                        sb.add("EndFor");
                    }
                }

                // The current value of the runtime freeze variable is copied into the
                // configuration only in Runtime mode. Other modes leave the saved value unchanged.
                if (GetFreezeColumnTitlesValue() == FreezeColumnTitlesEnum.Runtime)
                {
                    sb.add("&{0}.FreezeColumnTitles = &{1}", panel.GetVariableName("GridConfiguration"), GetVariableName("FreezeColumnTitles"));
                }

                sb.add("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", panel.GetVariableName("GridConfiguration"), this.Name);
            }
            #endregion Grid settings

            // Runs after the grid-settings block and needs both the order-by user control and its
            // UI to be generated. It seeds SelectedOrderBy from GridSettingsOrderedBy.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
            {
                sb.add("&{0} = &{1}", GetVariableName("SelectedOrderBy"), GetVariableName("GridSettingsOrderedBy"));
            }
        }
        // Only action groups directly under Columns that implement IInitialize contribute. Each
        // one appends its Load-event initialization text, with an empty string as the first
        // argument.
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize act in this.SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>())
            {
                sb.add(act.Initialize(String.Empty, Jalnora.SELDAZO.ObjectDesigner.Interop.Event_Type.Load));
            }
        }

        // Yields the column variables whose type is SDT, compared case-insensitively, and whose
        // IndexOfArray is null or blank. A variable with a blank index refers to the whole SDT
        // rather than one array element. The as cast cannot yield null here, because GridVariables
        // shows that VariableNode is accepted as an IGridVariableNode.
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (VariableNode SDTType in this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().
                Where(var => var.Type.ToUpper() == Jalnora.Architecture.Common.Objects.KBObject.SDT_TYPE_NAME.ToUpperInvariant() && (var.IndexOfArray == null || var.IndexOfArray.Trim() == string.Empty)))
            {
                yield return SDTType as IGridVariableNode;
            }
        }

        // Builds a new collection on every access from the Variable children of Columns. Adding to
        // or removing from the returned collection does not change the node's children.
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode var in this.SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
                {
                    gridVariables.Add(var);
                }
                return gridVariables;
            }
        }

        // Same pattern as GridVariables, using the SDTVariable children of Columns. A fresh
        // collection is built on each get.
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode var in this.SelectElements<SDTVariableNode>("Columns/SDTVariable"))
                {
                    gridSDTVariables.Add(var);
                }
                return gridSDTVariables;
            }
        }

        // Same pattern again for the Attribute children of Columns.
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode att in this.SelectElements<AttributeNode>("Columns/Attribute"))
                {
                    gridAttributes.Add(att);
                }
                return gridAttributes;
            }
        }

        // The panel's generator decides which nodes count as in-grid actions. Responsive panels
        // take the direct Action children and the ActionGroup nodes themselves. Other panels take
        // the direct actions plus the actions nested inside each group, but not the groups.
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> gridActions = new BaseCollection<IInitialize>();
                if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
                    gridActions.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
                }
                else
                {
                    gridActions.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
                }

                return gridActions;
            }
        }

        // Always true: this grid type declares that it handles order selection itself.
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }

        // Emits row-class code only when the columns have conditional row or cell classes. Without
        // row conditions, the code for the default (null) class is written once. With two row
        // conditions A and B, the output is Case A with A's class code, Case B with B's code,
        // Otherwise with the null-class code, then EndCase. The cases keep the order of
        // ConditionalClasses.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(gridColumns))
            {
                if (HasConditionalRowClasses())
                {
                    sb.add("Do Case");
                    foreach (ConditionalThemeClass c in ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.add("Case " + c.ConditionDefinition.Value);
                        AppendChildConditionalClassCodeForRowClass(sb, (string)c.ThemeClass);
                    }
                    sb.add("Otherwise");
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                    sb.add("EndCase");
                }
                else
                {
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                }
            }
        }

        // Builds the three sets of columns whose visibility can change at run time. A column is
        // included when it is enabled and names a visibility variable. Variables of SDT type are
        // excluded from hideableVars, so they never produce a plain variable case.
        public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            hideableAtts = this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().
                Where(att => (att.IsEnabled && !string.IsNullOrEmpty(att.IsVisibleVariable)));
            hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().
                Where(var => (var.IsEnabled && !(var.Type.ToUpper() == Jalnora.Architecture.Common.Objects.KBObject.SDT_TYPE_NAME.ToUpperInvariant()) && !string.IsNullOrEmpty(var.IsVisibleVariable)));
            hideableSDTVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().
                Where(var => var.IsEnabled && (!string.IsNullOrEmpty(var.IsVisibleSDTVariable)));
            // The nested checks amount to "any of the three sets is non-empty". For example, with
            // no attributes, no variables and one qualifying SDT variable, the method reaches the
            // inner return and yields true. With all three empty it yields false.
            if (Jalnora.Common.Collections.Enumerable.IsEmpty(hideableAtts))
            {
                if (Jalnora.Common.Collections.Enumerable.IsEmpty(hideableVars))
                {
                    return !Jalnora.Common.Collections.Enumerable.IsEmpty(hideableSDTVars);
                }
            }
            return true;
        }
    }
}
