// K2BESTransactionUpdater is called by K2BESPattern (a transaction saved after its structure
// changed), K2BESBuildProcess and K2BESDeleteProcess (UpdateParentObject) and by 012's ValriRexTransactionUpdater
// (the container table's name, the wrapper of a responsive data area, the form's bottom actions). It works as its
// sibling ValriRexTransactionUpdater (012) does: the transaction's own form
// is built by the level contents of Helpers/Transaction/UpdateTransaction (LevelManagerContent over the structure's
// root level, which nothing else builds), between the K2BDataAreaBegin/K2BDataAreaEnd rows of a standard form or
// inside the K2BAbstractTableDataAreaContainer table of a responsive one; the contents' rules and events go into
// fixed K2BES slots of the transaction's rules and events, which Clear removes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Helpers.Slots;
using GarmeLin.GarroTix.Helpers.Transaction.UpdateTransaction;
using LanviRa.Utils.Helpers;

namespace GarmeLin.GarroTix
{
	public static class K2BESTransactionUpdater
	{
		public const string K2BAbstractTableDataAreaContainer = "K2BTableTrnDataAreaContainer";

		private const string RulesSlot = "//+ K2BES.Rules.Fixed";
		private const string EventsSlot = "//+ K2BES.Events.Fixed";
		private const string SlotEnd = "//-";

		/// <summary>
		/// As in ValriRexTransactionUpdater: nothing is applied when the instance fails validation; the design errors
		/// are reported and the transaction is left as it was.
		/// </summary>
		public static void ApplyAfterStructureChange(PatternInstance instance, Transaction trn)
		{
			OutputMessages validationOutput = new OutputMessages();
			if (!new K2BESInstanceValidator().Validate(instance, validationOutput))
			{
				CommonServices.Output.AddAll(validationOutput, false);
				return;
			}
			Apply(instance, trn);
		}

		/// <summary>
		/// The transaction's instance element (or, without one, the settings) says how far the
		/// transaction is updated: not at all, its rules and events only, or also its form (Apply ES
		/// Style keeps what stands outside the data area; Create default rebuilds the whole form).
		/// </summary>
		public static void Apply(PatternInstance instance, KBObject parent)
		{
			Transaction trn = parent as Transaction;
			if (trn == null)
				return;

			GarroTixInstance esInstance = GarroTixInstance.Load(instance);
			TransactionElement trnElement = esInstance.Transactions.FirstOrDefault(t => t.TransactionName == trn.Name);
			string updateTransaction = trnElement?.UpdateTransaction;
			if (string.IsNullOrEmpty(updateTransaction))
				updateTransaction = esInstance.Settings.Transaction.UpdateTransaction;
			if (updateTransaction == TransactionElement.UpdateTransactionValue.DoNotUpdate)
				return;

			LevelManagerContent content = new LevelManagerContent(trn.Structure.Root, esInstance, true);
			if (trnElement != null)
				trnElement.BaseContentHelper = content;

			if (updateTransaction != TransactionElement.UpdateTransactionValue.OnlyRulesAndEvents)
			{
				bool createDefault = updateTransaction == TransactionElement.UpdateTransactionValue.CreateDefault;
				if (esInstance.IsGeneratingResponsive)
					UpdateAbstractWebForm(esInstance, content, trn, createDefault);
				else
					UpdateStandardWebForm(esInstance, content, trn, createDefault);
			}

			trn.Rules.Source = PutSlot(trn.Rules.Source, RulesSlot, content.rules());
			trn.Events.Source = PutSlot(trn.Events.Source, EventsSlot, content.events());
		}

		/// <summary>
		/// Takes out of the transaction the rules and events the updater put in its slots.
		/// </summary>
		public static void Clear(GarroTixInstance instance, Transaction trn)
		{
			if (trn == null)
				return;
			trn.Rules.Source = PutSlot(trn.Rules.Source, RulesSlot, null);
			trn.Events.Source = PutSlot(trn.Events.Source, EventsSlot, null);
		}

		/// <summary>
		/// A fixed slot holds the text; an empty text removes the slot.
		/// </summary>
		private static string PutSlot(string source, string slot, string text)
		{
			BasicParser parser = new BasicParser(source ?? string.Empty);
			if (string.IsNullOrWhiteSpace(text))
				parser.DeleteBlock(new[] { slot }, new[] { SlotEnd });
			else
				FixedSlotHelper.getInstance().putSlot(new[] { slot }, new[] { SlotEnd }, text.TrimEnd(), parser.Length, parser);
			return parser.Text;
		}

