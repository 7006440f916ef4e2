/*
 * Rewrites a loaded XmlDocument in place, with every step reading and changing the same document
 * and no other shared state. GlobalPreInstanceValidation checks three kinds of node.
 * GlobalReplacement then runs a fixed chain of conversions, so each step sees the edits made by
 * the steps before it. The steps shown here rename event nodes and unquote subroutine names, turn
 * CRLF pairs in condition values into spaces, and add a boolean comparison to conditions that are
 * only a udp call.
 */
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{			
		#region Global Replacements
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public  void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
            // Each XPath starts with "//", so it searches the whole document, not just the
            // children of the root element passed in.
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public  void GlobalReplacement(XmlDocument instanceFile)
		{
			// The order here matters, because each call works on the output of the previous ones.
			// RemoveLinesInAllConditions comes last, so condition values written by any earlier
			// step also get their line breaks flattened.
			ReplaceTrnNodeWithSELDAZOTrnNode(instanceFile);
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

		#region Updates To Combine Instance File
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			XmlElement element = instanceFile.DocumentElement;

			RenameNodes(element, "//event", "eventOrSub");

			//Replace event and subroutine nodes with the old names
			foreach (XmlElement eventOrSubName in element.SelectNodes("//eventOrSub"))
			{
				// A Subroutine gets the type "Sub", and one enclosing pair of single quotes is
				// removed from its name, so "'Calc'" becomes "Calc" and "''" becomes an empty
				// string. A node of any other type named "NewControl.Click" is renamed to
				// "'DoInsert'", with the quotes kept.
				if (eventOrSubName.GetAttribute("type") == "Subroutine")
				{
					eventOrSubName.SetAttribute("type", "Sub");
					if (eventOrSubName.GetAttribute("name").StartsWith("'") && eventOrSubName.GetAttribute("name").EndsWith("'")) { eventOrSubName.SetAttribute("name", eventOrSubName.GetAttribute("name").Substring(1, eventOrSubName.GetAttribute("name").Length - 2)); }
				}
				else if (eventOrSubName.GetAttribute("name") == "NewControl.Click") { eventOrSubName.SetAttribute("name", "'DoInsert'"); }
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public  void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			// Only condition nodes that have a value attribute are changed.
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] != null)
				{
					// Only CRLF pairs are replaced, so "a\r\nb" becomes "a b", while a lone "\n"
					// or "\r" stays as it is.
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}

		}

		/// <summary>
		/// Turns a condition that is only a udp call, e.g. "Customer.udp(x)" or "udp(x)", into a
		/// boolean comparison by appending " = SELDAZOBoolean.True". The pattern test uses the
		/// trimmed value, but the suffix is added to the untrimmed one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public  void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string xPathSearch = String.Empty;
			string condition = "";

			xPathSearch = "//tab";
			foreach (XmlNode element in instanceFile.DocumentElement.SelectNodes(xPathSearch))
			{
				// Every tab, action and actionInCombo node must have a condition attribute. If one
				// is missing, Attributes["condition"] is null, .Value throws, and the rest of the
				// method does not run.
				condition = element.Attributes["condition"].Value;
				condition = condition.Trim();
				// The first pattern needs a leading letter and then non-space characters up to
				// ".udp(". After that, ".*" allows anything as long as the value ends in ")". So
				// "Order.udp(1)" matches, and so does "Order.udp(1) And Foo(2)", but "x =
				// Order.udp(1)" does not. The second pattern needs the value to start with "udp(".
				if (!System.Text.RegularExpressions.Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") && !System.Text.RegularExpressions.Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
				{
					continue;
				}
				
				// A value that already has the suffix no longer ends in ")". It fails both
				// patterns, so running the method again does not add the suffix twice.
				element.Attributes["condition"].Value = element.Attributes["condition"].Value + " = SELDAZOBoolean.True";
			}

			xPathSearch = "//action";
			foreach (XmlNode element in instanceFile.DocumentElement.SelectNodes(xPathSearch))
			{
				condition = element.Attributes["condition"].Value;
				condition = condition.Trim();
				if (!System.Text.RegularExpressions.Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") && !System.Text.RegularExpressions.Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
				{
					continue;
				}
				
				element.Attributes["condition"].Value = element.Attributes["condition"].Value + " = SELDAZOBoolean.True";
			}
			
			condition = "";

			xPathSearch = "//actionInCombo";
			foreach (XmlNode element in instanceFile.DocumentElement.SelectNodes(xPathSearch))
			{
				condition = element.Attributes["condition"].Value;
				condition = condition.Trim();
				if (!System.Text.RegularExpressions.Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") && !System.Text.RegularExpressions.Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
				{
					continue;
				}
				
				element.Attributes["condition"].Value = element.Attributes["condition"].Value + " = SELDAZOBoolean.True";
			}
			
			condition = "";

			xPathSearch = "//modes";
			foreach (XmlNode modes in instanceFile.DocumentElement.SelectNodes(xPathSearch))
			{
				// Each of the five mode attributes has its own try block. A missing attribute
				// throws on .Value, the empty catch swallows it, and the other attributes are
				// still checked. The test is written with || here instead of the negated && used
				// above, but it gives the same result.
				try
				{
					condition = modes.Attributes["InsertCondition"].Value;
					condition = condition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["InsertCondition"].Value = modes.Attributes["InsertCondition"].Value + " = SELDAZOBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					condition = modes.Attributes["UpdateCondition"].Value;
					condition = condition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["UpdateCondition"].Value = modes.Attributes["UpdateCondition"].Value + " = SELDAZOBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					condition = modes.Attributes["DeleteCondition"].Value;
					condition = condition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["DeleteCondition"].Value = modes.Attributes["DeleteCondition"].Value + " = SELDAZOBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					condition = modes.Attributes["DisplayCondition"].Value;
					condition = condition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["DisplayCondition"].Value = modes.Attributes["DisplayCondition"].Value + " = SELDAZOBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					condition = modes.Attributes["ReportCondition"].Value;
					condition = condition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["ReportCondition"].Value = modes.Attributes["ReportCondition"].Value + " = SELDAZOBoolean.True";
					}
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion
	}
}
