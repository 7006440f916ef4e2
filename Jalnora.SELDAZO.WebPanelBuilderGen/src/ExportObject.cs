/*
 * Supplies the report builder with what an exported grid contains: the columns to print, report
 * metadata taken from the grid's base transaction, and, when runtime column selection applies, the
 * variables and code that hide columns the user switched off. Most hook methods of the report
 * interface are empty or return null, because an export adds no user code and no fixed data.
 * Column visibility flows through one Boolean variable per exported column.
 * AddRunTimeColumnSelectionVariables declares these and AppendHideShowColumnsCode sets them; both
 * filter by UseInExport and use the same name prefixes, so the two must change together.
 * Subclasses override the object name, layout, generation flag and column filter.
 */
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    /// <summary>
    /// This class generates an object that exports all the grid records to Excel
    /// </summary>
    public class ExportObject : IBaseReportHelper
    {

        /// <summary>
        /// These prefixes are joined to a column's FieldName to form its visibility variable. An
        /// attribute column with FieldName CustomerName gets GridColumnVisible_CustomerName, and a
        /// variable column with FieldName Total gets GridColumnVisibleVar_Total. The separate
        /// prefixes keep an attribute and a variable with the same field name from colliding.
        /// </summary>
        public const string GridColumnVisiblePrefix = "GridColumnVisible_";
        public const string GridColumnVisibleVariablePrefix = "GridColumnVisibleVar_";

        private string GetIsVisibleAttributeVariableName(AttributeNode att)
        {
            return string.Format("{0}{1}", GridColumnVisiblePrefix, att.FieldName);
        }
        private string GetIsVisibleVariableVariableName(VariableNode var)
        {
            return string.Format("{0}{1}", GridColumnVisibleVariablePrefix, var.FieldName);
        }

        #region Implementation

        /// <summary>
        /// Creates a new <see cref="ExportObject"/>.
        /// </summary>
        /// <param name="gridNode">Grid info</param>
        public ExportObject(GridNode gridNode)
        {
            _gridNode = gridNode;
        }

        /// <summary>
        /// The grid being exported, shared with subclasses, which read their own object name,
        /// layout and flags from it.
        /// </summary>
        protected GridNode _gridNode;
        
        /// <summary>
        /// Follows only the grid's Export flag; subclasses override it with their own flag.
        /// </summary>
        public virtual bool ShouldBeGenerated => _gridNode.Export;

        public virtual string GeneratedObjectName
        {
            get { return _gridNode.GeneratedExportObjectName; }
        }

        public virtual Procedure LayoutProcedure => _gridNode.ExportLayoutProcedure;
        #endregion

        #region IExport Interface Implementation

        public string ReportTitle => _gridNode.Title;
        /// <summary>
        /// EntityName, TransactionName and UserActivity are null when the grid has no base
        /// transaction. Otherwise they come from that transaction's name or from its
        /// entity-security and list-activity properties.
        /// </summary>
        public string EntityName => _gridNode.GetBaseTrn() != null ? Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(_gridNode.GetBaseTrn()) : null;
        public string TransactionName => _gridNode.GetBaseTrn() != null ? _gridNode.GetBaseTrn().Name : null;
        public string StandardActivityType => "List";
        public string UserActivity => _gridNode.GetBaseTrn() == null ? null : Jalnora.SELDAZO.Common.PropertyDefinitions.ListUserActivityProperty.Instance.GetValue(_gridNode.GetBaseTrn());


        /// <summary>
        /// The report interface requires these hooks; an export injects no user code at any of
        /// them, so they emit nothing.
        /// </summary>
        public void AppendUserGridLoadBeginCode(StringBuilder sb){}
        public void AppendUserGridLoadEndCode(StringBuilder sb){}
        public void AppendUserRefreshBeginCode(StringBuilder sb){}
        public void AppendUserRefreshEndCode(StringBuilder sb){}
        public void AppendUserStartBeginCode(StringBuilder sb){}

        public void AppendUserStartEndCode(StringBuilder sb){}

        /// <summary>
        /// Walks the grid's column children in order and yields an attribute or variable column
        /// only when it is both Visible and marked UseInExport. Because &amp;&amp; binds tighter
        /// than ||, each pair of tests applies to its own node type, and any other child type is
        /// skipped. Example: columns A (visible, export), B (hidden, export) and &amp;V (visible,
        /// export) yield A, then &amp;V.
        /// </summary>
        public virtual IEnumerable<IDataItem> ItemsToPrint()
        {
            foreach (BaseDesignerNode child in _gridNode.GetChildByType<GridColumnsNode>().Children)
            {
                if (child is AttributeNode && (child as AttributeNode).Visible
                            && (child as AttributeNode).UseInExport
                            || child is VariableNode && (child as VariableNode).Visible
                            && (child as VariableNode).UseInExport)
                {
                    yield return child as IDataItem;
                }
            }
        }
        /// <summary>
        /// Export is offered only for grids with a base table or an inferred For Each
        /// (GridNode.IsExportSupported), so the rows are always read with a For Each, and no
        /// condition filters them (as in the pattern's export object, part 009).
        /// </summary>
        public bool GenerateForEach() => true;
        public string GetLoadRowCondition() => null;
        public void AppendStartLoadDataItemCode(StringBuilder sb){}
        public void AppendEndLoadDataItemCode(StringBuilder sb){}
        public void AppendUserAllSubroutines(StringBuilder sb){}

        /// <summary>
        /// Emits the code, run at export time, that turns off the visibility variable of each
        /// column the grid user hid. The emitted order is: run LoadAvailableColumns, load the
        /// stored configuration for this object and grid, set every exported column's variable to
        /// true, save the configuration, then loop its columns. For each column whose ShowAttribute
        /// is False, a Do Case sets the matching variable to False. Nothing is emitted unless
        /// runtime column selection is allowed and the grid reports that it should be generated.
        /// </summary>
        public void AppendHideShowColumnsCode(StringBuilder sb)
        {
            IEnumerable<AttributeNode> attributeNodes;
            IEnumerable<VariableNode> variableNodes;
            IEnumerable<SDTVariableNode> sDTVariableNodes;
            if (_gridNode.GetAllowRuntimeColumnSelectionValue() &&
                _gridNode.ShouldGenerateRuntimeColumnSelection(out attributeNodes, out variableNodes, out sDTVariableNodes))
            {
                string objectFullName = _gridNode.KBObject.QualifiedNameString;
                WebFormNode anyNode = _gridNode.RootNode;

                //Initialize configuration object with the GridConfiguration if any other column was hidden by the grid user
                sb.AppendLine("Do 'LoadAvailableColumns'");
                sb.AppendLine("SELDAZOLoadGridConfiguration.Call( !\"" + objectFullName + "\", !\"" + _gridNode.InternalName + "\", &" + anyNode.GetVariableNameFromId("GridConfiguration") + ")");
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                // Case branches are collected here and emitted later inside the Do Case, while the
                // true assignments go straight into sb ahead of the save call.
                StringBuilder innerCaseCodeSb = new StringBuilder();
                foreach (AttributeNode att in attributeNodes)
                {
                    if (att.UseInExport)
                    {
                        //Make generated variable visible just in case
                        sb.AppendLine("&" + GetIsVisibleAttributeVariableName(att) + " = true");
                        // Attribute columns match a configuration entry by InternalName, while
                        // their variable is named from FieldName. An attribute with InternalName
                        // CustomerName gets a branch testing AttributeName = "CustomerName".
                        innerCaseCodeSb.AppendLine("Case &" + anyNode.GetVariableNameFromId("GridColumn") + ".AttributeName =!\"" + att.InternalName + "\"");
                        innerCaseCodeSb.AppendLine("&" + GetIsVisibleAttributeVariableName(att) + " = False");
                    }
                }
                foreach (VariableNode var in variableNodes)
                {
                    if (var.UseInExport)
                    {
                        sb.AppendLine("&" + GetIsVisibleVariableVariableName(var) + " = true");
                        // Variable columns are stored in the configuration with a leading &, so a
                        // variable with InternalName Total matches AttributeName "&Total".
                        innerCaseCodeSb.AppendLine("Case &" + anyNode.GetVariableNameFromId("GridColumn") + ".AttributeName =!\"&" + var.InternalName + "\"");
                        innerCaseCodeSb.AppendLine("&" + GetIsVisibleVariableVariableName(var) + " = False");
                    }
                }
                sb.AppendLine("SELDAZOSaveGridConfiguration.Call(\"" + objectFullName + "\",\"" + _gridNode.InternalName + "\",&" + anyNode.GetVariableNameFromId("GridConfiguration") + ", false)");
                // Only columns the saved configuration marks with ShowAttribute False enter the Do
                // Case, so columns left shown keep the true set above.
                sb.AppendLine("For &" + anyNode.GetVariableNameFromId("GridColumn") + " in &" + anyNode.GetVariableNameFromId("GridConfiguration") + ".GridColumns");
                sb.AppendLine("If &" + anyNode.GetVariableNameFromId("GridColumn") + ".ShowAttribute = False");
                sb.AppendLine("Do Case");
                sb.AppendLine(innerCaseCodeSb.ToString());
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// The grid node builds the whole block; this method only appends it with a trailing
        /// newline.
        /// </summary>
        public void AppendLoadAvailableColumnsCode(StringBuilder sb)
        {
            sb.AppendLine(_gridNode.GenerateLoadAvailableColumns());
        }

        /// <summary>
        /// Declares the GridConfiguration variable when columns can be reordered at runtime
        /// (effective value not Fixed) or when runtime column selection is generated. Since
        /// &amp;&amp; binds before ||, the selection check matters only when reordering is Fixed.
        /// The hide/show code uses this variable whenever selection applies, and the second
        /// condition makes sure it is declared in that case.
        /// </summary>
        public void AddGridConfigurationVariable(List<VariableDefinition> variables)
        {
            IEnumerable<AttributeNode> attributeNodes;
            IEnumerable<VariableNode> variableNodes;
            IEnumerable<SDTVariableNode> sDTVariableNodes;
            if (_gridNode.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.Fixed || 
                _gridNode.GetAllowRuntimeColumnSelectionValue() && _gridNode.ShouldGenerateRuntimeColumnSelection(out attributeNodes, out variableNodes, out sDTVariableNodes))
            {
                WebFormNode anyNode = _gridNode.RootNode;
                variables.Add(new VariableDefinition(anyNode.GetVariableNameFromId("GridConfiguration"), "SELDAZOGridConfiguration"));
            }
        }

        /// <summary>
        /// Declares the collection and item variables that the emitted For loop uses, plus one
        /// Boolean per exported attribute or variable column, under the same condition as
        /// AppendHideShowColumnsCode. The SDT variable nodes from the out parameter are not used,
        /// so SDT columns get no visibility variable here.
        /// </summary>
        public void AddRunTimeColumnSelectionVariables(List<VariableDefinition> variableDefinitions)
        {
            IEnumerable<AttributeNode> attributeNodes;
            IEnumerable<VariableNode> variableNodes;
            IEnumerable<SDTVariableNode> sDTVariableNodes;
            if (_gridNode.GetAllowRuntimeColumnSelectionValue() &&
                _gridNode.ShouldGenerateRuntimeColumnSelection(out attributeNodes, out variableNodes, out sDTVariableNodes))
            {
                WebFormNode anyNode = _gridNode.RootNode;

                //Columns of the SELDAZOGridConfiguration
                variableDefinitions.Add(new VariableDefinition(anyNode.GetVariableNameFromId("GridColumns"), "SELDAZOGridColumns"));
                //Column of the SELDAZOGridConfiguration
                variableDefinitions.Add(new VariableDefinition(anyNode.GetVariableNameFromId("GridColumn"), "SELDAZOGridColumns.SELDAZOGridColumnsItem"));
                
                //One Variable for each Attribute to know if the Attribute is visible or NOT
                foreach (AttributeNode att in attributeNodes)
                {
                    if (att.UseInExport)
                    {
                        variableDefinitions.Add(new VariableDefinition(GetIsVisibleAttributeVariableName(att), eDBType.BOOLEAN));
                    }
                }

                foreach (VariableNode var in variableNodes)
                {
                    if (var.UseInExport)
                    {
                        variableDefinitions.Add(new VariableDefinition(GetIsVisibleVariableVariableName(var), eDBType.BOOLEAN));
                    }
                }
            }
        }


        public void AppendStartLoadFixedData(StringBuilder sb)
        {
            //We don't need to add anything in this case.
        }

        public void AppendEndLoadFixedData(StringBuilder sb)
        {
            //We don't need to add anything in this case.
        }

        /// <summary>
        /// No fixed data in this case.
        /// </summary>
        public IEnumerable<IDataItem> FixedDataAttributesToPrint()
        {
            // Returns null rather than an empty sequence, as does FixedDataVariablesToPrint, so
            // callers must handle null for both fixed-data lists.
            return null;
        }

        public IEnumerable<IDataItem> FixedDataVariablesToPrint()
        {
            return null;
        }

        public void DefineFixedDataVariables(List<VariableDefinition> variableDefinitions, KBModel model)
        {
            //We don't need to add anything in this case.
        }
        public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
        {
            //We don't need to add anything in this case.
        }

        #endregion
    }
}
