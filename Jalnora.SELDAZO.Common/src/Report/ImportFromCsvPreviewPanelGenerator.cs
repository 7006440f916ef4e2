/*
 * Generates a web panel that previews the rows of a CSV import before they are confirmed. The form
 * is the CSV layout object's form with its ImportPreview grid rebuilt to hold one column per
 * importable transaction attribute. The event source is generated text that loads one page of
 * rows, shows an error count, and calls the import procedure on confirm. GetWebForm, GetSource and
 * GetVariables each use the attribute list from GetPreviewGridAttributes and the same variable
 * names, so the names in each output must agree with the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using static LanviRa.Utils.ObjectParts.Rules;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.Report
{
	public class ImportFromCsvPreviewPanelGenerator : IObjectGenerator
	{
		readonly IGrid Grid;
		readonly IImportHelper importHelper;

		public string Id { get { return "ImportFromCsvPreviewPanel"; } }

		public ImportFromCsvPreviewPanelGenerator(IGrid iGrid, IImportHelper baseReport, KBModel model)
		{
			Grid = iGrid;
			this.importHelper = baseReport;
		}

		public string GetWebForm()
		{			
			WebFormPart csvLayoutObject = GetCSVLayoutObject().WebForm;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(csvLayoutObject.EditableContent);

			// The layout must contain a simplegrid named ImportPreview; if it is missing,
			// SelectSingleNode returns null and the calls below throw.
			XmlNode importPreviewNode = doc.SelectSingleNode(@"//simplegrid[@controlName='ImportPreview']");

			var dataItems = new List<XmlNode>();
			// The RowNumber item is the first column and also the template cloned for every
			// attribute column, so the layout must contain it.
			XmlNode rowNumberItemNode = importPreviewNode.SelectSingleNode(@".//item[@attribute='&RowNumber']");
			dataItems.Add(rowNumberItemNode);
			
			//Preview Grid Columns
			foreach (var att in GetPreviewGridAttributes())
			{
				// The deep clone keeps the template's other XML properties and only overwrites the
				// attribute and the title; for example, attribute CustomerName becomes
				// &CustomerName_Column.
				var columnNode = rowNumberItemNode.CloneNode(true);
				columnNode.SetXmlProperty("attribute", $"&{GetGridColumnVariableNameForAttribute(att)}");
				// Each attribute was found by this same case-insensitive name match against
				// ItemsToPrint, so a matching item is expected; First throws if none is found.
				columnNode.SetXmlProperty("titleExp", importHelper.ItemsToPrint().First(i => string.Equals(i.FieldName, att.Name, StringComparison.InvariantCultureIgnoreCase)).Description);
				dataItems.Add(columnNode);
			}

			// The final column order is RowNumber, then the attribute columns, then ViewMessages
			// and MessagesJSon; these two items must also exist in the layout.
			dataItems.Add(importPreviewNode.SelectSingleNode(@".//item[@attribute='&ViewMessages']"));
			dataItems.Add(importPreviewNode.SelectSingleNode(@".//item[@attribute='&MessagesJSon']"));
			
			//remove old xml
			while (importPreviewNode.FirstChild != null)
				importPreviewNode.RemoveChild(importPreviewNode.FirstChild);
			
			//fill with new ones
			foreach (var dataItemNode in dataItems)
				importPreviewNode.AppendChild(dataItemNode);

			// All children were removed before the collected nodes were re-appended, so any grid
			// item not in dataItems is absent from the returned XML.
			return doc.OuterXml;
		}

		public string GetSource()
		{
			Transaction createOrUpdateTrn = Grid.GetBaseTrn();
			string trnEntityFullName = EntitySecurityNameTrnProperty.Instance.GetValue(createOrUpdateTrn);
			var trnName = createOrUpdateTrn.Name;
			
			StringBuilder source = new StringBuilder();
			source.AppendLine("Event Start");
			// The generated Start event calls K2BNotAuthorized with the same arguments when the
			// Insert activity on the base transaction is not authorized.
			source.AppendLine($@"If not K2BIsAuthorizedActivityName.Udp(!""{trnEntityFullName}"",!""{trnName}"", K2BStandardActivityType.Insert, &Pgmname, !"""")");
			source.AppendLine($@"K2BNotAuthorized.Call(!""{trnEntityFullName}"",!""{trnName}"", K2BStandardActivityType.Insert, &Pgmname, !"""")");
			source.AppendLine("EndIf");
			source.AppendLine("EndEvent");			
			
			source.AppendLine($"Event {GetImportPreviewGridControlName()}.Load");				
			// The page size is fixed at 10. For &CurrentPage 3, the preview procedure receives
			// start (3 - 1) * 10 = 20 and count 10.
			source.AppendLine($"{GetImportPreviewObjectName()}.Call(&{ GetFullFileNameVariableName()}, &{GetValidateVariableName()}, (&{GetCurrentPageVariableName()} - 1) * 10, 10, &{GetImportOptionsVariableName()}, &{GetBCCollectionVariableName()}, &{GetRecordCountVariableName()}, &{GetMessagesVariableName()}, {CollectionProcessingObject.Variables.ErrorCount.Name})");
			
			// There are three outcomes. Validating with messages shows the error count and
			// ViewErrors. Validating with no messages shows the no-errors caption. Not validating
			// hides both.
			source.AppendLine($"If &{GetValidateVariableName()} and &{GetMessagesVariableName()}.Count > 0");
			source.AppendLine($@"AmountOfErrorsTB.Caption = format('K2BT_AmountOfErrors', {CollectionProcessingObject.Variables.ErrorCount.Name})");
			source.AppendLine($"AmountOfErrorsTB.Visible = True");
			source.AppendLine($"ViewErrors.Visible = True");
			source.AppendLine("Else");
			source.AppendLine($"If &{GetValidateVariableName()} and &{GetMessagesVariableName()}.Count = 0");
			source.AppendLine($@"AmountOfErrorsTB.Caption = format('K2BT_NoErrorsFound')");
			source.AppendLine($"AmountOfErrorsTB.Visible = True");
			source.AppendLine($"ViewErrors.Visible = False");
			source.AppendLine("Else");
			source.AppendLine($"AmountOfErrorsTB.Visible = False");
			source.AppendLine($"ViewErrors.Visible = False");
			source.AppendLine("EndIf");
			source.AppendLine("EndIf");

			//ROW NUMBER
			source.AppendLine($"If &{GetValidateVariableName()}");
			// When not validating, row numbers continue from the page offset, so on page 3 the
			// first loaded row gets 21 after the increment below.
			source.AppendLine("Else");
			source.AppendLine($"&{GetRowNumberVariableName()} = (&{GetCurrentPageVariableName()} - 1) * 10");
			source.AppendLine("EndIf");

			source.AppendLine($"For &{GetBCVariableName()} in &{GetBCCollectionVariableName()}");
			source.AppendLine($"&{GetRowNumberVariableName()} += 1");
			// While validating, only failed business components are loaded into the grid;
			// otherwise every row on the page is loaded.
			source.AppendLine($"If not &{GetValidateVariableName()} or &{GetBCVariableName()}.Fail()");
			foreach (var att in GetPreviewGridAttributes())
			{
				source.AppendLine($"&{GetGridColumnVariableNameForAttribute(att)} = &{GetBCVariableName()}.{att.Name}");
			}

			source.AppendLine($"&{GetMessagesJSonVariableName()} = &{GetBCVariableName()}.GetMessages().ToJson()");
			// Failed rows show the warning icon in ViewMessages, and each row's messages are kept
			// as JSON in MessagesJSon.
			source.AppendLine($"If &{GetBCVariableName()}.Fail()");
			source.AppendLine($"&{GetViewMessagesVariableName()}.Visible = True");
			source.AppendLine($"&{GetViewMessagesVariableName()}.FromImage({GetWarningIconImageName()})");
			source.AppendLine("Else");
			source.AppendLine($"&{GetViewMessagesVariableName()}.Visible = False");
			source.AppendLine("EndIf");
			
			source.AppendLine("Load");
			source.AppendLine("EndIf");
			
			source.AppendLine("EndFor");

			source.AppendLine($"Do 'DisplayPagingButtons'");

			source.AppendLine("EndEvent");
			source.AppendLine($"Event '{GetConfirmImportEventName()}'");
			// Confirming runs the import procedure on the same file and options, then runs the
			// AfterConfirm subroutine.
			source.AppendLine($"{importHelper.ImportProcedureName}.Call(&{GetFullFileNameVariableName()}, &{GetImportOptionsVariableName()}, &{GetMessagesVariableName()})");
			source.AppendLine($"Do '{GetAfterConfirmSubroutineName()}'");
			source.AppendLine("EndEvent");

			// Events already written in the CSV layout object are parsed and added to the
			// generated source, and then the whole text is indented.
			var events = LayoutObjectEventsHelper.GetParsedMethods(new BasicParser(GetCSVLayoutObject().Events.Source));
			return EventCodeIndenter.IndentEventCode(LayoutObjectEventsHelper.AddEventNodesToObjectSource(source.ToString(), events));			
		}

		private object GetAfterConfirmSubroutineName() => "AfterConfirm";

		private object GetConfirmImportEventName() => "ConfirmImport";

		private string GetWarningIconImageName() => "WarningIcon";

		private string GetViewMessagesVariableName() => "ViewMessages";

		private string GetMessagesJSonVariableName() => "MessagesJSon";

		private string GetMessagesVariableName() => "Messages";

		private string GetRecordCountVariableName() => "RecordCount";

		private string GetImportOptionsVariableName() => "ImportOptions";

		private string GetCurrentPageVariableName() => "CurrentPage";

		private string GetFullFileNameVariableName() => "FullFileName";

		private string GetImportPreviewObjectName() =>importHelper.ImportPreviewProcedureName;

		private string GetValidateVariableName() => "Validate";

		private string GetImportPreviewGridControlName() => "ImportPreview";

		private string GetRowNumberVariableName() => "RowNumber";

		public IEnumerable<VariableDefinition> GetVariables()
		{
			VariablesPart part = GetCSVLayoutObject().Variables;

			// With no variables part, nothing is defined, not even the column or business
			// component variables.
			if (part == null)
				yield break;

			foreach (Variable var in part.Variables.Where(v => !v.IsStandard))
				yield return new VariableDefinition(var.Name, var);
			
			// Defines one variable per preview column, typed by its attribute and named as in the
			// form and source.
			foreach (var att in GetPreviewGridAttributes())
				yield return new VariableDefinition(GetGridColumnVariableNameForAttribute(att), att.Attribute);

			//Define the business component variables
			if (Grid.GetBaseTrn().IsBusinessComponent)
			{
				// These are defined only when the base transaction is a business component. The
				// collection is named after the transaction plus Collection, for example Customer
				// and CustomerCollection.
				yield return new VariableDefinition(GetBCVariableName(), Grid.GetBaseTrn());
				yield return new VariableDefinition(GetBCCollectionVariableName(), Grid.GetBaseTrn()) { IsCollection = true };
			}
		}

		private string GetBCVariableName()
		{
			return Grid.GetBaseTrn().Name;
		}

		public bool ValidItem(ITypedObject typedItem)
		{
			// Only these seven data types can become preview columns; items of any other type are
			// left out.
			return typedItem.Type == eDBType.BOOLEAN ||
				typedItem.Type == eDBType.DATE ||
				typedItem.Type == eDBType.BLOB ||
				typedItem.Type == eDBType.LONGVARCHAR ||
				typedItem.Type == eDBType.NUMERIC ||
				typedItem.Type == eDBType.CHARACTER ||
				typedItem.Type == eDBType.DATE_TIME;
		}

		private IEnumerable<TransactionAttribute> GetPreviewGridAttributes()
		{
			// The query is deferred and calls ItemsToPrint again on each enumeration, so form,
			// source and variables get the same columns only if that list stays stable.
			return importHelper.ItemsToPrint().Where(i => ValidItem(i.GetTypeInfo()))
				.Select(dataItem => GetTransctionAttribute(dataItem, Grid.GetBaseTrn()))
				.Where(att => att != null && !att.IsInferred && att.TableAttribute?.IsFormula == false);			
		}

		public static TransactionAttribute GetTransctionAttribute(IDataItem item, Transaction trn)
		{
			// Searches only the root level of the transaction structure, matching names
			// case-insensitively, and returns null when nothing matches.
			return trn.Structure.Root.Attributes.FirstOrDefault(x => x.Name.Equals(item.FieldName, StringComparison.InvariantCultureIgnoreCase));
		}

		private WebPanel GetCSVLayoutObject()
		{
			// Fetched through LayoutObjectCache by the CSV import layout's entity key and the
			// layout's model, and looked up again by each method that needs it.
			return LayoutObjectCache.GetLayoutObject(Grid.GetLayoutObject().CSVImportLayout.EntityKey, Grid.GetLayoutObject().Layout.Model).Layout;
		}

		private string GetGridColumnVariableNameForAttribute(TransactionAttribute att)
		{
			return att.Attribute.Name + "_Column";
		}

		private string GetBCCollectionVariableName()
		{
			return Grid.GetBaseTrn().Name + "Collection";
		}

		#region IObjectGenerator Members

		bool IObjectGenerator.ShouldGenerateObject()
		{
			return importHelper.ShouldBeGenerated;
		}

		string IObjectGenerator.GetObjectName()
		{
			return importHelper.ImportPreviewWebPanelName;
		}

		Guid IObjectGenerator.GetObjectClass()
		{
			return ObjClass.WebPanel;
		}

		string IObjectGenerator.GetRules()
		{
			return string.Empty;
		}

		void IObjectGenerator.SetProperties(KBObject generatedObject)
		{
			// Security permissions of the generated panel are prefixed with the base transaction's
			// name.
			generatedObject.SetPropertyValue("IntegratedSecurityPermissionPrefix", Grid.GetBaseTrn().Name);
		}

		#endregion
	}
}
