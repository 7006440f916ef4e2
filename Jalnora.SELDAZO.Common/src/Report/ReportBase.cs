/*
 * Generates the source text of a report export object, and of the event code that calls it, from a
 * grid definition, appending lines to a StringBuilder. On the calling side, CallerObjectEventCode
 * and CallerObjectVariables invoke the export object and hand the resulting file back to the user.
 * Inside the export object, initialization, headers, a row loop opened by StartMainForEach and
 * closed by EndMainForEach, and the subroutines are produced by separate overrides. Grid, Model
 * and BaseReportHelper are shared with the base class and decide which loop shape and which
 * optional blocks appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using ITypedObject = Artech.Genexus.Common.ITypedObject;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.ObjectParts;
using static LanviRa.Utils.ObjectParts.Rules;
using Strings = LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.Common.Report
{
	/// <summary>
	/// Subclasses supply the export action and the settings, and may override the header and
	/// security hooks, which default to emitting nothing.
	/// </summary>
	public abstract class ReportBase : CollectionProcessingObject
	{
		private const string HideShowColumnsSubroutineName = "'HideShowColumns'";
		private const string LoadAvailableColumnsSubroutineName = "'LoadAvailableColumns'";

		public abstract IExportAction ExportAction { get; }

		public abstract IExportToExcel StandardActionSettings { get; }

		public ReportBase(IGrid grid, IBaseReportHelper exportHelper, KBModel model) : base(grid, exportHelper, model)
		{
		}

		/// <summary>
		/// Yields nothing when the object is not generated, which matches CallerObjectEventCode
		/// returning null in that case, so no unused variables are declared.
		/// </summary>
		public override IEnumerable<(VariableDefinition VariableDefinition, bool Reverse)> CallerObjectVariables
		{
			get
			{
				if (ShouldBeGenerated)
				{
					yield return (Variables.OutFileName, true);
					yield return (Variables.Guid, true);
					yield return (Variables.Uri(Model), true);
				}
			}
		}

		public virtual bool GenerateSecurityCode => true;

		public virtual bool ShowReportHeader => false;

		public virtual void AddToSecurityFailedCode(StringBuilder sb)
		{ }

		public virtual void ReportHeaders(StringBuilder sb)
		{ }

		public virtual void FiltersHeaders(StringBuilder sb)
		{ }

		/// <summary>
		/// In the data provider case it adds the item variable and the parameter variables, which
		/// the generated For loop and its arguments refer to.
		/// </summary>
		public override IEnumerable<VariableDefinition> ImplementationVariablesDefinition
		{
			get
			{
				yield return Variables.ErrorMessage;
				yield return Variables.OutFileName;
				yield return Variables.FileType;
				if (Grid.DataProviderCollection)
				{
					yield return Grid.GetDataProviderItemVariableDefinition();
					foreach (var variable in Grid.GetDataProviderParameterVariables())
					{
						yield return variable;
					}
				}
			}
		}

		/// <summary>
		/// The call emitted here and the Sub emitted in AddSubroutines use the same flag; if one
		/// changed without the other, the call would target a missing subroutine.
		/// </summary>
		public override void InitializationCode(StringBuilder sb)
		{
			if (ShouldConsiderColumnVisibility)
			{
				sb.AppendLine($"Do {HideShowColumnsSubroutineName}");
			}
		}

		public override void AfterInitializationCode(StringBuilder sb)
		{
			base.AfterInitializationCode(sb);
			ExportHeaders(sb);
		}

		public override void AddSubroutines(StringBuilder sb)
		{
			if (ShouldConsiderColumnVisibility)
			{
				sb.AppendLine();
				sb.AppendLine($"Sub {HideShowColumnsSubroutineName}");
				BaseReportHelper.AppendHideShowColumnsCode(sb);
				sb.AppendLine("EndSub");
				sb.AppendLine();
				sb.AppendLine($"Sub {LoadAvailableColumnsSubroutineName}");
				BaseReportHelper.AppendLoadAvailableColumnsCode(sb);
				sb.AppendLine("EndSub");
			}
			base.AddSubroutines(sb);
		}

		/// <summary>
		/// An exact name match, ignoring case, wins first; otherwise a trailing "_Filter" is
		/// stripped and the match is retried. For example, "Status_Filter" matches a parameter
		/// named "status". The suffix check itself is case-sensitive. Returns null when neither
		/// match succeeds.
		/// </summary>
		public static Parameter MatchingParameter(string baseName, List<Parameter> parameters)
		{
			var result = parameters.FirstOrDefault(p => Strings.EqualsIgnoreCase(p.Object.Name, baseName));
			if (result != null)
			{
				return result;
			}
			if (baseName.EndsWith("_Filter"))
			{
				result = parameters.FirstOrDefault(p => Strings.EqualsIgnoreCase(p.Object.Name, baseName.Substring(0, baseName.Length - "_Filter".Length)));
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Evaluated lazily and keeps the order of ObjectParameters. A leading "&amp;" is dropped
		/// before matching. A match is replaced by the grid's actual variable name for that data
		/// provider parameter; a name with no match is passed through unchanged.
		/// </summary>
		public IEnumerable<string> CustomObjectParameters()
		{
			var notPredefinedParameters = new List<Parameter>(Parameters.DataProviders.NotPredefinedParameters(Grid.DataProviderObject));
			foreach ((ParameterUsage usage, string value, string name) in ObjectParameters)
			{
				string baseName = name.StartsWith("&") ? name.Substring(1) : name;
				var parameter = MatchingParameter(baseName, notPredefinedParameters);
				if (parameter != null)
				{
					yield return $"&{Grid.GetVariableActualName(Parameters.DataProviders.GetInternalId(parameter))}";
				}
				else
				{
					yield return name;
				}
			}
		}

		/// <summary>
		/// Wraps everything in an If when security applies. The export object is called first. If
		/// the output sits in external storage, the code links to its URI. Otherwise it stores the
		/// file name in the session under a new GUID and returns the file in the HTTP response.
		/// </summary>
		public override string CallerObjectEventCode()
		{
			if (!ShouldBeGenerated)
				return null;
			StringBuilder sb = new StringBuilder();
			bool callSecurityProcedure = CallSecurityProcedure();
			if (callSecurityProcedure)
				sb.AppendLine($"If {SecurityCondition()}");
			IEnumerable<string> parameters;
			if (Grid.DataProviderCollection)
			{
				// Writes the parameter initialization into sb before the call line, so the
				// variables are assigned before they are passed.
				Grid.InitializeDataProviderParameters(sb);
				parameters = CustomObjectParameters();
			}
			else
			{
				parameters = ObjectParameters.Select(x => x.DomainOrDataTypeName);
			}
			// Enumerates the lazy parameter sequence at this point.
			var parms = string.Join(", ", parameters);

			sb.AppendLine($"{QualifiedObjectName}({parms})");
			sb.AppendLine($"If K2BT_IsInExternalStorage({Variables.OutFileName.Name}, {Variables.Uri(Model).Name})");
			sb.AppendLine($"Link({Variables.Uri(Model).Name})");
			sb.AppendLine("Else");
			sb.AppendLine($"{Variables.Guid.Name} = Guid.NewGuid()");
			sb.AppendLine($"SELDAZOSessionSet({Variables.Guid.Name}.toString(), {Variables.OutFileName.Name})");
			sb.AppendLine($"K2BT_ReturnFileInHttpResponse({Variables.Guid.Name})");
			sb.AppendLine($"EndIf");
			if (callSecurityProcedure)
				sb.AppendLine("EndIf");
			return sb.ToString();
		}

		/// <summary>
		/// With a header, the order is: the BeforeTitle call, the report headers, the start/end
		/// code, the refresh-begin code, the BeforeFilters call, the filter headers, and the
		/// refresh-end code. Without a header, only the three user code blocks are emitted, in the
		/// same relative order.
		/// </summary>
		private void ExportHeaders(StringBuilder sb)
		{
			if (ShowReportHeader)
			{
				CallUserDefinedSubroutine(sb, "'BeforeTitle'");
				ReportHeaders(sb);
				BaseReportHelper.AppendUserStartEndCode(sb);
				BaseReportHelper.AppendUserRefreshBeginCode(sb);
				CallUserDefinedSubroutine(sb, "'BeforeFilters'");
				FiltersHeaders(sb);
				BaseReportHelper.AppendUserRefreshEndCode(sb);
			}
			else
			{
				BaseReportHelper.AppendUserStartEndCode(sb);
				BaseReportHelper.AppendUserRefreshBeginCode(sb);
				BaseReportHelper.AppendUserRefreshEndCode(sb);
			}
		}

		/// <summary>
		/// Only columns of these database types are accepted for export.
		/// </summary>
		public override bool ValidItem(ITypedObject typedItem)
		{
			return typedItem.Type == eDBType.BLOB_TYPE ||
				   typedItem.Type == eDBType.BOOLEAN ||
				   typedItem.Type == eDBType.CHARACTER ||
				   typedItem.Type == eDBType.DATE ||
				   typedItem.Type == eDBType.DATETIME ||
				   typedItem.Type == eDBType.GUID ||
				   typedItem.Type == eDBType.NUMERIC ||
				   typedItem.Type == eDBType.VARCHAR;
		}

		/// <summary>
		/// Opens one of three loop shapes: For Each, a loop over a data provider, or a loop
		/// produced by the helper. EndMainForEach must close the same shape.
		/// </summary>
		public override void StartMainForEach(StringBuilder sb, KBModel model)
		{
			if (Grid.ForEachCollection)
			{
				if (Grid?.Filters != null)
				{
					if (Grid.Filters.IncludeGenericFilter)
					{
						// These initializations are emitted before the For Each line, so they sit
						// outside the loop.
						ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, model, Grid.Filters.GenericFilterVariableName, Grid.Filters.GenericFilterConditionAttributes);
					}
					foreach (var filter in Grid.Filters.GetAllFilters().Where(f => f.FilterType == FilterType.StringSearch))
					{
						ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, model, filter.Name, filter.ConditionAttributes);
					}
				}

				if (Grid.ShouldUseBaseTrn())
				{
					sb.AppendLine($"For Each {Grid.GetBaseTrn()?.QualifiedName.ToString()}");
				}
				else
				{
					sb.AppendLine("For Each ");
				}

				// After the For Each line come, in order: the order clause, the unique clause, the
				// data selector "using" clause, and the conditions.
				if (Grid.HasOrders)
				{
					Grid.GenerateOrderExpressionForForEach(sb);
					sb.AppendLine();
				}

				ExtendProperties.UniqueHelper.AppendUniqueClauseIfNecessary(sb, Grid.Unique);

				if (Grid.FormDataSelector != null)
				{
					var dataSelectorParameters = string.Join(", ", Grid.DataSelectorParameterValues);
					sb.AppendLine($"using {Grid.FormDataSelector.QualifiedName}({dataSelectorParameters})");
				}

				ConditionsHelper.AppendConditionsInForEach(sb, Grid.AllContextConditions);
			}
			else if (Grid.DataProviderCollection)
			{
				sb.AppendLine($"For &{Grid.DataProviderItemVariableName} in {Grid.DataProviderObject?.QualifiedNameString}({GetDataProviderParameterValues()})");
			}
			else
			{
				BaseReportHelper.AppendStartLoadDataItemCode(sb);
			}
		}

		/// <summary>
		/// Builds one argument per data provider parameter, in declaration order. PageNumber,
		/// PageSize, Count and Skip are fixed to "0". Any other parameter takes the value of the
		/// first object parameter whose name, after its "&amp;" is removed, maps to it through
		/// MatchingParameter; otherwise it falls back to "&amp;" plus its own name. For example, a
		/// parameter CustomerId is filled from an object parameter named "&amp;CustomerId_Filter".
		/// </summary>
		private string GetDataProviderParameterValues()
		{
			var parameters = new List<Parameter>(Parameters.DataProviders.Parameters(Grid.DataProviderObject));
			string[] parameterValues = new string[parameters.Count];
			int parameterIndex = 0;
			foreach (Parameter parameter in parameters)
			{
				if (Strings.EqualsIgnoreCase(parameter.Name, "PageNumber"))
				{
					parameterValues[parameterIndex] = "0";
				}
				else if (Strings.EqualsIgnoreCase(parameter.Name, "PageSize") || Strings.EqualsIgnoreCase(parameter.Name, "Count"))
				{
					parameterValues[parameterIndex] = "0";
				}
				else if (Strings.EqualsIgnoreCase(parameter.Name, "Skip"))
				{
					parameterValues[parameterIndex] = "0";
				}
				else
				{
					var value = ObjectParameters.FirstOrDefault(x => MatchingParameter(LanviRa.Utils.Variables.RemoveAmpersand(x.VariableName), parameters)?.Name == parameter.Name).DomainOrDataTypeName;
					if (value != null)
					{
						parameterValues[parameterIndex] = value ?? "";
					}
					else
					{
						parameterValues[parameterIndex] = $"&{parameter.Name}";
					}
				}
				++parameterIndex;
			}
			return string.Join(", ", parameterValues);
		}

		/// <summary>
		/// The first two shapes both close with EndFor; the helper closes its own load loop.
		/// </summary>
		public override void EndMainForEach(StringBuilder sb)
		{
			if (Grid.ForEachCollection)
			{
				sb.AppendLine("EndFor");
			}
			else if (Grid.DataProviderCollection)
			{
				sb.AppendLine("EndFor");
			}
			else
			{
				BaseReportHelper.AppendEndLoadDataItemCode(sb);
			}
		}

		/// <summary>
		/// Returns true along with an expression to export in place of the raw value. The
		/// enumerated-domain case is checked before the Boolean case. A variable "&amp;X" becomes
		/// "&amp;X.EnumerationDescription()", and an attribute "Status" becomes
		/// "att:Status.EnumerationDescription()". Any other type yields null and false.
		/// </summary>
		public bool IsSpecialValue(string fieldName, ITypedObject type, LanviRaControlType_Enum controlType, bool useEnumeratedDomainDescription, out string specialValue)
		{
			if (useEnumeratedDomainDescription && EDBTypeHelper.IsBasedOnEnumeratedDomain(type))
			{
				if (fieldName.StartsWith("&"))
				{
					specialValue = fieldName + ".EnumerationDescription()";
				}
				else
				{
					specialValue = "att:" + fieldName + ".EnumerationDescription()";
				}
				return true;
			}
			if (type.Type == eDBType.BOOLEAN)
			{
				if (controlType == LanviRaControlType_Enum.CheckBox)
				{
					// The checked and unchecked texts are read from the model's settings on each
					// call.
					var settings = SELDAZOGeneralSettings.Get(Model);
					specialValue = "iif(" + fieldName + ", \"" + settings.GetPropertyValue<string>("CheckBoxCheckedDescription") + "\", \"" + settings.GetPropertyValue<string>("CheckBoxUnchedkedDescription") + "\")";
					return true;
				}
				if (controlType == LanviRaControlType_Enum.ComboBox && Jalnora.SELDAZO.Common.Helpers.Helpers.Item.HasTrueAndFalseValue(type, out string resTrueValue, out string resFalseValue))
				{
					specialValue = "iif(" + fieldName + ", \"" + resTrueValue + "\", \"" + resFalseValue + "\")";
					return true;
				}
				// A Boolean with no check box and no combo box values falls back to its plain
				// string form.
				specialValue = fieldName + ".ToString()";
				return true;
			}
			specialValue = null;
			return false;
		}

		/// <summary>
		/// The new GUID gives each run a distinct file. For example, with extension "xlsx" the name
		/// is the configured path, the generated object name, "-", the GUID, and ".xlsx".
		/// </summary>
		public void BuildOutputFileNameStatement(StringBuilder sb, string outputVariable, string extension)
		{
			sb.AppendLine($"{outputVariable} = {StandardActionSettings.ExcelFilePath} + !\"{BaseReportHelper.GeneratedObjectName}-\" + Guid.NewGuid().toString() + !\".{extension}\"");
		}
	}
}
