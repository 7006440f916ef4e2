/*
 * Generates the procedural source text for a grid node on an SD panel, and works out which
 * variables, parameters and actions the grid needs. The class attributes declare the grid's
 * controls, variables and methods with name templates built on {InternalName]. Generated code
 * looks those names up through the node indexer and through GetControlName and GetMethodName.
 * GridType picks the kind of grid from GridSDT, DataProvider, GridAttributes and GridVariables, in
 * that priority order, and the grid conditions and paging checks depend on that kind. Each
 * generated Load or default-action body ends with a Do call into a private user subroutine, so
 * user logic runs after the generated locals and code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.DesignPatterns;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Framework.Expressions;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Extensions;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Foundations;
using Artech.Udm.Framework.Options;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Job;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDPanel;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.API;
using Jalnora.SELDAZO.ObjectDesigner.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Common.SDT;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.Common.Forms.Properties;

using LanviRa.Utils;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Grid, "GridSummary_{InternalName}")]

    [VariableDef("ItemSelected", VariableVisibilityType_Enum.DesignerDefined, "ItemSelected_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.DesignerDefined, "{InternalName}_SDT", true)]

    [MethodDef("Load", MethodType_Enum.CalledFromControls, MethodVisibilityType_Enum.DesignerGenerated, "{InternalName}.Load")]
    [ControlDef("Grid", ControlType_Enum.Grid   , ControlVisibilityType_Enum.Grid, "{InternalName}")]
    [ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Grid, "GridFilter_{InternalName}")]
    [MethodDef("DefaultAction", MethodType_Enum.CalledFromControls, MethodVisibilityType_Enum.DesignerGenerated, "'E_GridDefaultAction{InternalName}'")]
    [MethodDef("SubLoadRowVars", MethodType_Enum.CalledFromMethods, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'")]
    [MethodDef("UserDefaultAction", MethodType_Enum.CalledFromMethods, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'")]

    [VariableDef("LoadRow", VariableVisibilityType_Enum.DesignerDefined, "LoadRow_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.DesignerDefined, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.DesignerDefined, "LoadCount_{InternalName}", true)]

    [MethodDef("PrepareDataProvider", MethodType_Enum.CalledFromMethods, MethodVisibilityType_Enum.Private, "'U_PrepareDataProvider({InternalName})'", true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
    {
        #region Methods

        #region Generate Methods

        // Builds the full Load body for a grid without a base table whose For each is inferred
        // from its variables. It pages by hand: LoadCount counts accepted rows, and each row is
        // compared with the form's start and count variables. Summary rows are added by switching
        // the grid's ItemLayout to the summary control.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm form = this.Instance.Root as SDForm;
            AttributesNode attributes = this.GetChildByType<AttributesNode>();
            StringBuilder stb = new StringBuilder();

            // The counter is reset on every Load, so paging always counts from the first row of
            // the current query.
            stb.AppendLine(String.Format("&{0} = 0", this["LoadCount"]));

            // A top summary is only emitted when the node has an attributes child, and only on the
            // first page (start = 0). It also raises LoadCount, so it takes one slot of the page.
            if (attributes != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                stb.AppendLine(String.Format("If &{0} = 0", form["start"]));
                stb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlName("Grid"), this.GetControlName("GridSummary")));
                stb.AppendLine("Load");
                stb.AppendLine(String.Format("&{0} += 1", this["LoadCount"]));
                stb.AppendLine("EndIf");
            }

            if (this.BaseTrn != null)
            {
                // The base transaction's name is rebuilt against this panel's instance name, so
                // the For each targets that table.
                stb.AppendLine(String.Format("\r\nFor each {0}", this.BaseTrn.RebuildFormattedName(this.Instance.Name)));
            }
            else
            {
                stb.AppendLine("\r\nFor each");
            }

            // Each grid condition becomes its own where clause under the For each.
            foreach(string where in GetGridConditions())
            {
                stb.AppendLine(String.Format("where {0}", where));
            }
            
            if(this.DefinedBy != null && !String.IsNullOrEmpty(this.DefinedBy.ToString()))
            {
                // This text is appended without a trailing line break, so the next counter line
                // follows it directly.
                stb.AppendFormatIndent("\r\n\t\tdefined by {0}", this.DefinedBy.ToString()); 
            }

            // The row is counted and marked loadable before the user subroutine runs, so user code
            // in SubLoadRowVars can reject it by setting LoadRow to False.
            stb.AppendLine(String.Format("&{0} += 1", this["LoadCount"]));
            stb.AppendLine(String.Format("&{0} = True", this["LoadRow"]));

            // Initialization and derived code are placed inside the loop, so they run once per row
            // before the user subroutine.
            AppendInitializeInGridItemsCode(stb);
            this.AppendDerivedCode(stb);

#pragma warning disable
            // The helper's locals and generated code are written ahead of the Do call, so they are
            // declared and set when the user subroutine starts.
            UserMethodGeneratorHelper genHelper = new UserMethodGeneratorHelper("LoadRowVars");
#pragma warning restore
            stb.AppendLine(genHelper.AddLocals());
            stb.AppendLine(genHelper.GeneratedCode);
            stb.AppendLine(String.Format("Do {0}", this.GetMethodName("SubLoadRowVars")));

            stb.AppendLine(String.Format("If &{0} = True", this["LoadRow"]));
            // Example: with start 10 and count 5, rows whose counter is 11 to 15 are loaded. The
            // row reaching 16 triggers Exit below, and rows 1 to 10 are skipped. When count is 0,
            // every accepted row is loaded.
            stb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this["LoadCount"], form["start"], form["count"]));
            stb.AppendLine("Load");
            stb.AppendLine("Else");
            stb.AppendLine(String.Format("If  &{0} > &{1} + &{2}", this["LoadCount"], form["start"], form["count"]));
            stb.AppendLine("Exit");
            stb.AppendLine("EndIf");
            stb.AppendLine("EndIf");
            stb.AppendLine("Else");
            // A rejected row gives back its counter slot, so filtered-out rows do not use up page
            // positions.
            stb.AppendLine(String.Format("&{0} -= 1", this["LoadCount"]));
            stb.AppendLine("EndIf");
            stb.AppendLine("EndFor");

            if (attributes != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The bottom summary is added only when the loop stopped short of start + count.
                // With start 10 and count 5, a query that ends at counter 13 gets the summary. A
                // run that exits at 16, or ends at exactly 15, does not.
                stb.AppendLine(String.Format("If &{0} < &{1} + &{2}", this["LoadCount"], form["count"], form["start"]));
                stb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlName("Grid"), this.GetControlName("GridSummary")));
                stb.AppendLine("Load");
                stb.AppendLine("EndIf");
            }

            return stb.ToString();
        }

        // Produces only the per-row part of Load for a grid with a base table: derived code, the
        // helper's locals and code, and the call to SubLoadRowVars. It emits no For each, counter
        // or paging test.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GenerateLoadMethodWithBaseTable()
        {

            StringBuilder stb = new StringBuilder();

            this.AppendDerivedCode(stb);
#pragma warning disable
            UserMethodGeneratorHelper genHelper = new UserMethodGeneratorHelper("LoadRowVars");
#pragma warning restore
            stb.AppendLine(genHelper.AddLocals());
            stb.AppendLine(genHelper.GeneratedCode);
            stb.AppendLine(String.Format("Do {0}", this.GetMethodName("SubLoadRowVars")));

            return stb.ToString();
        }

        #endregion

        #region IMethodsGenerator Members

        // Always true, so GenerateDefaultActionMethod always builds its body and never reaches its
        // null return.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        // The user-editable default action subroutine starts with an empty body.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return String.Empty;
        }

        // Builds the DefaultAction event body: helper locals and generated code first, then a Do
        // into the private UserDefaultAction subroutine.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder stb = new StringBuilder();

                UserMethodGeneratorHelper genHelper = new UserMethodGeneratorHelper("DefaultAction");

                stb.AppendLine(genHelper.AddLocals());
                stb.AppendLine(genHelper.GeneratedCode);
                stb.AppendLine(String.Format("Do {0}", this.GetMethodName("UserDefaultAction")));

                return stb.ToString();
            }
            return null;
        }

        #region IMethodsGenerator Members

        // No method declared on this node gets generated parameters.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-added parameters are not kept for any method of this node.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #endregion

        #endregion

        #region Properties

        // Priority order decides the kind when several sources are set. For example, a node with
        // both GridSDT and DataProvider reports SDTGrid, and attributes are only checked when
        // neither is set.
        public GridType_Enum GridType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (this.GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }
                else if (this.DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }
                else if (!GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }
                else if (!GridVariables.IsEmpty())
                {
                    // The inferred For each kind needs at least one grid variable that is based on
                    // a variable and whose type resolves to the base table. Otherwise the
                    // variables give a plain grid without a base table.
                    if (GridVariables.Any(varNode => varNode.Variable.GetBasedOnType() == BasedOnType.BaseTable && 
                                                     varNode.IsBasedOnVariable))
                    {
                        return GridType_Enum.WithoutBaseTableForEachInfered;
                    }
                    else
                    {
                        return GridType_Enum.WithoutBaseTable;
                    }
                }
                // Reached when the node has no SDT, no data provider, no attributes and no
                // variables.
                return GridType_Enum.WithoutBaseTable;
            }
        }

        // Joins the filter grid conditions and the node conditions into one property value, but
        // only for base-table grids. Other kinds get null.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateGridConditionsPropertyValue()
        {
            if(this.GridType != GridType_Enum.WithBaseTable)
            {
                return null;
            }

            StringBuilder stb = new StringBuilder();
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            
            if(filters != null && filters.GetChildrenByType<FilterNode>().Any())
            {
                foreach(FilterNode filter in filters.GetChildrenByType<FilterNode>())
                {
                    // Filters with an empty grid condition are skipped so that no lone semicolon
                    // is written.
                    if (String.IsNullOrEmpty(filter.GridCondition.ToString()))
                        continue;

                    // Example: filters "A > 1" and "" with Conditions "B = 2" give "A > 1;" and "B
                    // = 2" on two lines. The free conditions come last and get no semicolon. With
                    // nothing set, the result is an empty string.
                    stb.AppendLine(filter.GridCondition.ToString() + ";");
                }
            }
                
            if(this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.ToString()))
            {
                stb.AppendLine(this.Conditions.ToString());
            }
            
            return stb.ToString();
        }

        #endregion

        #region IDynamicVariablesGenerator Members

        // The SDT variable is only requested when the grid is SDT-based. Here it is yielded with
        // Dynamic visibility, unlike the DesignerDefined visibility in the class attribute.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefAttribute> GetDynamicVariables()
        {
            if(this.GridSDT != null)
            {
                yield return new VariableDefAttribute(
                    "SDTVariable",
                    VariableVisibilityType_Enum.Dynamic
                    );
            }
        }

        // Yields the data provider's parameters without the bearer. It yields nothing when no data
        // provider is set.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetDataProviderParameterVariables()
        {
            if (this.DataProvider != null)
            {
                foreach (VariableDefinition varDefinition in
                         this.DataProvider.GetParameters(withBearer: false))

                { yield return varDefinition; }
            }
        }

        // Yields the data provider SDT's parameters as qualified variables. It skips a parameter
        // when it is a structure and the SDT is a structure. It also skips a parameter when it is
        // a variable group, the SDT is a variable group, and the parameter is an item.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetDataProviderCustomizableParameterVariables()
        {
            if (this.DataProvider != null && this.DataProviderSDT != null)
            {
                foreach (VariableDefinition varDefinition in
                         this.DataProviderSDT.GetParametersAsQualifiedVariableDefinition(withBearer: false))
                {
                    if ((varDefinition.QualifiedVariable is StructureAttribute && this.DataProviderSDT is StructureAttribute) ||
                        (varDefinition.QualifiedVariable is VariableGroupAttribute && this.DataProviderSDT is VariableGroupAttribute &&
                         (varDefinition.QualifiedVariable as StructureAttribute).IsItem()))
                        continue;

                    yield return varDefinition;
                }
            }
        }

        #endregion

        #region IVariablesGenerator Members

        // The data provider item variable is only added for external nodes that have a data
        // provider SDT item. It uses the same key as its VariableDef attribute.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.External)
            {
                if (this.DataProviderSDTItem != null)
                {
                    yield return CreateSDTVariable(varPart, "DataProviderSdtItem", this.DataProviderSDTItem);
                }
            }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        // Of the five kinds GridType can return, only SDTGrid gets false here.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = this.GridType; // once var to improve performance

            // The inferred For each kind is included because its Load code pages itself with the
            // LoadCount counter against the form's start and count.
            return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered;
        }

        // Search variables need a filters child that is always shown and holds at least one
        // filter.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RequiresSearchVariables()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>(); 
            return filters != null && filters.VisualizationMode == VisualizationModeEnum.Always && !filters.GetChildrenByType<FilterNode>().IsEmpty();
        }

        // A search action is needed whenever filters are shown on demand, even when the filters
        // child holds no filter.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RequiresSearchAction()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
        }
        
        #endregion
    }
}