		/// <summary>
		/// The markup strictly between the K2BDataAreaBegin and K2BDataAreaEnd rows (siblings of the
		/// begin row); empty when either is missing.
		/// </summary>
		private static string GetDataAreaContent(XmlDocument xhtml)
		{
			XmlNode begin = xhtml.SelectSingleNode(@"//TR[@id=""K2BDataAreaBegin""]");
			if (begin == null || xhtml.SelectSingleNode(@"//TR[@id=""K2BDataAreaEnd""]") == null)
				return string.Empty;
			StringBuilder builder = new StringBuilder();
			for (XmlNode node = begin.NextSibling; node != null; node = node.NextSibling)
			{
				if (node.Attributes?["id"]?.Value == "K2BDataAreaEnd")
					return builder.ToString();
				builder.Append(node.OuterXml);
			}
			return string.Empty;
		}

		private static void UpdateStandardWebForm(GarroTixInstance esInstance, LevelManagerContent content, Transaction trn, bool createDefault)
		{
			SettingsTransactionThemeElement theme = esInstance.Settings.Theme.Transaction;
			XmlDocument currentWebForm = null;
			string currentDataArea = string.Empty;
			if (!createDefault && !string.IsNullOrEmpty(trn.WebForm.EditableContent))
			{
				currentWebForm = new XmlDocument();
				currentWebForm.LoadXml(trn.WebForm.EditableContent);
				currentDataArea = GetDataAreaContent(currentWebForm);
			}

			StringBuilder dataArea = new StringBuilder();
			dataArea.Append(@"<TR><TD>");
			dataArea.Append(content.toHtml(esInstance));
			dataArea.Append(@"</TD></TR>");

			if (string.IsNullOrEmpty(currentDataArea))
			{
				StringBuilder builder = new StringBuilder();
				builder.Append(@"<body>");
				builder.Append(WebFormHelper.BeginSection(theme.SectionTrnMain));
				builder.Append(WebFormHelper.BeginSection(theme.SectionErrorViewer));
				builder.Append(WebForm.ErrorViewer("K2BErrViewer", theme.ErrorViewer));
				builder.Append(WebFormHelper.EndSection());
				builder.Append(WebFormHelper.BeginSection(theme.SectionDataAreaContainer));
				builder.Append(WebForm.BeginTable(K2BAbstractTableDataAreaContainer, theme.TableDataAreaContainer, 0, 0));
				builder.Append(@"<TR id=""K2BDataAreaBegin""><TD></TD></TR>");
				builder.Append(dataArea);
				builder.Append(@"<TR id=""K2BDataAreaEnd""><TD></TD></TR>");
				builder.Append(WebForm.EndTable());
				builder.Append(WebFormHelper.EndSection());
				builder.Append(WebFormHelper.BeginSection(theme.SectionActionsBottom));
				builder.Append(WebForm.BeginTable("ActionsContainerButtons", theme.TableActionsBottom, 0, 0));
				builder.Append(@"<TR><TD>");
				foreach (IActionImplementation action in GenerateTransactionActions(esInstance.Settings).Values)
					builder.Append(action.ToHtml());
				builder.Append(@"</TD></TR>");
				builder.Append(WebForm.EndTable());
				builder.Append(WebFormHelper.EndSection());
				builder.Append(WebFormHelper.EndSection());
				builder.Append(@"</body>");
				trn.WebForm.EditableContent = builder.ToString();
			}
			else
			{
				// Only the rows between the markers are replaced; the rest of the form stays as the
				// user left it.
				XmlNode begin = currentWebForm.SelectSingleNode(@"//TR[@id=""K2BDataAreaBegin""]");
				XmlNode end = currentWebForm.SelectSingleNode(@"//TR[@id=""K2BDataAreaEnd""]");
				while (begin.NextSibling != null && begin.NextSibling != end)
					begin.ParentNode.RemoveChild(begin.NextSibling);
				XmlDocument newRows = new XmlDocument();
				newRows.LoadXml(dataArea.ToString());
				begin.ParentNode.InsertAfter(currentWebForm.ImportNode(newRows.DocumentElement, true), begin);
				trn.WebForm.EditableContent = currentWebForm.OuterXml;
			}
			trn.WebForm.EditableToStored(new OutputMessages());
		}

