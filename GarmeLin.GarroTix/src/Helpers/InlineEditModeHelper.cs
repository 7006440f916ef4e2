// The code of the inline edit mode of a grid (edit mode "Inline"), which GarroTixInstance gives the
// grid's standard actions (insert, update, delete and the in-grid save and cancel) and BaseGridObject's variables. The
// row is written through the related transaction as a business component: &<Transaction> is loaded from the row's
// key, takes the row's attributes and is saved; the messages of a failed save are shown in the grid's message control.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Variables = Artech.Genexus.Common.Helpers.Variables;

namespace GarmeLin.GarroTix
{
	public static class InlineEditModeHelper
	{
		private const string ModeVariable = "InlineEditMode";

		public static void DefineVariables(IDictionary<string, string> varDefinitions, Transaction transaction)
		{
			varDefinitions.AddVariable(transaction.Name, Variables.BusinessComponent(transaction.Name, transaction.Name));
			varDefinitions.AddVariable(ModeVariable, "Inline edit mode", eDBType.CHARACTER, 3);
		}

		public static string GetInsertActionCode(Transaction transaction, string gridName, IEnumerable<AttributeElement> attributes, IEnumerable<Attribute> parameters, IEnumerable<string> inGridActionNames, string saveActionName, string cancelActionName)
		{
			var sb = new StringBuilder();
			sb.AppendLine($"&{ModeVariable} = 'INS'");
			sb.AppendLine($"&{transaction.Name} = new()");
			foreach (Attribute parameter in parameters)
				sb.AppendLine($"&{transaction.Name}.{parameter.Name} = {parameter.Name}");
			AppendEditing(sb, inGridActionNames, saveActionName, cancelActionName, true);
			sb.AppendLine($"{gridName}.Refresh()");
			return sb.ToString();
		}

		public static string GetUpdateActionCode(Transaction transaction, IEnumerable<AttributeElement> attributes, IEnumerable<Attribute> parameters, IEnumerable<string> inGridActionNames, string saveActionName, string cancelActionName)
		{
			var sb = new StringBuilder();
			sb.AppendLine($"&{ModeVariable} = 'UPD'");
			sb.AppendLine($"&{transaction.Name}.Load({KeyList(transaction)})");
			AppendEditing(sb, inGridActionNames, saveActionName, cancelActionName, true);
			return sb.ToString();
		}

		public static string GetSaveActionCode(Transaction transaction, string gridName, IEnumerable<AttributeElement> attributes, IEnumerable<Attribute> parameters, string messageControl, bool updateMode, bool insertMode, bool generateAfterTrnMessages)
		{
			var sb = new StringBuilder();
			if (updateMode)
			{
				sb.AppendLine($"If &{ModeVariable} = 'UPD'");
				sb.AppendLine($"\t&{transaction.Name}.Load({KeyList(transaction)})");
				sb.AppendLine("EndIf");
			}
			if (!insertMode)
				sb.AppendLine($"If &{ModeVariable} = 'UPD'");
			foreach (Attribute attribute in attributes.Select(a => a.Attribute).Where(a => a != null && transaction.Structure.Root.GetAttribute(a.Name) != null))
				sb.AppendLine($"\t&{transaction.Name}.{attribute.Name} = {attribute.Name}");
			sb.AppendLine($"\t&{transaction.Name}.Save()");
			sb.AppendLine($"\tIf &{transaction.Name}.Success()");
			sb.AppendLine("\t\tCommit");
			if (generateAfterTrnMessages)
				sb.AppendLine($"\t\t{messageControl}.Caption = '{transaction.Description} saved'");
			sb.AppendLine($"\t\t&{ModeVariable} = ''");
			sb.AppendLine($"\t\t{gridName}.Refresh()");
			sb.AppendLine("\tElse");
			sb.AppendLine($"\t\t{messageControl}.Caption = &{transaction.Name}.GetMessages().ToJson()");
			sb.AppendLine("\tEndIf");
			if (!insertMode)
				sb.AppendLine("EndIf");
			return sb.ToString();
		}

		public static string GetCancelActionCode(string gridName)
		{
			return $"&{ModeVariable} = ''{System.Environment.NewLine}{gridName}.Refresh(){System.Environment.NewLine}";
		}

		public static string GetDeleteAtionCode(Transaction transaction, string gridName, string messageControl, IEnumerable<AttributeElement> attributes, bool generateAfterTrnMessages)
		{
			var sb = new StringBuilder();
			sb.AppendLine($"&{transaction.Name}.Load({KeyList(transaction)})");
			sb.AppendLine($"&{transaction.Name}.Delete()");
			sb.AppendLine($"If &{transaction.Name}.Success()");
			sb.AppendLine("\tCommit");
			if (generateAfterTrnMessages)
				sb.AppendLine($"\t{messageControl}.Caption = '{transaction.Description} deleted'");
			sb.AppendLine($"\t{gridName}.Refresh()");
			sb.AppendLine("Else");
			sb.AppendLine($"\t{messageControl}.Caption = &{transaction.Name}.GetMessages().ToJson()");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		private static string KeyList(Transaction transaction) => string.Join(", ", transaction.Structure.Root.PrimaryKey.Select(a => a.Name));

		private static void AppendEditing(StringBuilder sb, IEnumerable<string> inGridActionNames, string saveActionName, string cancelActionName, bool editing)
		{
			foreach (string action in inGridActionNames)
				sb.AppendLine($"{action}.Visible = {(!editing).ToString().ToLowerInvariant()}");
			sb.AppendLine($"{saveActionName}.Visible = {editing.ToString().ToLowerInvariant()}");
			sb.AppendLine($"{cancelActionName}.Visible = {editing.ToString().ToLowerInvariant()}");
		}
	}
}
