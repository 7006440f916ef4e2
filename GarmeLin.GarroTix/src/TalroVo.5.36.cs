/*
 * Rewrites an imported pattern instance XML document in place, changing element names, attribute
 * values and condition text. GlobalReplacement runs a fixed sequence of conversion steps on one
 * shared XmlDocument, so each step sees what the earlier ones changed. ConvertEventsAndSubs
 * renames event nodes and normalizes subroutine names, and ReplaceUDPCondition turns a bare udp
 * call into an explicit comparison. GlobalPreInstanceValidation checks domain properties on
 * variables, filter attributes and attributes.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// General helper for Import Process
	/// </summary>
	internal partial class TalroVo : PatternImportHelper
	{
		#region replacements for global Pattern
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions( XmlDocument instanceFile )
		{
			// Condition elements at any depth are visited, and those without a value attribute are
			// skipped; for example "a" + NewLine + "b" becomes "a b", but only the exact
			// Environment.NewLine sequence is replaced.
			foreach (XmlNode node in instanceFile.SelectNodes("//condition") )
			{
				if (node.Attributes["value"] != null)
				{
					node.Attributes["value"].Value = node.Attributes["value"].Value.Replace(Environment.NewLine, " ");
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile )
		{
			// The steps run in this order on the same document, and flattening line breaks comes
			// last, so it also covers condition values written by the earlier steps.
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

		#region events and subs conversion
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// The loop below selects by the new name, so it only finds events after this rename
			// has run.
			RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				XmlAttribute nameAttribute = eventOrSub.Attributes["name"];
				// Each eventOrSub is expected to carry both type and name attributes, because both
				// are read without a null check.
				if (eventOrSub.Attributes["type"].Value == "Subroutine")
				{
					eventOrSub.Attributes["type"].Value = "Sub";
					if (nameAttribute.Value.StartsWith("'") && nameAttribute.Value.EndsWith("'"))
					{
						// Strips one pair of surrounding quotes, so "'Refresh'" becomes "Refresh".
						nameAttribute.Value = nameAttribute.Value.Substring(1, nameAttribute.Value.Length - 2);
					}
				}
				else if (nameAttribute.Value == "NewControl.Click")
				{
					// A NewControl.Click event keeps its type and only gets the quoted name
					// 'DoInsert'.
					nameAttribute.Value = "'DoInsert'";
				}
			}
		}
		#endregion

		#region global preinstance replacement
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			
			// Domains inside naird properties (variables, filter attribute and attributes) has to be set before serialization
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement,"//variables/variable");				
			// The "//filterAttribute" and "//attribute" paths match elements at any depth, not
			// only direct children of the root.
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement,"//filterAttribute");
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement,"//attribute");

		}
		#endregion

		#region Udp Condition Replacement

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile )
		{
			// The trimmed text is used only for matching, while the appended text goes onto the
			// untrimmed original value.
			string condition="";
			// if condition is udp(x) changed to (udp(x) = true)
			foreach (XmlNode tabsCondition in instanceFile.SelectNodes("//tab") )
			{
				//conditions in all tabs  
				condition = tabsCondition.Attributes["condition"].Value;
				condition = condition.Trim();
				// The first pattern accepts a prefixed call such as "Customer.udp(Id)", and the
				// second accepts a bare "udp(x)"; the value "udp(x)" becomes "udp(x) =
				// K2BBoolean.True", while "udp(x) and y" is left unchanged because it does not end
				// with ")".
				if(Regex.IsMatch(condition,@"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition,@"^udp\(.*\)\s*$"))
				{

					tabsCondition.Attributes["condition"].Value = 
						tabsCondition.Attributes["condition"].Value+" = K2BBoolean.True";
				}
			}
			// if condition is udp(x) changed to (udp(x) = true)
			foreach (XmlNode xmlNode in instanceFile.SelectNodes("//action") )
			{
				// Every action must have a condition attribute, since a missing one makes this
				// read throw.
				condition = xmlNode.Attributes["condition"].Value;
				condition = condition.Trim();
				if(Regex.IsMatch(condition,@"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition,@"^udp\(.*\)\s*$"))
				{

					xmlNode.Attributes["condition"].Value = 
						xmlNode.Attributes["condition"].Value+" = K2BBoolean.True";
				}
			}
			// if condition is udp(x) changed to (udp(x) = true)
			condition="";
			// Combo actions get the same two-pattern check as tabs and actions.
			foreach (XmlNode xmlNode in instanceFile.SelectNodes("//actionInCombo") )
			{
				condition = xmlNode.Attributes["condition"].Value;
				condition = condition.Trim();
				if(Regex.IsMatch(condition,@"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition,@"^udp\(.*\)\s*$"))
				{

					xmlNode.Attributes["condition"].Value = 
						xmlNode.Attributes["condition"].Value+" = K2BBoolean.True";
				}
			}
			// if condition is udp(x) changed to (udp(x) = true)
			foreach (XmlNode xmlNode in instanceFile.SelectNodes("//modes") )
			{
				//conditions in modes
				try
				{
					// Each mode condition sits in its own try block, so a missing attribute throws
					// and skips only that condition, and the rest are still checked.
					condition = xmlNode.Attributes["InsertCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition,@"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition,@"^udp\(.*\)\s*$"))
					{

						xmlNode.Attributes["InsertCondition"].Value = 
							xmlNode.Attributes["InsertCondition"].Value+" = K2BBoolean.True";
					}
				}
				catch (Exception){}
				try
				{
					condition = xmlNode.Attributes["UpdateCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition,@"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition,@"^udp\(.*\)\s*$"))
					{

						xmlNode.Attributes["UpdateCondition"].Value = 
							xmlNode.Attributes["UpdateCondition"].Value+" = K2BBoolean.True";
					}
				}
				catch (Exception){}
				try
				{
					condition = xmlNode.Attributes["DeleteCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition,@"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition,@"^udp\(.*\)\s*$"))
					{

						xmlNode.Attributes["DeleteCondition"].Value = 
							xmlNode.Attributes["DeleteCondition"].Value+" = K2BBoolean.True";
					}
				}
				catch (Exception){}
				try
				{
					condition = xmlNode.Attributes["DisplayCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition,@"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition,@"^udp\(.*\)\s*$"))
					{

						xmlNode.Attributes["DisplayCondition"].Value = 
							xmlNode.Attributes["DisplayCondition"].Value+" = K2BBoolean.True";
					}
				}
				catch (Exception){}
				try
				{
					condition = xmlNode.Attributes["ReportCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition,@"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition,@"^udp\(.*\)\s*$"))
					{

						xmlNode.Attributes["ReportCondition"].Value = 
							xmlNode.Attributes["ReportCondition"].Value+" = K2BBoolean.True";
					}
				}
				catch (Exception){}
			}
		}
		#endregion			
	}
}