		/// <summary>
		/// When the form already has the container table, only its content is rebuilt; otherwise the
		/// whole form is the wrapped data area.
		/// </summary>
		private static void UpdateAbstractWebForm(GarroTixInstance esInstance, LevelManagerContent content, Transaction trn, bool createDefault)
		{
			string dataArea = content.ToAbstractLayout(esInstance);
			XmlNode container = null;
			if (!createDefault && !string.IsNullOrEmpty(trn.WebForm.EditableContent))
			{
				XmlDocument currentWebForm = new XmlDocument();
				currentWebForm.LoadXml(trn.WebForm.EditableContent);
				container = currentWebForm.SelectSingleNode(string.Format("//table[@controlName='{0}']", K2BAbstractTableDataAreaContainer));
			}

			if (container != null)
			{
				container.InnerXml = dataArea;
				trn.WebForm.EditableContent = container.OwnerDocument.OuterXml;
			}
			else
			{
				trn.WebForm.EditableContent = WrapDataAreaAbstractWebForm(esInstance.Settings, dataArea);
			}
			trn.WebForm.EditableToStored(new OutputMessages());
		}

		/// <summary>
		/// The whole responsive form of a transaction: the error viewer, the data area container
		/// table holding the given rows, and the bottom actions.
		/// </summary>
		public static string WrapDataAreaAbstractWebForm(GarroTixSettings settings, string dataAreaContent)
		{
			SettingsTransactionThemeElement theme = settings.Theme.Transaction;
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginTable("K2BTrnMainTable", theme.SectionTrnMain));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell("K2BErrViewerCell", null));
			sb.Append(WebLayoutHelper.ErrorViewer("K2BErrViewer"));
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell("K2BDataAreaContainerCell", null));
			sb.Append(WebLayoutHelper.BeginTable(K2BAbstractTableDataAreaContainer, theme.TableDataAreaContainer));
			sb.Append(dataAreaContent);
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell("K2BActionsBottomCell", null));
			sb.Append(WebLayoutHelper.BeginTable("ActionsContainerButtons", theme.TableActionsBottom));
			sb.Append(WebLayoutHelper.BeginTableRow());
			foreach (IActionImplementation action in GenerateTransactionActions(settings).Values)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(action.ToAbstractLayout());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			return sb.ToString();
		}

		/// <summary>
		/// The transaction form's own buttons, by control name: confirm, check (when the settings ask
		/// for it) and cancel, on the transaction's standard events, styled by the transaction theme.
		/// </summary>
		public static Dictionary<string, IActionImplementation> GenerateTransactionActions(GarroTixSettings settings)
		{
			SettingsTransactionThemeElement theme = settings.Theme.Transaction;
			Dictionary<string, IActionImplementation> actions = new Dictionary<string, IActionImplementation>();
			actions.Add("BtnEnter", new TransactionButton("BtnEnter", theme.ButtonConfirm, "Confirm", "Enter"));
			if (settings.Transaction.GenerateCheckButton)
				actions.Add("BtnCheck", new TransactionButton("BtnCheck", theme.ButtonCheck, "Check", "Check"));
			actions.Add("BtnCancel", new TransactionButton("BtnCancel", theme.ButtonCancel, "Cancel", "Cancel"));
			return actions;
		}

		/// <summary>
		/// A button on one of the transaction's standard events: it needs no code, variables or
		/// security of its own.
		/// </summary>
		private class TransactionButton : IActionImplementation
		{
			private readonly string _name, _themeClass, _caption, _event;

			public TransactionButton(string name, string themeClass, string caption, string eventName)
			{
				_name = name; _themeClass = themeClass; _caption = caption; _event = eventName;
			}

			public string ToHtml() => WebForm.Button(_name, _themeClass, _caption, _event);
			public string ToAbstractLayout() => WebLayoutHelper.Button(_name, _themeClass, _caption, _event);
			public void InitializationCode(ref StringBuilder sb) { }
			public void Event(ref StringBuilder sb) { }
			public void GetConfirmSubroutines(StringBuilder sb) { }
			public void GetSubroutineToCallInConfirmYesEvent(ref StringBuilder sb) { }
			public string ConfirmSubIdValueToSearch() => string.Empty;
			public string ConfirmSubToCall() => string.Empty;
			public void LoadAction(StringBuilder sb) { }
			public void DefineVariable(IDictionary<string, string> varDefinitions) { }
			public string LoadSecurityAction() => string.Empty;
			public string GenerateDisplayActionCode(int position) => string.Empty;
			public string GenerateHideActionCode() => string.Empty;
			public string GetVisibilityCheckCondition() => string.Empty;
		}
	}
}
