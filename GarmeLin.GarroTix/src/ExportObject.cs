/*
 * Produces the generated source text and variable definitions for an export object built from a
 * grid element. ExportObject wraps an IGridElement and decides which grid items can be exported,
 * based on data type, visibility and export flags, then yields those items for printing. Several
 * methods append code fragments to a StringBuilder the caller passes in: a For Each block around
 * fixed data and, when runtime column selection is on, a routine that loads the saved grid
 * configuration, resets the column visibility flags, saves the configuration and clears the flags
 * of hidden columns. Other methods fill name-keyed dictionaries and convert them into
 * VariableDefinition lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Architecture.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.Report;
using IBaseItem = GarmeLin.SELDAZO.Common.Item.IBaseItem;
using IGridItem = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IGridItem;
using IStandardGridItem = GarmeLin.SELDAZO.Common.Item.IStandardGridItem;
using IStructureItem = Artech.Common.Helpers.Structure.IStructureItem;
using INoSkipItem = GarmeLin.SELDAZO.Common.Item.INoSkipItem;
using ILineItem = GarmeLin.SELDAZO.Common.Item.ILineItem;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;
using System.Xml.Linq;

using Attribute = GarmeLin.SELDAZO.Common.CommonElements.CommonAttribute;
using Artech.Common.Collections;

namespace GarmeLin.GarroTix
{
	public class ExportObject : BaseReportObject , IBaseReportHelper
	{
        /// <summary>
        /// Set to true in the constructor and not reassigned in this class; only ParametersHelper
        /// reads it, while ArgumentsHelper takes the flag from the instance's export settings
        /// instead.
        /// </summary>
        private bool _includeInHttpResponse;

        /// <summary>
        /// Prefix for the boolean visibility variable of an attribute column; for example,
        /// attribute CustomerName gives GridColumnVisible_CustomerName.
        /// </summary>
        public const string GridColumnVisiblePrefix = "GridColumnVisible_";
        /// <summary>
        /// Prefix for the boolean visibility variable of a variable column; for example, variable
        /// Total gives GridColumnVisibleVar_Total.
        /// </summary>
        public const string GridColumnVisibleVariablePrefix = "GridColumnVisibleVar_";

        public ExportObject(IGridElement gridElement) : base(gridElement)
		{
            _includeInHttpResponse = true;
		}

		/// <summary>
		/// Generation depends only on whether the grid's modes enable the standard Export action.
		/// </summary>
		public bool ShouldBeGenerated()
		{
            return _gridElement.Modes.GenerateStandardAction("Export");
		}

		public override string GeneratedObjectName
		{
			get { return _gridElement.GeneratedExportObjectName; }
		}

		public override ActivityLogValue ActivityLogValue
		{
			get { return ActivityLogValue.APPEND_JSON; }
		}

		public override ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return ActivityLogDefaultItems.LevelTransaction; }
		}

		public override ActivityLogItemsCollection ActivityLogItemsCollection
		{
			get { return ActivityLogItemsCollection.Empty; }
		}

		public override string ActivityLogClass
		{
			get { return null; }
		}

		public override string UserActivityName
		{
			get
			{
				// A non-empty ExportUserActivityType in the instance template overrides the user
				// activity list of the related transaction.
				if (((GarroTixInstance)((IGarroTixInstanceElement)_gridElement).Instance).Settings.Template.ExportUserActivityType != string.Empty)
				{
					return ((GarroTixInstance)((IGarroTixInstanceElement)_gridElement).Instance).Settings.Template.ExportUserActivityType;
				}
				return ((IGetRelatedTransactionElement)_gridElement).UserActivityList;
			}
		}

		public void AppendStartLoadFixedData(StringBuilder sb)
		{
			if (_gridElement.RelatedFixedData != null)
			{
				// The For Each is opened only when the fixed data has at least one attribute whose
				// type passes CanPutITypedItem; AppendEndLoadFixedData tests the same condition,
				// so the two calls always emit a matched pair or nothing.
				if (this.CanPutAnyITypedItem(((FixedDataElement)_gridElement.RelatedFixedData).Attributes) && ((FixedDataElement)_gridElement.RelatedFixedData).Attributes.Attributes.Count > 0)
				{
	                sb.AppendLine("For Each");
	                // The where clause comes from matching the fixed data parameters against this
	                // object's grid parameters.
	                sb.AppendLine(new FixedDataParametersInGridObject((GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters)_gridElement.RelatedFixedData.FixedDataParameters(), ((BaseReportObjectParameters)this.ParametersHelper).GridObjectParameters).WhereCondition());
	            }
			}
		}

        public void AppendEndLoadFixedData(StringBuilder sb)
        {
            if (_gridElement.RelatedFixedData != null && this.CanPutAnyITypedItem(((FixedDataElement)_gridElement.RelatedFixedData).Attributes) && ((FixedDataElement)_gridElement.RelatedFixedData).Attributes.Attributes.Count > 0)
            {
                // Exit is emitted before EndFor, so the generated loop leaves after its first pass
                // and only one fixed-data record is loaded.
                sb.AppendLine("Exit");
                sb.AppendLine("EndFor");
            }
        }
		
		/// <summary>
		/// Yields the visible AttributeElement entries of the fixed data section, skipping any
		/// other item kind; yields nothing when there is no grid, no fixed data or no attributes.
		/// </summary>
		public IEnumerable<IDataItem> FixedDataAttributesToPrint()
		{
			Artech.Common.Collections.IBaseCollection<IK2BInstanceElement> gridVariables = null;
			if (_gridElement != null && _gridElement.RelatedFixedData != null)
			{
				AttributesInFormSectionElement gridAttributes = ((FixedDataElement)_gridElement.RelatedFixedData).Attributes;
				if (gridAttributes != null)
					gridVariables = gridAttributes.IItems;
			}
			if (gridVariables != null)
			{
				// IItems serves only as a null check; the loop itself walks the Items collection.
				foreach (IGarroTixInstanceElement item in ((AttributesInFormSectionElement)((FixedDataElement)_gridElement.RelatedFixedData).Attributes).Items)
				{
					if (item is AttributeElement)
					{
						if (((AttributeElement)item).Visible)
						{
							yield return item as IDataItem;
						}
					}
				}
			}
			yield break;
		}

        /// <summary>
        /// Counterpart of FixedDataAttributesToPrint that yields the visible
        /// VariableInFormSectionElement entries instead of attributes.
        /// </summary>
        public IEnumerable<IDataItem> FixedDataVariablesToPrint()
        {
            Artech.Common.Collections.IBaseCollection<IK2BInstanceElement> gridVariables = null;
            if (_gridElement != null && _gridElement.RelatedFixedData != null)
            {
                AttributesInFormSectionElement gridAttributes = _gridElement.RelatedFixedData.Attributes;
                if (gridAttributes != null)
                    gridVariables = gridAttributes.IItems;
            }
            if (gridVariables != null)
            {
                foreach (IGarroTixInstanceElement item in ((AttributesInFormSectionElement)_gridElement.RelatedFixedData.Attributes).Items)
                {
                    if (item is VariableInFormSectionElement)
                    {
                        if (((VariableInFormSectionElement)item).Visible)
                        {
                            yield return item as IDataItem;
                        }
                    }
                }
            }
			yield break;
        }
		
		/// <summary>
		/// Only events marked UseInExport become part of the export object.
		/// </summary>
		protected override bool IncludeEvent(EventElement eventElement)
        {
            return eventElement.UseInExport;
        }

		public override Jalnora.SELDAZO.Common.BaseArguments ArgumentsHelper
		{
			get
			{
				// A new arguments object is built on every read, so a change to the instance's
				// IncludeInHttpResponse setting shows up on the next access.
				return new ExportObjectArguments(((IGetParmArgHelper)_gridElement).ParametersHelper, _gridElement.Filter, _gridElement.Orders,
						((GarroTixInstance)((IGarroTixInstanceElement)_gridElement).Instance).Settings.StandardActions.Export.IncludeInHttpResponse);
			}
		}

        public override GarmeLin.SELDAZO.Common.Helpers.Arg_Par.BaseParameters ParametersHelper
        {
            get
            {
                return new ExportObjectParameters(((IGetParmArgHelper)_gridElement).ParametersHelper, _gridElement.Filter, _gridElement.Orders,
						_includeInHttpResponse);
            }
        }

		public string GeneratedExportObjectName
		{
			get { return _gridElement.GeneratedExportObjectName; }
		}

		public Procedure ExportLayoutProcedure
		{
			get { return (Procedure)_gridElement.Modes.ExportLayout; }
		}

		public string ExportTitle
		{
			get { return ((IK2BESComponent)_gridElement).Description; }
		}

		/// <summary>
		/// Only character, varchar, numeric, date, boolean, datetime and longvarchar items can be
		/// exported; any other type is rejected.
		/// </summary>
		protected override bool CanPutITypedItem(IBaseItem typedItem)
		{
			if (typedItem.GetTypeInfo().Type == eDBType.CHARACTER ||
					typedItem.GetTypeInfo().Type == eDBType.VARCHAR ||
					typedItem.GetTypeInfo().Type == eDBType.NUMERIC ||
					typedItem.GetTypeInfo().Type == eDBType.DATE ||
					typedItem.GetTypeInfo().Type == eDBType.BOOLEAN ||
					typedItem.GetTypeInfo().Type == eDBType.DATETIME ||
					typedItem.GetTypeInfo().Type == eDBType.LONGVARCHAR)
			{
				return true;
			}
			return false;
		}

		protected override bool CanPutITypedItem(IStandardGridItem gridItem)
		{
            // A grid item must pass all three checks: visible, used in export and of a supported
            // type.
            return (gridItem.GetVisible()) && gridItem.IsUsedInExport() && this.CanPutITypedItem(gridItem as IBaseItem);
		}

		protected override bool CanPutAnyITypedItem(AttributesElement attributesElement)
		{
			foreach (IStandardGridItem gridAttribute in attributesElement.Items)
			{
                if (this.CanPutITypedItem(gridAttribute) && gridAttribute.IsUsedInExport())
				{
					return true;
				}
			}
            return false;
		}

        protected override bool CanPutAnyITypedItem(AttributesInFormSectionElement attributesElement)
        {
            // Unlike the AttributesElement overload, this one checks only the data type and
            // ignores visibility and export flags.
            foreach (INoSkipItem gridAttribute in attributesElement.GetIItems())
            {
                if (this.CanPutITypedItem(gridAttribute as IBaseItem))
                {
                    return true;
                }
            }
            return false;
        }

        public bool GenerateForEach()
        {
            return true;
        }

        public IEnumerable<IDataItem> ItemsToPrint()
        {
			// Filters the component's items through the grid-item overload of CanPutITypedItem, so
			// hidden, non-exported or unsupported columns are never printed.
			foreach (IStandardGridItem item in ((IK2BESComponent)_gridElement).IItems)
			{
				if (this.CanPutITypedItem(item))
				{
					yield return item as IDataItem;
				}
			}
		}

		/// <summary>
		/// The export needs no extra code around each loaded data item, so this appends nothing.
		/// </summary>
		public void AppendStartLoadDataItemCode(StringBuilder sb)
		{
		}

		public void AppendEndLoadDataItemCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// A null return means the generated load adds no row filter condition.
		/// </summary>
		public string GetLoadRowCondition()
		{
			return null;
		}

		/// <summary>
		/// Adds the grid configuration variables and, only when runtime column selection is in
		/// effect, one boolean flag per column that is visible, used in export and allows runtime
		/// selection. These are the same names AppendHideShowColumnsCode assigns.
		/// </summary>
		public void AddRunTimeColumnSelectionVariables(List<VariableDefinition> variableDefinitions)
        {
            Dictionary<string, string> variables = new Dictionary<string, string>();
            // Entries are keyed by variable name, so a column that appears twice still yields only
            // one definition.
            this.IGridElement.Attributes.DefineGridConfigurationVariables(variables, false, false);
            if (this.IGridElement.Attributes.GetEffectiveAllowRunTimeColumnSelection())
            {
                foreach (AttributeElement att in this.IGridElement.Attributes.Attributes)
                {
                    if (att.UseInExport && att.AllowRuntimeColumnSelection && att.Visible)
                    {
                        Helper.AddVariable(variables, GetIsVisibleAttributeVariableName(att), Variables.Basic(GetIsVisibleAttributeVariableName(att), null, eDBType.BOOLEAN));
                    }
                }
                foreach (VariableElement var in this.IGridElement.Attributes.Variables)
                {
                    if (var.UseInExport && var.Visible && var.AllowRuntimeColumnSelection)
                    {
                        Helper.AddVariable(variables, GetIsVisibleVariableVariableName(var), Variables.Basic(GetIsVisibleVariableVariableName(var), string.Empty, eDBType.BOOLEAN));
                    }
                }
            }
            variableDefinitions.AddRange(VariableDefinitionHelper.ConvertDefinitionDictionaryToVariableDefinition(variables));
        }

        /// <summary>
        /// Adds definitions for the component's own variables; when there are none, an empty list
        /// is appended.
        /// </summary>
        public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
        {
            Dictionary<string, string> variables = new Dictionary<string, string>();
            if (((IK2BESComponent)_gridElement).Variables != null)
                ((IK2BESComponent)_gridElement).Variables.DefineVariables(variables);
            variableDefinitions.AddRange(VariableDefinitionHelper.ConvertDefinitionDictionaryToVariableDefinition(variables));
        }

		/// <summary>
		/// Fixed data parameters are appended to the list directly, before the fixed data
		/// attributes, which go through the dictionary and conversion step.
		/// </summary>
		public void DefineFixedDataVariables(List<VariableDefinition> variableDefinitions, KBModel model)
		{
			if (_gridElement.RelatedFixedData != null)
            {
                Dictionary<string, string> variables = new Dictionary<string, string>();
                _gridElement.RelatedFixedData.FixedDataParameters().DefineVariables(variableDefinitions, model);
                _gridElement.RelatedFixedData.Attributes.DefineVariables(variables);
                variableDefinitions.AddRange(VariableDefinitionHelper.ConvertDefinitionDictionaryToVariableDefinition(variables));
            }
		}

        private string GetIsVisibleAttributeVariableName(AttributeElement att)
        {
            return string.Format("{0}{1}", GridColumnVisiblePrefix, att.AttributeName);
        }

        private string GetIsVisibleVariableVariableName(VariableElement var)
        {
            return string.Format("{0}{1}", GridColumnVisibleVariablePrefix, var.Name);
        }

        private string GetGridId()
        {
            return this.IGridElement.Attributes.GridName;
        }

        public void AppendLoadAvailableColumnsCode(StringBuilder sb)
        {
            if (this.IGridElement.Attributes != null)
            {
                sb.AppendLine(this.IGridElement.Attributes.LoadAvailableColumns());
            }
        }

        /// <summary>
        /// Emits code that reads the user's saved column configuration, sets every exported
        /// hideable column's visibility flag to true, saves the configuration again, then loops
        /// over the columns and sets a flag to False for each column whose ShowAttribute is False.
        /// </summary>
        public void AppendHideShowColumnsCode(StringBuilder sb)
        {
            if (this.IGridElement.Attributes == null)
            {
                return;
            }
            string tableName;
            if (this.IGridElement is WorkWithElement)
            {
                tableName = ((WorkWithElement) this.IGridElement).QualifiedName;
            }
            else if (this.IGridElement is SubWorkWithElement)
            {
                tableName = ((SubWorkWithElement) this.IGridElement).QualifiedName;
            }
            else
            {
                // For other element kinds the table name stays null, which string.Concat writes as
                // an empty string, so the generated call receives !"".
                tableName = null;
            }
            IEnumerable<CommonAttribute> att;
            IEnumerable<CommonVariable> var;
            ((CommonAttributes) this.IGridElement.Attributes).GetHideableColumns(out att, out var);
            if (this.IGridElement.Attributes.GetEffectiveAllowRunTimeColumnSelection())
            {
                sb.AppendLine("Do 'LoadAvailableColumns'");
                // For a table Customer and grid Grid1 this emits
                // K2BLoadGridConfiguration.Call(!"Customer",!"Grid1",&GridConfiguration).
                sb.AppendLine(string.Concat("K2BLoadGridConfiguration.Call(!\"", tableName, "\",!\"", this.GetGridId(), "\",&GridConfiguration)"));
                sb.AppendLine("&GridColumns = &GridConfiguration.GridColumns");
                
                // Holds the Case branches while the flag resets are written to sb; the branches
                // are added later inside the Do Case so that the resets come first in the
                // generated code.
                var generated = new StringBuilder();
                foreach (AttributeElement a in att)
                {
                    if (a.UseInExport)
                    {
						// For an attribute CustomerName this emits &GridColumnVisible_CustomerName
						// = true, plus a branch that sets it to False when the column's
						// AttributeName equals CustomerName.
						sb.AppendLine(string.Concat("&", this.GetIsVisibleAttributeVariableName(a), " = true"));
	                    generated.AppendLine(string.Concat("Case &GridColumn.AttributeName = !\"", a.AttributeName, "\""));
	                    generated.AppendLine(string.Concat("&", this.GetIsVisibleAttributeVariableName(a), " = False"));
                    }
                }
                foreach (VariableElement v in var)
                {
                    if (v.UseInExport)
                    {
                        sb.AppendLine(string.Concat("&", this.GetIsVisibleVariableVariableName(v), " = true"));
	                    // Variable columns are matched by their name with a leading ampersand, for
	                    // example &Total, which keeps them apart from an attribute of the same
	                    // name.
	                    generated.AppendLine(string.Concat("Case &GridColumn.AttributeName = !\"&", v.Name, "\""));
	                    generated.AppendLine(string.Concat("&", this.GetIsVisibleVariableVariableName(v), " = False"));
                    }
                }
                // The configuration is saved before the loop, using the last argument false, and
                // &GridColumns is then read again from it so the loop walks the saved columns.
                sb.AppendLine(string.Concat("K2BSaveGridConfiguration.Call(!\"", tableName, "\",!\"", this.GetGridId(), "\", &GridConfiguration, false)"));
                sb.AppendLine("&GridColumns = &GridConfiguration.GridColumns");
                sb.AppendLine("For &GridColumn in &GridColumns");
                sb.AppendLine("If &GridColumn.ShowAttribute = False");
                sb.AppendLine("Do Case");
                // The collected branches go here, so each column whose ShowAttribute is False
                // clears its matching visibility flag.
                sb.AppendLine(generated.ToString());
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
            }
        }
	}
}
