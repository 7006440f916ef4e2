/*
 * Generates the source of a procedure that reads a CSV file row by row and loads each field into a
 * variable, and optionally into a business component. The abstract base emits the parts in call
 * order: parameter copying, opening the file, skipping the header, a read loop with one field read
 * per column, and closing the file. It also declares the variables this code uses. The concrete
 * class adds the per-row business component lifecycle: a fresh instance before the row, then save,
 * error collection and counting after it. Its completion code adds an optional summary message and
 * a final Commit, and its caller code opens a preview window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using static LanviRa.Utils.ObjectParts.Rules;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Report
{
	public abstract class ImportFromCsvProcedure : CollectionProcessingObject
	{
		/// <summary>
		/// Name of the numeric variable that receives the return code of every emitted file-reader
		/// call.
		/// </summary>
		protected const string ResultVariable = "result";

		public ImportFromCsvProcedure(IGrid iGrid, IImportHelper baseReport, KBModel model) : base(iGrid, baseReport, model)
		{
		}

		public override ReportTypes Id => ReportTypes.ImportFromCsv;
		public override bool IncludeParametersRequiredByGrid => false;
		public override bool ShouldBeGenerated => BaseReportHelper.ShouldBeGenerated;
		public override bool ShouldConsiderColumnVisibility => false;
		protected override bool SettingsSayColumnOrderShouldBeConsidered() { return false; }
		public override bool ColumnTitlesRow => GlobalSettings.GetExportCsvStandardAction(Model).ColumnTitlesRow;
		/// <summary>
		/// Only these column types are imported; ImplementationVariablesDefinition uses this filter
		/// to decide which columns get a local variable.
		/// </summary>
		public override bool ValidItem(ITypedObject typedItem) =>
			typedItem.Type == eDBType.CHARACTER ||
			typedItem.Type == eDBType.VARCHAR ||
			typedItem.Type == eDBType.LONGVARCHAR ||
			typedItem.Type == eDBType.NUMERIC ||
			typedItem.Type == eDBType.BOOLEAN ||
			typedItem.Type == eDBType.DATE ||
			typedItem.Type == eDBType.DATETIME;

		/// <summary>
		/// Copies each field of the import parameters into its own variable, then clears the
		/// message collection so it starts empty.
		/// </summary>
		public override void InitializationCode(StringBuilder sb)
		{
			base.InitializationCode(sb);
			sb.AppendLine(Variables.CSV.FieldDelimiter.Name + " = " + Variables.CSV.ImportParameters.Name + ".FieldDelimiter");
			sb.AppendLine(Variables.CSV.StringDelimiter.Name + " = " + Variables.CSV.ImportParameters.Name + ".StringDelimiter");
			sb.AppendLine(Variables.CSV.Encoding.Name + " = " + Variables.CSV.ImportParameters.Name + ".Encoding");
			sb.AppendLine(Variables.CSV.DateFormat.Name + " = " + Variables.CSV.ImportParameters.Name + ".DateFormat");
			sb.AppendLine(Variables.CSV.DateTimeFormat.Name + " = " + Variables.CSV.ImportParameters.Name + ".DateTimeFormat");
			sb.AppendLine(Variables.CSV.DateSeparator.Name + " = " + Variables.CSV.ImportParameters.Name + ".DateSeparator");
			sb.AppendLine(Variables.CSV.TimeSeparator.Name + " = " + Variables.CSV.ImportParameters.Name + ".TimeSeparator");
			sb.AppendLine();
			sb.AppendLine(StandardVariables.Messages.Name + ".Clear()");
			sb.AppendLine();
		}

		public override void AfterInitializationCode(StringBuilder sb)
		{
			base.AfterInitializationCode(sb);

			// The replacement is the string delimiter doubled; for example, a delimiter of " gives
			// "".
			sb.AppendLine(Variables.CSV.StringDelimiterReplacement.Name + " = " +
				Variables.CSV.StringDelimiter.Name + " + " + Variables.CSV.StringDelimiter.Name);

			// A nonzero return code from the open call adds an error message and returns at once,
			// before the counters are reset.
			sb.AppendLine("&" + ResultVariable + " = DFROpen(" + Variables.InputFile.Name + ", " + 0 + ", " + Variables.CSV.FieldDelimiter.Name + ", " + Variables.CSV.StringDelimiter.Name + ", " + Variables.CSV.Encoding.Name + ")");
			sb.AppendLine("if &" + ResultVariable + " <> 0");
			AddErrorMessage("Format(\"K2BT_ImportCSVProblemsOpeningFile\", &Pgmname, " + Variables.InputFile.Name + ")", sb);
			sb.AppendLine("return");
			sb.AppendLine("endif");

			sb.AppendLine(Variables.RecordCount.Name + " = 0");
			sb.AppendLine(Variables.ErrorCount.Name + " = 0");
		}

		protected static void AddErrorMessage(string message, StringBuilder sb)
		{
			sb.AppendLine(StandardVariables.Message.Name + " = new()");
			sb.AppendLine(StandardVariables.Message.Name + ".Type = MessageTypes.Error");
			sb.AppendLine(StandardVariables.Message.Name + ".Description = " + message);
			sb.AppendLine(StandardVariables.Messages.Name + ".add(" + StandardVariables.Message.Name + ")");
		}


		/// <summary>
		/// Consumes exactly one line before the loop, so the titles row is never treated as data.
		/// </summary>
		public override void AfterColumnTitles(StringBuilder sb)
		{
			sb.AppendLine("// Skip headers row");
			sb.AppendLine("&" + ResultVariable + " = DFRNext()");
		}

		/// <summary>
		/// The loop runs while the reader reports success. RecordCount is incremented first, so it
		/// holds the 1-based number of the current data row, which AfterRow puts in its error
		/// message.
		/// </summary>
		public override void StartMainForEach(StringBuilder sb, KBModel model)
		{
			sb.AppendLine("Do while DFRNext() = 0");
			sb.AppendLine(Variables.RecordCount.Name + " += 1");
		}

		public override void EndMainForEach(StringBuilder sb)
		{
			sb.AppendLine("EndDo");
		}

		public override void CompletionCode(StringBuilder sb)
		{
			sb.AppendLine("&" + ResultVariable + " = DFRClose()");
		}

		/// <summary>
		/// Searches only the root level of the transaction structure, comparing names
		/// case-insensitively; returns null when no attribute matches.
		/// </summary>
		public static TransactionAttribute GetTransctionAttribute(IDataItem item, Transaction trn)
		{
			return trn.Structure.Root.Attributes.FirstOrDefault(x => x.Name.Equals(item.FieldName, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// True when the matching attribute is inferred or is a foreign key.
		/// </summary>
		public bool IsInferredOrFormula(IDataItem item)
		{
			var transactionAttribute = GetTransctionAttribute(item, Grid.GetBaseTrn());

			return transactionAttribute.IsInferred || transactionAttribute.IsForeignKey;
		}

		/// <summary>
		/// Every branch, including the skipped ones, emits exactly one field read, so reading stays
		/// aligned with the CSV columns. A skipped column is read into the temporary string and
		/// discarded.
		/// </summary>
		public override void ColumnValue(IDataItem item, StringBuilder sb)
		{
			if (item.IsVariable)
			{
				sb.AppendLine("// Skip variable " + item.ValueExpression);
				sb.AppendLine("&" + ResultVariable + " = DFRGTxt(" + Variables.TmpStringVar.Name + ")");
				return;
			}

			var transactionAttribute = GetTransctionAttribute(item, Grid.GetBaseTrn());
			if (transactionAttribute == null)
			{
				sb.AppendLine("// Skip attribute " + item.ValueExpression);
				sb.AppendLine("&" + ResultVariable + " = DFRGTxt(" + Variables.TmpStringVar.Name + ")");
				return;
			}

			// An attribute with no table attribute counts as a formula here, because ?? true makes
			// the condition hold, so it is skipped.
			if (transactionAttribute.IsInferred || (transactionAttribute.TableAttribute?.IsFormula ?? true))
			{
				sb.AppendLine("// Skip attribute " + item.ValueExpression);
				sb.AppendLine("&" + ResultVariable + " = DFRGTxt(" + Variables.TmpStringVar.Name + ")");
				return;
			}

			string valueExpr = item.FieldName;
			string valueName = "&" + valueExpr;

			ITypedObject itemType = item.GetTypeInfo();
			var controlType = DataItemHelper.GetControlType(item);

			// The text is matched against each element's description; the first match is assigned
			// and the loop exits. If nothing matches, the target variable keeps its previous
			// value.
			if (EDBTypeHelper.IsBasedOnEnumeratedDomain(itemType, out Domain domain))
			{
				sb.AppendLine("&" + ResultVariable + " = DFRGTxt(" + Variables.TmpStringVar.Name + ")");
				sb.AppendLine("for &" + domain.Name + " in " + domain.QualifiedNameString + ".Elements()");
				sb.AppendLine("if &" + domain.Name + ".EnumerationDescription() = " + Variables.TmpStringVar.Name);
				sb.AppendLine(valueName + " = &" + domain.Name);
				sb.AppendLine("exit");
				sb.AppendLine("endif");
				sb.AppendLine("endfor");
			}
			else if (itemType.Type == eDBType.BOOLEAN)
			{
				if (controlType == LanviRaControlType_Enum.CheckBox)
				{
					sb.AppendLine("&" + ResultVariable + " = DFRGTxt(" + Variables.TmpStringVar.Name + ")");
					// Only text equal to the configured checked description becomes true; any
					// other text, including empty text, becomes false.
					sb.AppendLine(valueName + " = iif(" + Variables.TmpStringVar.Name + " = \"" + Entities.SELDAZOGeneralSettings.Get(Model).GetPropertyValue<string>("CheckBoxCheckedDescription") + "\", true, false)");
				}
				else if (controlType == LanviRaControlType_Enum.ComboBox && Jalnora.SELDAZO.Common.Helpers.Helpers.Item.HasTrueAndFalseValue(itemType, out string booleanTrueK, out string booleanFalseK))
				{
					sb.AppendLine("&" + ResultVariable + " = DFRGTxt(" + Variables.TmpStringVar.Name + ")");
					sb.AppendLine(valueName + " = iif(" + Variables.TmpStringVar.Name + " = \"" + booleanTrueK + "\", true, false)");
				}
				else
				{
					// Fallback for booleans: the field is read as a number, and only 1 gives true,
					// so 0 or 2 both give false.
					sb.AppendLine("&" + ResultVariable + " = DFRGNum(" + Variables.TmpNumericVar.Name + ")");
					sb.AppendLine(valueName + " = " + Variables.TmpNumericVar.Name + " = 1");
				}
			}
			else
			{
				switch (itemType.Type)
				{
					case eDBType.DATE:
						sb.AppendLine("&" + ResultVariable + " = DFRGDate(" + valueName + ", " + Variables.CSV.DateFormat.Name + ", " + Variables.CSV.DateSeparator.Name + ")");
						break;
					case eDBType.DATETIME:
						// Datetimes are read as text and converted with the date format and both
						// separators, while dates are parsed directly by the reader.
						sb.AppendLine("&" + ResultVariable + " = DFRGTxt(" + Variables.TmpStringVar.Name + ")");
						sb.AppendLine(valueName + " = K2BT_DateFromString(" + Variables.TmpStringVar.Name + ", " + Variables.CSV.DateFormat.Name + ", " + Variables.CSV.DateSeparator.Name + ", " + Variables.CSV.TimeSeparator.Name + ")");
						break;
					case eDBType.NUMERIC:
					case eDBType.DECIMAL:
					case eDBType.SHORT_INTEGER:
						sb.AppendLine("&" + ResultVariable + " = DFRGNum(" + valueName + ")");
						break;
					// All other types
					default:
						sb.AppendLine("&" + ResultVariable + " = DFRGTxt(" + valueName + ")");
						break;
				}
			}
			// When the base transaction is a business component, the parsed value is also copied
			// into the member of the same name, so Save in AfterRow sees it.
			if (Grid.GetBaseTrn().IsBusinessComponent)
			{
				sb.AppendLine("&" + Grid.GetBaseTrn().Name + "." + valueExpr + " = " + valueName);
			}
		}

		/// <summary>
		/// CommitOnExit is turned off; the derived class issues an explicit Commit, or a Rollback
		/// on StopOnError.
		/// </summary>
		public override void SetProperties(KBObject generatedObject)
		{
			generatedObject.ResetProperty("IsMain");
			generatedObject.ResetProperty("CALL_PROTOCOL");
			generatedObject.SetPropertyValue("CommitOnExit", "No");
		}

		public override IEnumerable<VariableDefinition> ImplementationVariablesDefinition
		{
			get
			{
				yield return Variables.CSV.ImportParameters;

				if (Grid.GetBaseTrn().IsBusinessComponent)
				{
					yield return new VariableDefinition(Grid.GetBaseTrn().Name, Grid.GetBaseTrn());
				}

				// One variable per importable column, named after its field. An enumerated domain
				// also gets a variable named after the domain, which ColumnValue uses as its loop
				// variable.
				foreach (IDataItem item in BaseReportHelper.ItemsToPrint().Where(i => ValidItem(i.GetTypeInfo())))
				{
					yield return new VariableDefinition(item.FieldName, item.GetTypeInfo());

					//local vars for the enumerated domains
					if (EDBTypeHelper.IsBasedOnEnumeratedDomain(item.GetTypeInfo(), out Domain domain))
						yield return new VariableDefinition(domain.Name, domain);
				}

				// Numeric of length 4 to hold the reader return codes.
				yield return new VariableDefinition(ResultVariable, eDBType.NUMERIC, 4);

				//CSV constants and vars
				yield return Variables.CSV.FieldDelimiter;
				yield return Variables.CSV.DateFormat;
				yield return Variables.CSV.DateSeparator;
				yield return Variables.CSV.TimeSeparator;
				yield return Variables.CSV.StringDelimiter;
				yield return Variables.CSV.StringDelimiterReplacement;
				yield return Variables.CSV.Encoding;
				yield return Variables.CSV.DateTimeFormat;
				yield return Variables.TmpStringVar;
				yield return Variables.TmpNumericVar;

				yield return Variables.InputFile;
				yield return Variables.RecordCount;
				yield return StandardVariables.Messages;
				yield return StandardVariables.Message;
				yield return Variables.ErrorCount;
			}
		}
	}

	public class ImportFromCsv : ImportFromCsvProcedure
	{
		private static class ImportFromCSVVariables
		{
			/// <summary>
			/// Numeric with 10 digits and no decimals, counting rows that saved without failure.
			/// </summary>
			public static readonly VariableDefinition CorrectlyProcessedRows = new VariableDefinition(nameof(CorrectlyProcessedRows), FieldDefinition.DataTypes.Numeric, 10, 0);
		}

		private IImportHelper ImportHelper => (IImportHelper)BaseReportHelper;

		public ImportFromCsv(IGrid iGrid, IImportHelper baseReport, KBModel model) : base(iGrid, baseReport, model)
		{
		}

		/// <summary>
		/// The input file and import parameters come in; the collected messages go out. Each
		/// parameter uses its variable name as its type name.
		/// </summary>
		public override IEnumerable<(ParameterUsage ParameterUsage, string VariableName, string DomainOrDataTypeName)> ImplementationParameters
		{
			get
			{
				yield return (ParameterUsage.IN, Variables.InputFile.Name, Variables.InputFile.Name);
				yield return (ParameterUsage.IN, Variables.CSV.ImportParameters.Name, Variables.CSV.ImportParameters.Name);
				yield return (ParameterUsage.OUT, StandardVariables.Messages.Name, StandardVariables.Messages.Name);
			}
		}

		/// <summary>
		/// Closes the file first. Under ContinueOnError, any collected message triggers a trailing
		/// summary carrying the count of correctly processed rows; Commit is then always emitted.
		/// </summary>
		public override void CompletionCode(StringBuilder sb)
		{
			base.CompletionCode(sb);
			if (Grid.ImportErrorManagementPolicy == ImportErrorManagementPolicyOptions.ContinueOnError)
			{
				sb.AppendLine("If &" + StandardVariables.Messages.NameNoAmp + ".Count > 0");
				sb.AppendLine("&" + StandardVariables.Message.NameNoAmp + " = new()");
				sb.AppendLine("&" + StandardVariables.Message.NameNoAmp + ".Description = format(\"K2BT_ImportCSVFinishedWithErrors\", &" + ImportFromCSVVariables.CorrectlyProcessedRows.NameNoAmp + ")");
				sb.AppendLine("&" + StandardVariables.Messages.NameNoAmp + ".Add(&" + StandardVariables.Message.NameNoAmp + ")");
				sb.AppendLine("EndIf");
			}
			sb.AppendLine("Commit");
		}

		/// <summary>
		/// A new business component instance per row keeps values from the previous row from
		/// carrying over.
		/// </summary>
		public override void BeforeRow(StringBuilder sb)
		{
			base.BeforeRow(sb);
			if (Grid.GetBaseTrn().IsBusinessComponent)
			{
				sb.AppendLine("&" + Grid.GetBaseTrn().Name + " = new()");
			}
		}

		/// <summary>
		/// Reset emitted before the loop, so the counter accumulates across all rows.
		/// </summary>
		public override void StartMainForEach(StringBuilder sb, KBModel model)
		{
			sb.AppendLine("&" + ImportFromCSVVariables.CorrectlyProcessedRows.NameNoAmp + " = 0");
			base.StartMainForEach(sb, model);
		}

		/// <summary>
		/// Emits If Fail / Else / EndIf. On failure, a row-numbered error plus every message from
		/// the business component is added. Under StopOnError the transaction is rolled back and
		/// the procedure returns before the final Commit. Otherwise the success counter grows.
		/// </summary>
		public override void AfterRow(StringBuilder sb)
		{
			base.AfterRow(sb);

			if (Grid.GetBaseTrn().IsBusinessComponent)
			{
				sb.AppendLine("&" + Grid.GetBaseTrn().Name + ".Save()");
				sb.AppendLine("If &" + Grid.GetBaseTrn().Name + ".Fail()");

				AddErrorMessage("Format(\"K2BT_ErrorsFoundImportingRow\", " + Variables.RecordCount.Name + ".ToString().Trim())", sb);

				sb.AppendLine("For " + StandardVariables.Message.Name + " in &" + Grid.GetBaseTrn().Name + ".GetMessages()");
				sb.AppendLine(StandardVariables.Messages.Name + ".Add(" + StandardVariables.Message.Name + ")");
				sb.AppendLine("EndFor");

				if(Grid.ImportErrorManagementPolicy == ImportErrorManagementPolicyOptions.StopOnError)
				{
					sb.AppendLine("Rollback");
					sb.AppendLine("Return");
				}
				sb.AppendLine("Else");
				sb.AppendLine("&" + ImportFromCSVVariables.CorrectlyProcessedRows.NameNoAmp + " += 1");
				sb.AppendLine("EndIf");
			}
		}

		#region Caller object

		/// <summary>
		/// The preview panel opens only when the security condition holds, and Refresh runs after
		/// the window opens.
		/// </summary>
		public override string CallerObjectEventCode()
		{
			var sb = new StringBuilder();
			sb.AppendLine("If " + SecurityCondition());
			sb.AppendLine(Variables.Window.Name + ".Url = " + ImportHelper.ImportPreviewWebPanelName + ".Link()");
			sb.AppendLine(Variables.Window.Name + ".Autoresize = true");
			sb.AppendLine(Variables.Window.Name + ".Open()");
			sb.AppendLine("Refresh");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		public override IEnumerable<(VariableDefinition VariableDefinition, bool Reverse)> CallerObjectVariables
		{
			get
			{
				// Keeps every variable the base declares and appends the window variable.
				foreach (var item in base.CallerObjectVariables)
				{
					yield return item;
				}

				yield return (Variables.Window, true);
			}
		}
		#endregion

		public override IEnumerable<VariableDefinition> ImplementationVariablesDefinition
		{
			get
			{
				// Union removes duplicates, so the counter appears once even if the base already
				// yields an equal definition.
				return base.ImplementationVariablesDefinition.Union(new[] { ImportFromCSVVariables.CorrectlyProcessedRows });
			}
		}
	}
}
