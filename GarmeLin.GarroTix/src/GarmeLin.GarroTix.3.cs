/*
 * Rewrites a pattern instance XML document in place before import. GlobalReplacement is the entry
 * point: it runs a fixed chain of conversions on the same XmlDocument, so each step sees the edits
 * made by the steps before it. The steps shown here move report paper settings onto the modes
 * node, reconcile report columns with the attribute list, rename events and subroutines, and
 * flatten line breaks in conditions. GlobalPreInstanceValidation separately checks domain
 * properties on variables, filter attributes and attributes.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Linq;
	using Jalnora.Architecture.BL.Framework;
	using Jalnora.Architecture.Common.Collections;
	using Jalnora.Architecture.Common.Descriptors;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.EventBus;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Architecture.Language.Services;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Diagnostics;
	using Jalnora.Common.Helpers.Structures;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Udm.Framework;
	using Jalnora.Udm.Framework.Dependencies;
	using Jalnora.Udm.Framework.References;
	using GarmeLin.WorkWithDevices;
	using System.Xml;
	using Jalnora.Packages.Patterns;
	using Jalnora.Packages.Patterns.Objects;
	using Jalnora.Packages.Patterns.PatternModel;
	using Jalnora.Packages.Patterns.Custom;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.CustomGenerator;
	using Jalnora.SELDAZO.Common;
	using Jalnora.Genexus.Common.TextBlocks.ExtensionMethods;
	using GarmeLin.SELDAZO.Common;
	using Connector;
	using Jalnora.Genexus.Common.Parts.WebPanel;
	using Jalnora.Genexus.Common.Parts.WorkPanel;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Packages.Patterns.PatternModel.Model;
	using Jalnora.Genexus.Common.TextBlocks;
	using Jalnora.Packages.Patterns.Metadata;
	using Jalnora.Architecture.Common.Helpers;
	
	internal class TalroVo : PatternImportHelper
	{
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement report in instanceFile.SelectNodes("//report"))
			{
				XmlAttribute paperType = instanceFile.CreateAttribute("paperType");
				XmlAttribute orientation = instanceFile.CreateAttribute("orientation");
				// Expects each report to have a modes child and both paperType and orientation
				// attributes. Empty attributes are appended to modes first, then filled with the
				// report's values.
				report.SelectSingleNode("modes").Attributes.Append(paperType);
				report.SelectSingleNode("modes").Attributes.Append(orientation);
				report.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;
				if (report.SelectNodes("reportAttribute").Count > 0) //Only when export is made, two tags exists: <attributes> and <reportAttribute>
				{
					// Every existing attribute starts as WorkWithAndExport, and the matching step
					// below can raise it to All.
					foreach (XmlNode att in report.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = instanceFile.CreateAttribute("UseIn");
						((XmlNode)att).Attributes.Append(useIn);
						((XmlNode)att).Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				// Each reportAttribute either upgrades a matching attribute or is added as a new
				// one.
				foreach (XmlElement reportAtr in report.SelectNodes("reportAttribute"))
				{
					bool foundinAttributes = false;
					//Compares the name of the attribute in reportAttribute with the name of a recently created attribute in the transaction
					foreach (XmlNode attSearch in report.SelectNodes("attributes/attribute"))
					{
						// Only attributes carrying noSkip are matched. Elements appended below for
						// earlier reportAttributes lack noSkip, so they are never matched again.
						if (((XmlNode)attSearch).Attributes["noSkip"] == null)
							continue;
						// The reportAttribute name is resolved through GetNameWithPrefixFromGuid,
						// while the attribute side is compared as stored. UseIn exists here
						// because this loop only runs when reportAttribute nodes exist, which is
						// exactly when the earlier loop added UseIn.
						if (this.GetNameWithPrefixFromGuid(((XmlNode)reportAtr).Attributes["name"].Value) == ((XmlNode)attSearch).Attributes["attribute"].Value)
						{
							foundinAttributes = true;
							((XmlNode)attSearch).Attributes["UseIn"].Value = "All";
						}
					}
					//If the name is not found, then the reportAttribute is an omitted one, and we create it
					if (!foundinAttributes)
					{
						// The new element keeps the unresolved reportAttribute name and is marked
						// Report only. Its property values are then converted like those of any
						// other attribute.
						XmlElement newAtt = (XmlElement)instanceFile.CreateElement("attribute");
						report.SelectSingleNode("attributes").AppendChild(newAtt);
						XmlAttribute atr1 = instanceFile.CreateAttribute("attribute");
						atr1.Value = ((XmlNode)reportAtr).Attributes["name"].Value;
						XmlAttribute atr2 = instanceFile.CreateAttribute("description");
						atr2.Value = ((XmlNode)reportAtr).Attributes["description"].Value;
						XmlAttribute atr3 = instanceFile.CreateAttribute("UseIn");
						atr3.Value = "Report";
						((XmlNode)newAtt).Attributes.Append(atr3);
						((XmlNode)newAtt).Attributes.Append(atr1);
						((XmlNode)newAtt).Attributes.Append(atr2);
						ConvertPropertiesValaues((XmlNode)newAtt, "attribute", ObjClass.Attribute);
					}
				}
			}
		}
		
	
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			NodesToUpperCase(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement eventChild in instanceFile.SelectNodes("//eventOrSub"))
			{
				// Subroutines are retyped to Sub, and the quotes around their names are removed.
				if (((XmlNode)eventChild).Attributes["type"].Value == "Subroutine")
				{
					((XmlNode)eventChild).Attributes["type"].Value = "Sub";
					if (((XmlNode)eventChild).Attributes["name"].Value.StartsWith("'") && ((XmlNode)eventChild).Attributes["name"].Value.EndsWith("'"))
						((XmlNode)eventChild).Attributes["name"].Value = ((XmlNode)eventChild).Attributes["name"].Value.Substring(1, ((XmlNode)eventChild).Attributes["name"].Value.Length - 2);
				}
				else if (((XmlNode)eventChild).Attributes["name"].Value == "NewControl.Click")
				{
					((XmlNode)eventChild).Attributes["name"].Value = "'DoInsert'";
				}
			}
		}
		
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// The same validation runs over three node sets: variables inside variables elements,
			// filter attributes, and attribute elements anywhere in the document.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}
		
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			ReplaceTrnNodeWithSELDAZOTrnNode (instanceFile);
			ReplaceEmptyValueParametersWithEmptyString(instanceFile);
			ChangeVariableDefinition(instanceFile);
			ConvertStandardActionPrintAndExcelToModes (instanceFile); 
			ConvertLink (instanceFile);
			ConvertSelectionViewAndTabsParameters (instanceFile);
			ConvertAttributesAndVariables (instanceFile);
			ConvertOrderAttributes (instanceFile);
			ConvertFilters (instanceFile);
			ConvertActions (instanceFile);
			ConvertComponentSection (instanceFile);
			ConvertReportAttributes (instanceFile);
			ConvertEventsAndSubs (instanceFile);
			ReplaceUDPCondition (instanceFile);
			AddEntityManager (instanceFile);
			ConverParameters (instanceFile);
			// This step runs last, so it covers condition values as every earlier step left them.
			RemoveLinesInAllConditions(instanceFile);
		}

		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				// Conditions without a value attribute are skipped. Only CRLF pairs are replaced,
				// so "A > 1\r\nand B" becomes "A > 1 and B", while a lone newline stays.
				if (((XmlNode)condition).Attributes["value"] != null)
					((XmlNode)condition).Attributes["value"].Value = ((XmlNode)condition).Attributes["value"].Value.Replace("\r\n", " ");
			}
		}
	}
}
