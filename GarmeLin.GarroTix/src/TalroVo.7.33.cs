/*
 * Rewrites an imported pattern instance XML document in place. The validation hook checks domain
 * properties on variable, filter attribute and attribute nodes. The replacement hook then runs a
 * fixed sequence of conversion steps over the same document, so each step sees the nodes left by
 * the steps before it. Among the steps shown here, event nodes are retyped and renamed, conditions
 * made only of a udp call get an explicit comparison with K2BBoolean.True appended, and CRLF line
 * breaks inside condition values become spaces.
 */
using System;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		public override void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		public override void GlobalReplacement(XmlDocument instanceFile)
		{
			// Order matters because every step mutates the one shared document: for example,
			// RemoveLinesInAllConditions runs last, so it also flattens condition values that
			// earlier conversions produced.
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

		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// The loop below selects only elements named eventOrSub, so it depends on this call
			// first producing them from the event nodes.
			ChangeEventAttribute(instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (XmlElement eventElement in instanceFile.SelectNodes("//eventOrSub"))
			{
				// The type and name attributes are read without null checks, so every eventOrSub
				// element is expected to carry both.
				if (eventElement.Attributes["type"].Value == "Subroutine")
				{
					eventElement.Attributes["type"].Value = "Sub";
					// Strips exactly one pair of surrounding single quotes, so a sub named
					// 'Refresh' becomes Refresh.
					if (eventElement.Attributes["name"].Value.StartsWith("'") && eventElement.Attributes["name"].Value.EndsWith("'"))
					{
						eventElement.Attributes["name"].Value = eventElement.Attributes["name"].Value.Substring(1, eventElement.Attributes["name"].Value.Length - 2);
					}
				}
				else if (eventElement.Attributes["name"].Value == "NewControl.Click")
				{
					// Only this one event name is rewritten, and the new name is written quoted.
					// Other events keep their type and name unchanged.
					eventElement.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				// Conditions without a value attribute are skipped. Each CRLF pair becomes one
				// space, so "A\r\nB" becomes "A B", while a lone \n is left as it is.
				if (condition.Attributes["value"] != null)
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}

		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string conditionValue;
			conditionValue = "";

			foreach (XmlNode node in instanceFile.SelectNodes("//tab"))
			{
				// The patterns are tested on a CRLF-flattened copy, but the value written back is
				// the original text plus the suffix, so its line breaks remain until
				// RemoveLinesInAllConditions.
				conditionValue = node.Attributes["condition"].Value;
				conditionValue = conditionValue.Replace("\r\n", " ");
				// This pattern matches a value that starts with a letter, has no whitespace before
				// .udp(, and ends with ), so "Obj.udp(A)" becomes "Obj.udp(A) = K2BBoolean.True".
				// The continue stops the second test from appending the suffix again.
				if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
				{
					node.Attributes["condition"].Value = $"{node.Attributes["condition"].Value} = K2BBoolean.True";
					continue;
				}
				// This pattern matches a bare udp call and allows trailing whitespace, so "udp(&X)
				// " also matches.
				if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
				{
					node.Attributes["condition"].Value = $"{node.Attributes["condition"].Value} = K2BBoolean.True";
				}
			}
			// Applies the same two tests to action conditions as to tab conditions.
			foreach (XmlNode node in instanceFile.SelectNodes("//action"))
			{
				conditionValue = node.Attributes["condition"].Value;
				conditionValue = conditionValue.Replace("\r\n", " ");
				if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
				{
					node.Attributes["condition"].Value = $"{node.Attributes["condition"].Value} = K2BBoolean.True";
					continue;
				}
				if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
				{
					node.Attributes["condition"].Value = $"{node.Attributes["condition"].Value} = K2BBoolean.True";
				}
			}
			conditionValue = "";

			// Applies the same two tests to actionInCombo conditions.
			foreach (XmlNode node in instanceFile.SelectNodes("//actionInCombo"))
			{
				conditionValue = node.Attributes["condition"].Value;
				conditionValue = conditionValue.Replace("\r\n", " ");
				if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
				{
					node.Attributes["condition"].Value = $"{node.Attributes["condition"].Value} = K2BBoolean.True";
					continue;
				}
				if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
				{
					node.Attributes["condition"].Value = $"{node.Attributes["condition"].Value} = K2BBoolean.True";
				}
			}
			conditionValue = "";

			foreach (XmlNode node in instanceFile.SelectNodes("//modes"))
			{
				// Each of the five mode conditions is optional. A missing attribute throws, the
				// empty catch swallows it, and the remaining conditions are still checked.
				try
				{
					conditionValue = node.Attributes["InsertCondition"].Value;
					conditionValue = conditionValue.Replace("\r\n", " ");
					// The two patterns are joined with ||, so a matching value gets the suffix
					// only once.
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["InsertCondition"].Value = $"{node.Attributes["InsertCondition"].Value} = K2BBoolean.True";
					}
				}
				catch (Exception) { }
				try
				{
					conditionValue = node.Attributes["UpdateCondition"].Value;
					conditionValue = conditionValue.Replace("\r\n", " ");
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["UpdateCondition"].Value = $"{node.Attributes["UpdateCondition"].Value} = K2BBoolean.True";
					}
				}
				catch (Exception) { }
				try
				{
					conditionValue = node.Attributes["DeleteCondition"].Value;
					conditionValue = conditionValue.Replace("\r\n", " ");
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["DeleteCondition"].Value = $"{node.Attributes["DeleteCondition"].Value} = K2BBoolean.True";
					}
				}
				catch (Exception) { }
				try
				{
					conditionValue = node.Attributes["DisplayCondition"].Value;
					conditionValue = conditionValue.Replace("\r\n", " ");
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["DisplayCondition"].Value = $"{node.Attributes["DisplayCondition"].Value} = K2BBoolean.True";
					}
				}
				catch (Exception) { }
				try
				{
					conditionValue = node.Attributes["ReportCondition"].Value;
					conditionValue = conditionValue.Replace("\r\n", " ");
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["ReportCondition"].Value = $"{node.Attributes["ReportCondition"].Value} = K2BBoolean.True";
					}
				}
				catch (Exception) { }
			}
		}
	}
}
