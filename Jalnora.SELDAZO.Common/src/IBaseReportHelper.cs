/*
 * Declares the hooks a report helper implements. The Append* methods add code fragments to a
 * caller-owned StringBuilder, mostly in Begin/End or Start/End pairs around user start, refresh,
 * grid load, each data item and fixed data. Other members supply the items to print, a row
 * condition, generation flags, the generated object's name, layout procedure and title, and add
 * entries to caller-supplied variable lists.
 */
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.Utils;
using Task = System.Threading.Tasks.Task;

namespace Jalnora.SELDAZO.Common
{
    public interface IBaseReportHelper
    {
		/*UserStart*/
		void AppendUserStartBeginCode(StringBuilder sb);
        void AppendUserStartEndCode(StringBuilder sb);
        void AppendUserRefreshBeginCode(StringBuilder sb);
        void AppendUserRefreshEndCode(StringBuilder sb);
        void AppendUserGridLoadBeginCode(StringBuilder sb);
        void AppendUserGridLoadEndCode(StringBuilder sb);
        void AppendUserAllSubroutines(StringBuilder sb);
        /// <summary>
        /// Row items come from here; fixed data is split into attributes and variables, returned by
        /// separate members.
        /// </summary>
        IEnumerable<IDataItem> ItemsToPrint();
        bool GenerateForEach();
        string GetLoadRowCondition();
        void AppendStartLoadDataItemCode(StringBuilder sb);
        void AppendEndLoadDataItemCode(StringBuilder sb);
        void AppendHideShowColumnsCode(StringBuilder sb);
        void AppendLoadAvailableColumnsCode(StringBuilder sb);
        bool ShouldBeGenerated { get; }
        string GeneratedObjectName { get; }
        Procedure LayoutProcedure { get; }
        string ReportTitle { get; }
        /// <summary>
        /// This method, DefineFixedDataVariables, DefineAdditionalVariables and
        /// AddGridConfigurationVariable return void and work by adding to the caller's list; only
        /// DefineFixedDataVariables also receives a KBModel.
        /// </summary>
        void AddRunTimeColumnSelectionVariables(List<VariableDefinition> variableDefinitions);
        void AppendStartLoadFixedData(StringBuilder sb);
        void AppendEndLoadFixedData(StringBuilder sb);
        IEnumerable<IDataItem> FixedDataAttributesToPrint();
        IEnumerable<IDataItem> FixedDataVariablesToPrint();
        void DefineFixedDataVariables(List<VariableDefinition> variableDefinitions, KBModel model);
        void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions);
        void AddGridConfigurationVariable(List<VariableDefinition> variables);
    }
}
