/*
 * Generates procedure source text for a CSV import preview: it builds on the base CSV import
 * generator and adds the Skip, Count and ValidateData inputs plus an output collection of business
 * component instances. Code is emitted by appending lines to a shared StringBuilder.
 * InitializationCode creates the empty collection, BeforeRow opens a condition and creates a fresh
 * instance, and AfterRow adds it to the collection, optionally validates it, and closes the
 * blocks. BeforeRow and AfterRow must both run for each row, because the If opened in BeforeRow is
 * only closed by the last EndIf in AfterRow.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using static LanviRa.Utils.ObjectParts.Rules;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.Common.Report
{
    public class ImportFromCsvPreview : ImportFromCsvProcedure
    {
        public ImportFromCsvPreview(IGrid iGrid, IImportHelper baseReport, KBModel model) : base(iGrid, baseReport, model) { }

        /// <summary>
        /// Parameters are yielded in a fixed order: five inputs, then four outputs. The output
        /// collection parameter is yielded even when the base transaction is not a business
        /// component.
        /// </summary>
        public override IEnumerable<(ParameterUsage ParameterUsage, string VariableName, string DomainOrDataTypeName)> ImplementationParameters
        {
            get
            {
                yield return (ParameterUsage.IN, CollectionProcessingObject.Variables.InputFile.Name, CollectionProcessingObject.Variables.InputFile.Name);
                yield return (ParameterUsage.IN, ImportFromCsvPreviewVariables.ValidateData.Name, ImportFromCsvPreviewVariables.ValidateData.Name);
                yield return (ParameterUsage.IN, ImportFromCsvPreviewVariables.Skip.Name, ImportFromCsvPreviewVariables.Skip.Name);
                yield return (ParameterUsage.IN, ImportFromCsvPreviewVariables.Count.Name, ImportFromCsvPreviewVariables.Count.Name);
                yield return (ParameterUsage.IN, CollectionProcessingObject.Variables.CSV.ImportParameters.Name, CollectionProcessingObject.Variables.CSV.ImportParameters.Name);

                VariableDefinition bcCollectionVariableDefinition = GetOutputCollectionVariableDefinition();

                yield return (ParameterUsage.OUT, bcCollectionVariableDefinition.Name, bcCollectionVariableDefinition.Name);
                yield return (ParameterUsage.OUT, CollectionProcessingObject.Variables.RecordCount.Name, CollectionProcessingObject.Variables.RecordCount.Name);
                yield return (ParameterUsage.OUT, StandardVariables.Messages.Name, StandardVariables.Messages.Name);
                yield return (ParameterUsage.OUT, CollectionProcessingObject.Variables.ErrorCount.Name, CollectionProcessingObject.Variables.ErrorCount.Name);
            }
        }

        /// <summary>
        /// The base initialization runs first, then the output collection is reset to a new, empty
        /// instance.
        /// </summary>
        public override void InitializationCode(StringBuilder sb)
        {
            base.InitializationCode(sb);

            sb.AppendLine($"&{GetBCCollectionVariableName()} = new()");
        }

        /// <summary>
        /// Only for business components, opens an If that AfterRow closes, then creates a new
        /// instance for the row. A row passes when ValidateData is true or when RecordCount lies in
        /// (Skip, Skip+Count]. For example, with Skip=10 and Count=5, rows with RecordCount 11 to
        /// 15 pass.
        /// </summary>
        public override void BeforeRow(StringBuilder sb)
        {
            base.BeforeRow(sb);

            if(Grid.GetBaseTrn().IsBusinessComponent)
            {
                sb.AppendLine($"If {ImportFromCsvPreviewVariables.ValidateData.Name} or ({CollectionProcessingObject.Variables.RecordCount.Name} > {ImportFromCsvPreviewVariables.Skip.Name} and {CollectionProcessingObject.Variables.RecordCount.Name} <= {ImportFromCsvPreviewVariables.Skip.Name} + {ImportFromCsvPreviewVariables.Count.Name})");
                sb.AppendLine($"&{Grid.GetBaseTrn().Name} = new()");
            }
        }

        /// <summary>
        /// The emitted block sits inside the If from BeforeRow, so with ValidateData true every row
        /// is added. With ValidateData false, only rows in the Skip/Count window are added.
        /// </summary>
        public override void AfterRow(StringBuilder sb)
        {
            base.AfterRow(sb);

            if (Grid.GetBaseTrn().IsBusinessComponent)
            {
                sb.AppendLine($"&{GetBCCollectionVariableName()}.Add(&{Grid.GetBaseTrn().Name})");

                sb.AppendLine($"If {ImportFromCsvPreviewVariables.ValidateData.Name}");
                sb.AppendLine($"&{Grid.GetBaseTrn().Name}.Check()");

                sb.AppendLine($"If &{Grid.GetBaseTrn().Name}.Fail()");

                // On failure, a formatted row error is logged, ErrorCount is incremented, and
                // every message from the instance is copied into Messages.
                AddErrorMessage($"Format(\"{"K2BT_ErrorsFoundImportingRow"}\", {CollectionProcessingObject.Variables.RecordCount.Name}.toString().trim())", sb);
                sb.AppendLine($"{CollectionProcessingObject.Variables.ErrorCount.Name}+=1");
                sb.AppendLine($"For {StandardVariables.Message.Name} in &{Grid.GetBaseTrn().Name}.GetMessages()");
                sb.AppendLine($"{StandardVariables.Messages.Name}.Add({StandardVariables.Message.Name})");
                sb.AppendLine($"EndFor");
                // Under the StopOnError policy, the generated procedure returns at the first
                // failed row. Otherwise it continues with the next row.
                if (Grid.ImportErrorManagementPolicy == ImportErrorManagementPolicyOptions.StopOnError)
                    sb.AppendLine($"return");

                // The three EndIfs close, in order, the Fail check, the ValidateData check and the
                // row condition opened in BeforeRow.
                sb.AppendLine($"EndIf");
                sb.AppendLine($"EndIf");
                sb.AppendLine($"EndIf");
            }
        }
    
        /// <summary>
        /// Adds the three preview variables first, then the collection variable for business
        /// components, then every variable from the base class.
        /// </summary>
        public override IEnumerable<VariableDefinition> ImplementationVariablesDefinition
        {
            get
            {
                yield return ImportFromCsvPreviewVariables.ValidateData;
                yield return ImportFromCsvPreviewVariables.Skip;
                yield return ImportFromCsvPreviewVariables.Count;

                if (Grid.GetBaseTrn().IsBusinessComponent)
                    yield return GetOutputCollectionVariableDefinition();

                foreach (var varDef in base.ImplementationVariablesDefinition)
                    yield return varDef;
            }
        }

        private VariableDefinition GetOutputCollectionVariableDefinition()
        {
            // A collection variable typed by the base transaction. Its name always matches the
            // name used in the generated code.
            return new VariableDefinition(GetBCCollectionVariableName(), Grid.GetBaseTrn()) { IsCollection = true };
        }

        private string GetBCCollectionVariableName()
        {
            // For example, a base transaction named Customer gives CustomerCollection.
            return $"{Grid.GetBaseTrn().Name}Collection";
        }

        static class ImportFromCsvPreviewVariables
        {
            /// <summary>
            /// Skip and Count are numeric with length 10, and ValidateData is Boolean.
            /// </summary>
            public static readonly VariableDefinition Skip = new(nameof(Skip), FieldDefinition.DataTypes.Numeric, 10);
            public static readonly VariableDefinition Count = new(nameof(Count), FieldDefinition.DataTypes.Numeric, 10);
            public static readonly VariableDefinition ValidateData = new(nameof(ValidateData), FieldDefinition.DataTypes.Boolean);
        }
    }
}
