/*
 * Validates and then rewrites a pattern instance XmlDocument in place. The three validation calls
 * check variables, filter attributes and attributes, and GlobalReplacement runs a fixed chain of
 * conversion passes over that same document. The passes shown here rename event nodes, append an
 * explicit K2BBoolean.True comparison to conditions that are bare udp calls, and flatten CRLF
 * pairs in condition values. Each pass reads whatever the earlier passes left, so the call order
 * is part of the result.
 */
using System;
using System.Text.RegularExpressions;
using Artech.Packages.Patterns.Custom;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Global changes
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		/// <summary>
		/// Every pass mutates the one shared document, so reordering these calls changes what later
		/// passes find. RemoveLinesInAllConditions is last, so it sees condition elements as all
		/// earlier passes left them.
		/// </summary>
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			ReplaceTrnNodeWithK2BTrnNode(instanceFile);
			ReplaceEmptyValueParametersWithEmptyString(instanceFile);
			ChangeVariableDefinition(instanceFile);
			ConvertStandardActionPrintAndExcelToModes(instanceFile);
			ConvertLink(instanceFile);
			ConvertSelectionViewAndTabsParameters(instanceFile);
			ConvertAttributesAndVariables(instanceFile);
			ConvertOrderAttributes(instanceFile);
			ConvertFilters(instanceFile);
			ConvertActions(instanceFile);
			ConvertComponentSection(instanceFile);
			ConvertReportAttributes(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			ReplaceUDPCondition(instanceFile);
			AddEntityManager(instanceFile);
			ConverParameters(instanceFile);
			RemoveLinesInAllConditions(instanceFile);
		}

		#endregion


		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// The renaming has to come first, because the loop below selects only eventOrSub
			// elements.
			RenameElements(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement eventOrSub in instanceFile.SelectNodes("//eventOrSub"))
			{
				// A node without a type or name attribute gives a null attribute here, and the
				// resulting exception ends the whole pass.
				if (eventOrSub.Attributes["type"].Value.Equals("Subroutine"))
				{
					eventOrSub.Attributes["type"].Value = "Sub";
					string text = eventOrSub.Attributes["name"].Value;
					// Subroutine names lose one pair of surrounding quotes, so 'MySub' becomes
					// MySub.
					if (text.StartsWith("'") && text.EndsWith("'"))
					{
						eventOrSub.Attributes["name"].Value = text.Substring(1, text.Length - 2);
					}
				}
				else if (eventOrSub.Attributes["name"].Value.Equals("NewControl.Click"))
				{
					// Unlike the subroutine names above, this renamed event keeps its surrounding
					// quotes.
					eventOrSub.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		/// <summary>
		/// A condition counts as a bare udp call when, after trimming, it is "udp(...)" or is a
		/// name starting with a letter, with no spaces, ending in ".udp(...)". For example,
		/// "Cust.udp(&amp;Id)" becomes "Cust.udp(&amp;Id) = K2BBoolean.True". The match tests the
		/// trimmed text, but the suffix is appended to the untrimmed value.
		/// </summary>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string cond = "";
			// Every tab, action and actionInCombo element must carry a condition attribute, or the
			// null attribute throws and the pass stops.
			foreach (XmlNode inTab in instanceFile.SelectNodes("//tab"))
			{
				cond = (string)inTab.Attributes["condition"].Value;
				cond = cond.Trim();
				if (Regex.IsMatch(cond, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(cond, "^udp\\(.*\\)\\s*$"))
				{
					inTab.Attributes["condition"].Value = inTab.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			foreach (XmlNode action in instanceFile.SelectNodes("//action"))
			{
				cond = (string)action.Attributes["condition"].Value;
				cond = cond.Trim();
				if (Regex.IsMatch(cond, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(cond, "^udp\\(.*\\)\\s*$"))
				{
					action.Attributes["condition"].Value = action.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			cond = "";
			foreach (XmlNode inCondition in instanceFile.SelectNodes("//actionInCombo"))
			{
				cond = (string)inCondition.Attributes["condition"].Value;
				cond = cond.Trim();
				if (Regex.IsMatch(cond, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(cond, "^udp\\(.*\\)\\s*$"))
				{
					inCondition.Attributes["condition"].Value = inCondition.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			cond = "";
			foreach (XmlNode modeGroup in instanceFile.SelectNodes("//modes"))
			{
				// On modes elements each condition attribute is optional. A missing one throws
				// inside its own try, the catch ignores it, and the next attribute is still
				// checked.
				try
				{
					cond = (string)modeGroup.Attributes["InsertCondition"].Value;
					cond = cond.Trim();
					if (Regex.IsMatch(cond, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(cond, "^udp\\(.*\\)\\s*$"))
					{
						modeGroup.Attributes["InsertCondition"].Value = modeGroup.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }
				try
				{
					cond = (string)modeGroup.Attributes["UpdateCondition"].Value;
					cond = cond.Trim();
					if (Regex.IsMatch(cond, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(cond, "^udp\\(.*\\)\\s*$"))
					{
						modeGroup.Attributes["UpdateCondition"].Value = modeGroup.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }
				try
				{
					cond = (string)modeGroup.Attributes["DeleteCondition"].Value;
					cond = cond.Trim();
					if (Regex.IsMatch(cond, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(cond, "^udp\\(.*\\)\\s*$"))
					{
						modeGroup.Attributes["DeleteCondition"].Value = modeGroup.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }

				try
				{
					cond = (string)modeGroup.Attributes["DisplayCondition"].Value;
					cond = cond.Trim();
					if (Regex.IsMatch(cond, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(cond, "^udp\\(.*\\)\\s*$"))
					{
						modeGroup.Attributes["DisplayCondition"].Value = modeGroup.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }

				try
				{
					cond = (string)modeGroup.Attributes["ReportCondition"].Value;
					cond = cond.Trim();
					if (Regex.IsMatch(cond, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(cond, "^udp\\(.*\\)\\s*$"))
					{
						modeGroup.Attributes["ReportCondition"].Value = modeGroup.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }
			}
		}

		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			// Only the CRLF pair is replaced, so a lone "\n" or "\r" stays. Condition elements
			// without a value attribute are skipped.
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] != null)
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}


	}
}
