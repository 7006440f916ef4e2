/*
 * Generates the rules, variable definitions and event code of a procedure that walks a grid's
 * items to produce a report, export or CSV import/export. Subclasses fill in the many empty
 * virtual hooks. GetSource calls these hooks in a fixed order: user subroutine calls,
 * initialization, a column titles row, a main for-each with one assignment per column, then
 * completion and subroutines. When column order applies, each column's code becomes one Case
 * branch inside a For over &SelectedColumnOrder. When runtime visibility applies, that code is
 * wrapped in an If on the column's visibility variable. GetVariablesDefinition and
 * ObjectParameters gather what the generated object needs from the grid, its filters and the
 * subclass.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.GXplorer.Common;
using LanviRa.Utils;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using static LanviRa.Utils.ObjectParts.Rules;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using static Jalnora.SELDAZO.Common.Helpers.Helpers;

namespace Jalnora.SELDAZO.Common.Report
{
	public abstract class CollectionProcessingObject : ProcedureLayoutBase
	{
		/// <summary>
		/// Prefix of the description variables that FilterVariables declares for single-value
		/// filters; for example, a filter named Country gets the variable Filter_Country.
		/// </summary>
		protected const string FilterEnumeratedVariablePrefix = "Filter_";
		/// <summary>
		/// Visibility variable prefix for attribute columns; GetIsVisibleAttributeVariableName
		/// chooses between this prefix and the next one by IDataItem.IsVariable.
		/// </summary>
		protected const string GridColumnVisiblePrefix = "GridColumnVisible_";
		protected const string GridColumnVisibleVariablePrefix = "GridColumnVisibleVar_";

		public readonly IBaseReportHelper BaseReportHelper;
		protected readonly IGrid Grid;
		protected readonly KBModel Model;
		/// <summary>
		/// Created lazily by the Security property and cached here.
		/// </summary>
		private ISecurity security;
		public abstract ReportTypes Id { get; }

		protected abstract bool SettingsSayColumnOrderShouldBeConsidered();

		/// <summary>
		/// Built on first read from the grid and the generated object name, then reused by
		/// CallSecurityProcedure and SecurityCondition.
		/// </summary>
		public ISecurity Security => security ?? (security = new ReportSecurity(Grid, BaseReportHelper.GeneratedObjectName));

		public CollectionProcessingObject(IGrid grid, IBaseReportHelper exportHelper, KBModel model) : base(exportHelper.LayoutProcedure)
		{
			Grid = grid;
			BaseReportHelper = exportHelper;
			Model = model;
		}

		public virtual bool ShouldBeGenerated => true;
		public virtual bool IncludeParametersRequiredByGrid => true;

		public virtual IEnumerable<(VariableDefinition VariableDefinition, bool Reverse)> CallerObjectVariables => Enumerable.Empty<(VariableDefinition, bool)>();

		public virtual string CallerObjectEventCode() => null;

		public virtual bool ShouldConsiderColumnVisibility => true;

		/// <summary>
		/// Both conditions must hold: the grid's effective runtime reorder setting is not No, and
		/// the subclass settings ask for the order.
		/// </summary>
		public virtual bool ShouldConsiderColumnOrder()
		{
			return Grid.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.No &&
				   SettingsSayColumnOrderShouldBeConsidered();
		}

		public virtual bool ColumnTitlesRow => true;

		public virtual void InitializationCode(StringBuilder sb) { }
		public virtual void AfterInitializationCode(StringBuilder sb) { }
		public virtual void CompletionCode(StringBuilder sb) { }

		public virtual void AddSubroutines(StringBuilder sb) { }

		public virtual void BeforeColumnTitles(StringBuilder sb) { }
		public virtual void AfterColumnTitles(StringBuilder sb) { }

		public virtual void ColumnTitle(IDataItem item, StringBuilder sb) { }

		public virtual void BeforeMainForEach(StringBuilder sb) { }
		public virtual void StartMainForEach(StringBuilder sb, KBModel model) { }
		public virtual void EndMainForEach(StringBuilder sb) { }
		public virtual void AfterMainForEach(StringBuilder sb) { }

		public virtual void BeforeRow(StringBuilder sb) { }
		public virtual void AfterRow(StringBuilder sb) { }

		public virtual void BeforeGridColumn(IDataItem item, StringBuilder sb) { }
		public virtual void ColumnValue(IDataItem item, StringBuilder sb) { }
		public virtual void AfterGridColumn(IDataItem item, StringBuilder sb) { }

		public virtual IEnumerable<VariableDefinition> ImplementationVariablesDefinition => Enumerable.Empty<VariableDefinition>();

		public override IEnumerable<VariableDefinition> GetVariablesDefinition()
		{
			// Starts from the base layout variables, then appends implementation, grid, column
			// configuration, context and fixed-data variables in that order.
			List<VariableDefinition> result = new List<VariableDefinition>(base.GetVariablesDefinition());

			result.AddRange(ImplementationVariablesDefinition);
			// Subclasses that set IncludeParametersRequiredByGrid to false get none of the filter,
			// order, parameter or grid view variables, matching what ObjectParameters leaves out
			// of parm.
			if (IncludeParametersRequiredByGrid)
			{
				result.AddRange(FilterVariables());
				if (Grid.HasOrders)
				{
					Grid.DefineOrderVariables(result);
				}
				Grid.DefineParameters(result, Model);
				Grid.DefineGridViewVariables(result);
				result.AddRange(FilterHelper.DefineFiltersForReports(Grid.Filters, Model));
			}

			// The grid configuration variable is needed by visibility and by order alike, so it is
			// added once when either applies; the specific variables follow per feature.
			if (ShouldConsiderColumnVisibility || ShouldConsiderColumnOrder())
			{
				BaseReportHelper.AddGridConfigurationVariable(result);
				if (ShouldConsiderColumnVisibility)
				{
					BaseReportHelper.AddRunTimeColumnSelectionVariables(result);
				}

				if (ShouldConsiderColumnOrder())
				{
					GridExtensionsHelper.AddSelectedColumnOrderVariable(result, Model);
				}
			}

			result.AddRange(base.GetVariablesDefinition());

			result.AddRange(VariableDefinitionHelper.DefineContextVariables(Model));
			BaseReportHelper.DefineFixedDataVariables(result, Model);
			BaseReportHelper.DefineAdditionalVariables(result);

			return result;
		}

		public static class Variables
		{
			/// <summary>
			/// A method, unlike the other definitions, because the GeneXus Url domain has to be
			/// looked up in the given model.
			/// </summary>
			public static VariableDefinition Uri(KBModel model) =>
				new VariableDefinition("Uri", Domain.Get(model, new QualifiedName("GeneXus", "Url")));

			public static readonly VariableDefinition Window = new VariableDefinition("Window", FieldDefinition.DataTypes.VarChar);
			public static readonly VariableDefinition FileType = new VariableDefinition("File", FieldDefinition.DataTypes.Blob);
			public static readonly VariableDefinition InputFile = new VariableDefinition("InFile", eDBType.VARCHAR, 2048);
			public static readonly VariableDefinition OutFileName = new VariableDefinition("OutFile", eDBType.VARCHAR, 2048);

			public static readonly VariableDefinition RecordCount = new VariableDefinition("RecordCount", FieldDefinition.DataTypes.Numeric, 12, 0);
			public static readonly VariableDefinition ErrorCount = new VariableDefinition("ErrorCount", FieldDefinition.DataTypes.Numeric, 12, 0);
			public static readonly VariableDefinition TmpNumericVar = new VariableDefinition("TmpNumericVar", FieldDefinition.DataTypes.Numeric, 12, 3);
			public static readonly VariableDefinition TmpStringVar = new VariableDefinition("TmpStringVar", eDBType.VARCHAR, 256);
			public static readonly VariableDefinition ErrorMessage = new VariableDefinition("ErrorMessage", eDBType.VARCHAR, 512);
			public static readonly VariableDefinition Guid = new VariableDefinition("Guid", eDBType.GUID);

			public static class CSV
			{
				/// <summary>
				/// Typed by SDT name rather than by a database type.
				/// </summary>
				public static readonly VariableDefinition ImportParameters = new VariableDefinition("K2BT_CSVImportParameters") { SdtType = "K2BT_CSVImportParameters" };
				public static readonly VariableDefinition FieldDelimiter = new VariableDefinition("FieldDelimiter", eDBType.VARCHAR, 1);
				public static readonly VariableDefinition DateFormat = new VariableDefinition("DateFormat", eDBType.VARCHAR, 3);
				public static readonly VariableDefinition DateSeparator = new VariableDefinition("DateSeparator", eDBType.VARCHAR, 1);
				public static readonly VariableDefinition TimeSeparator = new VariableDefinition("TimeSeparator", eDBType.VARCHAR, 1);
				public static readonly VariableDefinition StringDelimiter = new VariableDefinition("StringDelimiter", eDBType.VARCHAR, 1);
				public static readonly VariableDefinition StringDelimiterReplacement = new VariableDefinition("StringDelimiterReplacement", eDBType.VARCHAR, 1);
				public static readonly VariableDefinition Encoding = new VariableDefinition("Encoding", eDBType.VARCHAR, 1);
				public static readonly VariableDefinition DateTimeFormat = new VariableDefinition("DateTimeFormat", eDBType.VARCHAR, 1);
			}
		}

		public string GetVariables()
		{
			// Serializes the collected definitions into the text form the generated object stores.
			return VariableDefinitionHelper.ConvertVariableDefinitionToDKTString(GetVariablesDefinition());
		}

		public virtual string GetSource()
		{
			// A null result tells the caller there is no source to write for this implementation.
			if (!ShouldBeGenerated)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();

			// Subroutine names are passed with their quotes, the same way they appear in the
			// generated code.
			CallUserDefinedSubroutine(sb, "'BeforeInitialization'");

			BaseReportHelper.AppendUserStartBeginCode(sb);
			Jalnora.SELDAZO.Common.Helpers.Helpers.ContextHelper.ContextLoadCode(sb, Model);
			// The saved column order is loaded before the subclass initialization, so any later
			// code can already read &SelectedColumnOrder.
			AppendGridColumnOrderInitialization(sb);
			InitializationCode(sb);

			CallUserDefinedSubroutine(sb, "'AfterInitialization'");
			AfterInitializationCode(sb);

			CallUserDefinedSubroutine(sb, "'BeforeGridTitles'");
			{
				// When no item passes ValidItem, the titles, the main for-each and all row code
				// are left out, and only the after-grid and subroutine parts are emitted.
				if (AnyValidItemInCollection(BaseReportHelper.ItemsToPrint()))
				{
					if (ColumnTitlesRow)
					{
						BeforeColumnTitles(sb);
						if (ShouldConsiderColumnOrder())
						{
							// Opens the order loop. Each valid item below becomes one Case branch,
							// so titles come out in the saved order rather than in collection
							// order. The loop is closed after the foreach.
							sb.AppendLine("For &SelectedColumnOrderItem in &SelectedColumnOrder");
							sb.AppendLine("Do Case");
						}

						foreach (IDataItem item in BaseReportHelper.ItemsToPrint())
						{
							if (ValidItem(item.GetTypeInfo()))
							{
								if (ShouldConsiderColumnOrder())
								{
									// The key is "columnType:name", the same text that
									// AppendGridColumnOrderInitialization adds to
									// &SelectedColumnOrder. A column of type T named N matches the
									// element "T:N".
									sb.AppendLine($"Case &SelectedColumnOrderItem = !\"{(item as IStandardGridDataColumn).GetColumnType()}:{(item as IStandardGridDataColumn).GetName()}\"");
								}

								// Only items with runtime column selection get the If; other
								// columns are written unconditionally.
								var columnVisibilityConditionEnabled = ShouldConsiderColumnVisibility && item.GetHasRunTimeColumnSelection();
								if (columnVisibilityConditionEnabled)
								{
									sb.AppendLine($"If &{GetIsVisibleAttributeVariableName(item)} = true");
								}

								ColumnTitle(item, sb);

								if (columnVisibilityConditionEnabled)
								{
									sb.AppendLine("EndIf");
								}
							}
						}

						if (ShouldConsiderColumnOrder())
						{
							sb.AppendLine("EndCase");
							sb.AppendLine("EndFor");
						}

						AfterColumnTitles(sb);
					}

					BeforeMainForEach(sb);
					StartMainForEach(sb, Model);
					BeforeRow(sb);

					// From here to AfterRow, the code runs once per record inside the main
					// for-each.
					CallUserDefinedSubroutine(sb, "'BeforeGridRow'");
					BaseReportHelper.AppendUserGridLoadBeginCode(sb);
					if (ShouldConsiderColumnOrder())
					{
						sb.AppendLine("For &SelectedColumnOrderItem in &SelectedColumnOrder");
						sb.AppendLine("Do Case");
					}

					// Same Case and If layout as the titles loop, so a column's title and its
					// value follow the same order and visibility.
					foreach (IDataItem item in BaseReportHelper.ItemsToPrint())
					{
						if (ValidItem(item.GetTypeInfo()))
						{
							if (ShouldConsiderColumnOrder())
							{
								sb.AppendLine($"Case &SelectedColumnOrderItem = !\"{(item as IStandardGridDataColumn).GetColumnType()}:{(item as IStandardGridDataColumn).GetName()}\"");
							}

							var columnVisibilityConditionEnabled = ShouldConsiderColumnVisibility && item.GetHasRunTimeColumnSelection();
							if (columnVisibilityConditionEnabled)
							{
								sb.AppendLine($"If &{GetIsVisibleAttributeVariableName(item)} = true");
							}

							BeforeGridColumn(item, sb);
							// The item writes its own value assignment before ColumnValue, so the
							// hook can use the value that was just assigned.
							item.AppendAssignmentValueCode(sb);
							ColumnValue(item, sb);
							AfterGridColumn(item, sb);

							if (columnVisibilityConditionEnabled)
							{
								sb.AppendLine("EndIf");
							}
						}
					}

					if (ShouldConsiderColumnOrder())
					{
						sb.AppendLine("EndCase");
						sb.AppendLine("EndFor");
					}

					BaseReportHelper.AppendUserGridLoadEndCode(sb);
					CallUserDefinedSubroutine(sb, "'AfterGridRow'");

					AfterRow(sb);
					EndMainForEach(sb);
					AfterMainForEach(sb);
				}
			}

			CallUserDefinedSubroutine(sb, "'AfterGrid'");
			CompletionCode(sb);

			CallUserDefinedSubroutine(sb, "'AfterResponse'");
			AddSubroutines(sb);

			BaseReportHelper.AppendUserAllSubroutines(sb);
			AddUserDefinedSubroutines(sb);

			// Indentation is applied once to the finished text, so the hooks append unindented
			// lines.
			return EventCodeIndenter.IndentEventCode(sb.ToString());
		}

		/// <summary>
		/// Loads the saved grid configuration, clones its column order into
		/// &amp;SelectedColumnOrder, then appends each valid column the saved order lacks. IndexOf
		/// returning 0 means the item is absent. Columns not yet in a saved configuration therefore
		/// still print, at the end.
		/// </summary>
		private void AppendGridColumnOrderInitialization(StringBuilder sb)
		{
			if (ShouldConsiderColumnOrder())
			{
				sb.AppendLine($"K2BLoadGridConfiguration.Call(!\"{Grid.Form.GetWebPanelQualifiedName()}\",!\"{Grid.ControlName}\",&{Grid.GetGridConfigurationVariableName()})");
				sb.AppendLine($"&SelectedColumnOrder = &{Grid.GetGridConfigurationVariableName()}.GridColumnsOrder.Clone()");

				// OfType drops valid items that are not standard grid data columns, so they get no
				// entry in the order list.
				IEnumerable<IStandardGridDataColumn> standardGridDataColumns = BaseReportHelper.ItemsToPrint().Where(i => ValidItem(i.GetTypeInfo())).OfType<IStandardGridDataColumn>();

				foreach (IStandardGridDataColumn column in standardGridDataColumns)
				{
					sb.AppendLine($"If &SelectedColumnOrder.IndexOf(!\"{column.GetColumnType()}:{column.GetName()}\") = 0");
					sb.AppendLine($"&SelectedColumnOrder.Add(!\"{column.GetColumnType()}:{column.GetName()}\")");
					sb.AppendLine("EndIf");
				}
			}
		}

		public virtual string GetRules()
		{
			StringBuilder sb = new StringBuilder();
			// With no parameters the result is an empty string. Otherwise one parm rule lists each
			// parameter as its usage text, a space and the variable name, separated by commas.
			if (ObjectParameters.Any())
			{
				sb.AppendLine($"parm({string.Join(", ", ObjectParameters.Select(x=> ParameterUsageToString(x.ParameterUsage) + " " + x.VariableName))});");
			}
			return sb.ToString();
		}

		public virtual void SetProperties(KBObject generatedObject) { }

		public virtual IEnumerable<(ParameterUsage ParameterUsage, string VariableName, string DomainOrDataTypeName)> ImplementationParameters { get; } = Enumerable.Empty<(ParameterUsage ParameterUsage, string VariableName, string DomainOrDataTypeName)>();

		/// <summary>
		/// A null collection counts as having no valid item.
		/// </summary>
		public virtual bool AnyValidItemInCollection(IEnumerable<IDataItem> dataItemCollection) =>
			dataItemCollection != null &&
			dataItemCollection.Any(item => ValidItem(item.GetTypeInfo()));

		/// <summary>
		/// The base accepts every item; overrides filter per type.
		/// </summary>
		public virtual bool ValidItem(ITypedObject typedItem) => true;

		public string ObjectName => BaseReportHelper.GeneratedObjectName;

		/// <summary>
		/// Qualified with the module of the object that owns the grid's form.
		/// </summary>
		public string QualifiedObjectName => ModuleHelper.GetQualifiedName(Grid.Form.KBObject, ObjectName);

		public IEnumerable<(ParameterUsage ParameterUsage, string VariableName, string DomainOrDataTypeName)> ObjectParameters
		{
			get
			{
				// Grid-required parameters come first, then the implementation's own; the iterator
				// is lazy, so each enumeration reads the grid again.
				if (IncludeParametersRequiredByGrid)
				{
					foreach (var parm in Helpers.ParametersRequiredByGrid(Grid))
					{
						yield return parm;
					}
				}

				foreach (var parm in ImplementationParameters)
				{
					yield return parm;
				}
			}
		}

		public bool CallSecurityProcedure()
		{
			// A security check is generated when any of the transaction, entity or user activity
			// is set.
			return Security.TransactionName != null || Security.EntityName != null || Security.UserActivity != null;
		}

		public string SecurityCondition()
		{
			return Jalnora.SELDAZO.Common.Security.CheckSecurityCode(Security);
		}

		IEnumerable<VariableDefinition> FilterVariables()
		{
			var filters = Grid.Filters.GetAllFilters();
			if (filters != null)
			{
				foreach (var filterAttribute in filters)
				{
					// Multiple and collection filters get a 1000-character display variable
					// instead of a description variable. Collection filters also get an id
					// variable typed like the filter. The continue skips the single-value branches
					// below.
					if (filterAttribute.FilterType == FilterType.Multiple || filterAttribute.IsCollection)
					{
						// Aux variable that contains the value to show
						yield return new VariableDefinition(FilterHelper.MultipleFilterReportValueToShowVariable(filterAttribute.Name), eDBType.VARCHAR, 1000);
						if (filterAttribute.IsCollection)
						{
							yield return new VariableDefinition(filterAttribute.GetMultipleFilterGetItemDescriptionIdVariableName(),
								FilterHelper.GetTypedObject(filterAttribute, Model));
						}
						continue;
					}

					{
						// The branches are tried in order, and the first match declares the
						// Filter_ variable. An enumerated domain gets a varchar sized to its
						// longest value description.
						if ((filterAttribute.BasedOn as ITypedObject).IsBasedOnEnumeratedDomain(out Domain d))
						{
							yield return new VariableDefinition(FilterEnumeratedVariablePrefix + filterAttribute.Name, eDBType.VARCHAR, GetDomainDescriptionMaxLength(d));
						}
						else if (filterAttribute.GetItemValue() != null && filterAttribute.GetItemDescription() != null && filterAttribute.GetDataSourceFrom() != ControlDataSourceFrom_Enum.DataProvider)
						{
							// The variable is typed like the filter's item description.
							yield return new VariableDefinition(FilterEnumeratedVariablePrefix + filterAttribute.Name, filterAttribute.GetItemDescription());
						}
						else if (LanviRaExtendedControlsHelper.ControlTypeSupportsExtendedControlSDT(filterAttribute.ControlInfo?.ControlType)
								 && LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(filterAttribute.GetValuesDataProvider()))
						{
							// For controls that support the extended control SDT, the variable is
							// typed like the "description" item of the data provider's output SDT.
							var dataProvider = filterAttribute.GetValuesDataProvider();
							var outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as Artech.Genexus.Common.Objects.SDT;
							SDTItem sdtItemDescription = outputSDT.SDTStructure.Root.GetItem("description") as SDTItem;
							yield return new VariableDefinition(FilterEnumeratedVariablePrefix + filterAttribute.Name, sdtItemDescription);
						}
						else if (filterAttribute.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
						{
							// For other data providers, the output SDT item is the one named by
							// the filter's data provider item description.
							var dataProvider = filterAttribute.GetValuesDataProvider();
							var outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as Artech.Genexus.Common.Objects.SDT;
							SDTItem sdtItemDescription = outputSDT.SDTStructure.Root.GetItem(filterAttribute.GetDataProviderItemDescription()) as SDTItem;
							yield return new VariableDefinition(FilterEnumeratedVariablePrefix + filterAttribute.Name, sdtItemDescription);
						}
						else if (FilterHelper.HasEnumDefinedInControlInfoNode(filterAttribute))
						{
							// Enumerations defined in the control info get a varchar sized by
							// GetControlInfoValuesDescriptionMaxLength. A filter that matches no
							// branch gets no description variable.
							yield return new VariableDefinition(FilterEnumeratedVariablePrefix + filterAttribute.Name, eDBType.VARCHAR, GetControlInfoValuesDescriptionMaxLength(filterAttribute.ControlInfo));
						}
					}
				}
			}
		}

		private string GetIsVisibleAttributeVariableName(IDataItem dataItem)
		{
			// For example, a variable column named Total gives GridColumnVisibleVar_Total, and an
			// attribute column named Total gives GridColumnVisible_Total.
			return dataItem.IsVariable ? GridColumnVisibleVariablePrefix + dataItem.FieldName : GridColumnVisiblePrefix + dataItem.FieldName;
		}

		/// <summary>
		/// Returns the length of the longest enumerated value description in the domain.
		/// Descriptions "Open" and "Closed" give 6; no values give 0.
		/// </summary>
		public static int GetDomainDescriptionMaxLength(Domain d)
		{
			var result = 0;
			foreach (EnumValue value in ((EnumValues)d.GetPropertyValue("IDEnumDefinedValues")).Values)
			{
				// Keeps the current maximum when the description is null or shorter.
				result = value.Description == null || result > value.Description.Length ? result : value.Description.Length;
			}

			return result;
		}

		/// <summary>
		/// Measures the Key of each control info value, not a description; returns 0 when the data
		/// is missing or empty.
		/// </summary>
		public static int GetControlInfoValuesDescriptionMaxLength(IControlInfo commonControlInfo)
		{
			if (commonControlInfo?.Values?.Data != null)
			{
				var lengths = commonControlInfo?.Values?.Data?.Select(v => v.Key.Length);
				if (lengths.Any())
				{
					return lengths.Max();
				}
			}

			return 0;
		}

		public static string ReportTypeToString(ReportTypes reportType)
		{
			// Maps each report type to its name; any other value throws
			// ArgumentOutOfRangeException.
			switch (reportType)
			{
				case ReportTypes.Report:
					return "Report";
				case ReportTypes.Export:
					return "Export";
				case ReportTypes.ExportToCsv:
					return "ExportToCsv";
				case ReportTypes.ImportFromCsv:
					return "ImportFromCsv";
				default:
					throw new ArgumentOutOfRangeException("reportType", "Method ReportTypeToString");
			}
		}
	}
}
