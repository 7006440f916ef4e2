/*
 * Rewrites a pattern instance XML document in place so it can be imported. GlobalReplacement runs
 * a fixed chain of conversion passes over one shared XmlDocument, and each pass finds nodes by
 * XPath and edits their names or attributes. The passes shown here turn event nodes into
 * eventOrSub entries and normalize subroutine names, flatten CRLF line breaks in condition values,
 * and append " = K2BBoolean.True" to conditions that are bare udp calls.
 * GlobalPreInstanceValidation runs domain property checks on variable, filter attribute and
 * attribute nodes. The passes share nothing but the document, so each one sees the edits made by
 * the passes before it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Source.Render;
using Artech.Common.Helpers.GX;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Rules;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.DomainProperty;
using Artech.Udm.Framework.Utils;
using System;
using System.Text.RegularExpressions;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// First asks RenameNodes to rename //event nodes to eventOrSub, then visits every
		/// //eventOrSub node, including any that were already named that way. Each visited node
		/// must carry type and name attributes, because the indexer returns null for a missing one
		/// and the next access throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (var element in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				XmlElement item = (XmlElement)element;

				if (item.Attributes["type"].Value == "Subroutine")
				{
					// convertir Subroutine a Sub
					item.Attributes["type"].Value = "Sub";
					if (item.Attributes["name"].Value.StartsWith("'") && item.Attributes["name"].Value.EndsWith("'"))
					{
						// Strips one quote from each end, so "'Refresh'" (length 9) becomes
						// Substring(1, 7), which is "Refresh".
						item.Attributes["name"].Value = item.Attributes["name"].Value.Substring(1, item.Attributes["name"].Value.Length - 2);
					}
				}
				else if (item.Attributes["name"].Value == "NewControl.Click")
				{
					// This node is not a subroutine, so its type is left unchanged and only the
					// name becomes the quoted 'DoInsert'.
					item.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}
		/// <summary>
		/// Runs the same domain property check over three XPath selections: variables, filter
		/// attributes and plain attributes.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}
		/// <summary>
		/// Order matters because every pass edits the same document. RemoveLinesInAllConditions
		/// runs last, so a CRLF in any condition value that an earlier pass wrote or left in place
		/// is flattened as well.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
		/// <summary>
		/// Replaces only the "\r\n" pair, so a lone "\n" stays. For example "A &gt; 1\r\nand B"
		/// becomes "A &gt; 1 and B". Condition nodes with no value attribute are skipped.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (var element in instanceFile.SelectNodes("//condition"))
			{
				XmlNode item = (XmlNode)element;

				if (item.Attributes["value"] != null)
				{
					item.Attributes["value"].Value = item.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
		}
		/// <summary>
		/// Applies the same two regex tests to tab, action and actionInCombo conditions and to five
		/// mode conditions. A match appends " = K2BBoolean.True" to the untrimmed attribute value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string conditionValue;

			foreach (var element in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				var item = (XmlNode)element;

				// The tab, action and actionInCombo loops have no try block, so one of these nodes
				// without a condition attribute throws and halts the whole pass.
				conditionValue = (string)item.Attributes["condition"].Value;
				conditionValue = conditionValue.Trim();
				// The first pattern needs a leading ASCII letter, then a run without spaces, then
				// ".udp(" and a closing ")" at the end, as in "Customer.udp(&Id)". The second
				// pattern needs the text to begin with "udp(". Matching is case-sensitive. Because
				// ".*" is greedy, "udp(&A) and F(&B)" also matches, since it ends in ")".
				if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
				{
					// Both branches append the same suffix, so the two patterns differ only in
					// which shapes of condition they accept.
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			foreach (var element in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				XmlNode item = (XmlNode)element;

				conditionValue = (string)item.Attributes["condition"].Value;
				conditionValue = conditionValue.Trim();
				if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			foreach (var element in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				XmlNode item = (XmlNode)element;

				conditionValue = (string)item.Attributes["condition"].Value;
				conditionValue = conditionValue.Trim();
				if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			// Each mode condition has its own try block, so a missing attribute throws
			// NullReferenceException, which is swallowed, and the next condition is still
			// processed.
			foreach (var element in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				XmlNode item = (XmlNode)element;

				try
				{
					// InsertCondition "udp(&Mode)" becomes "udp(&Mode) = K2BBoolean.True", while
					// "&X > 0" fails both tests and stays as it is.
					conditionValue = (string)item.Attributes["InsertCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						item.Attributes["InsertCondition"].Value = item.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["InsertCondition"].Value = item.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// UpdateCondition gets the same treatment as InsertCondition. It is tested
					// separately so that its failure cannot skip the remaining conditions.
					conditionValue = (string)item.Attributes["UpdateCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						item.Attributes["UpdateCondition"].Value = item.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["UpdateCondition"].Value = item.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}

				try
				{
					conditionValue = (string)item.Attributes["DeleteCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						item.Attributes["DeleteCondition"].Value = item.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["DeleteCondition"].Value = item.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// DisplayCondition is checked independently, like the other mode conditions,
					// and left unchanged if it is absent or does not match.
					conditionValue = (string)item.Attributes["DisplayCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						item.Attributes["DisplayCondition"].Value = item.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["DisplayCondition"].Value = item.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// ReportCondition is the last mode condition checked. Any exception here is
					// ignored, and the loop moves on to the next modes node.
					conditionValue = (string)item.Attributes["ReportCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						item.Attributes["ReportCondition"].Value = item.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["ReportCondition"].Value = item.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
