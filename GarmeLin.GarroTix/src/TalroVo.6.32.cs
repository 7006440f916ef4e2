/*
 * Rewrites a pattern instance XML document in place during import, in a class derived from
 * PatternImportHelper. GlobalReplacement is the conversion entry point: it calls a fixed sequence
 * of steps on the same XmlDocument, so each step sees the edits made by the ones before it.
 * GlobalPreInstanceValidation passes three XPath selections to ValidateDomainProperty. The steps
 * written here tidy event and subroutine nodes, turn CRLF breaks in condition values into spaces,
 * and turn bare udp(...) conditions into explicit comparisons with K2BBoolean.True.
 */
using Artech.Packages.Patterns.Custom;
using System;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	class TalroVo: PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// The selection below looks for the name eventOrSub that is passed to RenameNodes for
			// the //event nodes, so it has to run after this call.
			RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");
			XmlNodeList eventsAndSubs = instanceFile.SelectNodes("//eventOrSub");
			foreach (XmlElement eventOrSub in eventsAndSubs)
			{	
				if (eventOrSub.GetAttribute("type").Equals("Subroutine"))
				{
					eventOrSub.SetAttribute("type", "Sub");
					// Quotes are stripped only when the name both contains and ends with an
					// apostrophe; then the first and last characters are dropped, so a name
					// written as 'Refresh' with quotes becomes Refresh.
					if (eventOrSub.GetAttribute("name").Contains("'"))
						if (eventOrSub.GetAttribute("name").EndsWith("'"))
							eventOrSub.SetAttribute("name", eventOrSub.GetAttribute("name").Substring(1, eventOrSub.GetAttribute("name").Length - 2));
				}
				else if (eventOrSub.GetAttribute("name").Equals("NewControl.Click"))
				{
					// A handler that is not a subroutine and is named NewControl.Click gets the
					// quoted name 'DoInsert' and keeps its type.
					eventOrSub.SetAttribute("name", "'DoInsert'");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// Every step edits the same document, so this order decides which results each later
			// step sees.
			ConvertAttributesAndVariables(instanceFile);
			ChangeVariableDefinition(instanceFile);
			RemoveLinesInAllConditions(instanceFile); //Condition type properties don't accept return at the end
			ConvertLink(instanceFile); //Conversion of links
			ConverParameters(instanceFile);
			ReplaceEmptyValueParametersWithEmptyString(instanceFile);
			ConvertActions(instanceFile);
			ConvertComponentSection(instanceFile);
			ConvertOrderAttributes(instanceFile);
			ReplaceUDPCondition(instanceFile);
			AddEntityManager(instanceFile);
			ConvertSelectionViewAndTabsParameters(instanceFile);
			ConvertStandardActionPrintAndExcelToModes(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			ConvertFilters(instanceFile);
			ReplaceTrnNodeWithK2BTrnNode(instanceFile);
			ConvertReportAttributes(instanceFile);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			XmlNodeList conditionList = instanceFile.SelectNodes("//condition");
			foreach (XmlNode conditionNode in conditionList)
			{
				// Condition elements without a value attribute are skipped rather than failing. A
				// condition written over two lines becomes one line, with a space where the CRLF
				// pair was.
				if (conditionNode.Attributes["value"] == null)
					continue;
				conditionNode.Attributes["value"].Value = conditionNode.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string udpCondition;
			XmlNodeList allNodes;

			XmlNodeList actionNodeList = instanceFile.SelectNodes("//action");
			foreach (XmlNode actionNode in actionNodeList)
			{
				// Leading spaces are trimmed only for the regex test, and the suffix is appended
				// to the untrimmed stored value. Example: "  Ctx.udp(x)" trims to "Ctx.udp(x)".
				// That matches the first pattern: it starts with a letter, has no whitespace
				// before .udp(, and ends with a parenthesis. The stored value becomes "
				// Ctx.udp(x) = K2BBoolean.True".
				udpCondition = actionNode.Attributes["condition"].Value;
				udpCondition = udpCondition.TrimStart();
				// After the suffix is appended, the value ends in True rather than a closing
				// parenthesis. Neither pattern matches it again, so a second run leaves it
				// unchanged.
				if (Regex.IsMatch(udpCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(udpCondition,"^udp\\(.*\\)\\s*$"))
				{
					actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			// actionInCombo and tab elements get the same test and suffix on their condition
			// attribute.
			XmlNodeList actionInComboNodeList = instanceFile.SelectNodes("//actionInCombo");
			foreach (XmlNode actionInComboNode in actionInComboNodeList)
			{
				udpCondition = actionInComboNode.Attributes["condition"].Value;
				udpCondition = udpCondition.TrimStart();
				if (Regex.IsMatch(udpCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(udpCondition, "^udp\\(.*\\)\\s*$"))
				{
					actionInComboNode.Attributes["condition"].Value = actionInComboNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			allNodes = instanceFile.SelectNodes("//tab"); 
			foreach (XmlNode node in allNodes)
			{
				udpCondition = node.Attributes["condition"].Value;
				udpCondition = udpCondition.TrimStart();
				if (Regex.IsMatch(udpCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(udpCondition, "^udp\\(.*\\)\\s*$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			// Each mode element has five separate condition attributes, and each one is handled in
			// its own try block. When one attribute is absent, the exception is swallowed and the
			// remaining attributes are still checked.
			allNodes = instanceFile.SelectNodes("//modes"); 
			foreach (XmlNode node in allNodes)
			{
				try
				{
					udpCondition = node.Attributes["InsertCondition"].Value;
					udpCondition = udpCondition.TrimStart();
					if (Regex.IsMatch(udpCondition, "^udp\\(.*\\)\\s*$") || Regex.IsMatch(udpCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch(Exception ex) { }
				try
				{
					udpCondition = node.Attributes["UpdateCondition"].Value;
					udpCondition = udpCondition.TrimStart();
					if (Regex.IsMatch(udpCondition, "^udp\\(.*\\)\\s*$") || Regex.IsMatch(udpCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception ex) { }
				try
				{
					udpCondition = node.Attributes["DeleteCondition"].Value;
					udpCondition = udpCondition.TrimStart();
					if (Regex.IsMatch(udpCondition, "^udp\\(.*\\)\\s*$") || Regex.IsMatch(udpCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception ex) { }
				try
				{
					udpCondition = node.Attributes["DisplayCondition"].Value;
					udpCondition = udpCondition.TrimStart();
					if (Regex.IsMatch(udpCondition, "^udp\\(.*\\)\\s*$") || Regex.IsMatch(udpCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception ex) { }
				try
				{
					udpCondition = node.Attributes["ReportCondition"].Value;
					udpCondition = udpCondition.TrimStart();
					if (Regex.IsMatch(udpCondition, "^udp\\(.*\\)\\s*$") || Regex.IsMatch(udpCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception ex) { }
			}
		}
	}
}
