/*
 * Rewrites a pattern instance XML document in place, reshaping its report settings, event and
 * subroutine nodes and condition values. GlobalReplacement runs a fixed sequence of conversion
 * steps on one shared XmlDocument, so each step sees the changes made by the steps before it.
 * GlobalPreInstanceValidation is a separate entry point that passes three groups of nodes to
 * ValidateDomainProperty. The helpers called without a receiver, and currentModel, come from the
 * PatternImportHelper base class.
 */
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.ReferencesHelpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Language.Management;
using Jalnora.SELDAZO.ObjectDesigner.UI.WinForms;
using Artech.Packages.Patterns.Events;
using Artech.Architecture.Common.Exports;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Xsl;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.BL.Framework.Services.Deploy;
using LanviRa.Utils;
using Connector;
using Artech.Packages.Patterns.Custom.Events;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Selects every report element anywhere in the document; the parent of each one must
			// have a modes child and an attributes child, or the later lookups fail.
			XmlNodeList nodes = instanceFile.DocumentElement.SelectNodes("//report");

			foreach (XmlElement node in nodes)
			{
				XmlAttribute paperType = instanceFile.CreateAttribute("paperType");
				XmlAttribute orientation = instanceFile.CreateAttribute("orientation");

				// XmlAttributeCollection.Append replaces an existing attribute of the same name,
				// so repeated reports under one parent overwrite the values in modes rather than
				// adding duplicates.
				node.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				node.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);

				// The report itself must carry paperType and orientation, because their values are
				// copied onto modes.
				node.ParentNode.SelectSingleNode("modes").Attributes["paperType"].InnerText = node.Attributes["paperType"].InnerText;
				node.ParentNode.SelectSingleNode("modes").Attributes["orientation"].InnerText = node.Attributes["orientation"].InnerText;



				//Add implicit attributes to reports with useIn
				if (node.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attributeNode in node.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute UseIn = instanceFile.CreateAttribute("UseIn");
						attributeNode.Attributes.Append(UseIn);
						attributeNode.Attributes["UseIn"].InnerText = "WorkWithAndExport";
					}
				}

				foreach (XmlElement reportAttribute in node.SelectNodes("reportAttribute"))
				{
					bool found = false;
					foreach (XmlNode attributeNode in node.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only entries marked noSkip can match, and both names are resolved to
						// real names before they are compared. UseIn already exists here because
						// the loop above ran for this report.
						if (attributeNode.Attributes["noSkip"] != null)
						{
							if (this.ResolveAttributeName(reportAttribute.Attributes["name"].InnerText) == Patterns.K2B.Common.ModelSpreadsheetHelper.ToRealName(attributeNode.Attributes["attribute"].InnerText, currentModel))
							{
								attributeNode.Attributes["UseIn"].InnerText = "All";
								// There is no break, so every matching noSkip entry is set to All.
								found = true;
							}
						}
					}
					if (!found)
					{
						// A report attribute with no match becomes a new attribute element, used
						// only in the report, holding its name and description.
						XmlElement newNode = (XmlElement)node.OwnerDocument.CreateElement("attribute");
						node.ParentNode.SelectSingleNode("attributes").AppendChild(newNode);

						XmlAttribute nameAttr = node.OwnerDocument.CreateAttribute("attribute");
						nameAttr.InnerText = reportAttribute.Attributes["name"].InnerText;
						XmlAttribute descAttr = node.OwnerDocument.CreateAttribute("description");
						descAttr.InnerText = reportAttribute.Attributes["description"].InnerText;
						XmlAttribute useInAttr = node.OwnerDocument.CreateAttribute("UseIn");
						useInAttr.InnerText = "Report";
						newNode.Attributes.Append(useInAttr);
						newNode.Attributes.Append(nameAttr);

						newNode.Attributes.Append(descAttr);

						ValidateDomainProperty(newNode, "attribute", ObjClass.Attribute);
					}
				}
			}
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			//rename eventOrSub tag
			ReplaceNodeWithOtherNode(instanceFile.DocumentElement, "//event", "eventOrSub");

			XmlNodeList eventsAndSubs = instanceFile.DocumentElement.SelectNodes("//eventOrSub");

			foreach (XmlElement eventOrSub in eventsAndSubs)
			{
				if (eventOrSub.Attributes["type"].InnerText == "Subroutine")
				{
					eventOrSub.Attributes["type"].InnerText = "Sub";
					// Strips one pair of surrounding single quotes, for example 'Refresh' becomes
					// Refresh.
					if (eventOrSub.Attributes["name"].InnerText.StartsWith("'") && eventOrSub.Attributes["name"].InnerText.EndsWith("'"))
					{
						eventOrSub.Attributes["name"].InnerText = eventOrSub.Attributes["name"].InnerText.Substring(1, eventOrSub.Attributes["name"].InnerText.Length - 2);
					}
				}
				else if (eventOrSub.Attributes["name"].InnerText == "NewControl.Click")
				{
					// Any non-subroutine named NewControl.Click becomes the quoted name
					// 'DoInsert'.
					eventOrSub.Attributes["name"].InnerText = "'DoInsert'";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// Each XPath selects nodes across the whole document, so every match is validated.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");

			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");

			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// The order matters, because every step edits the same document that the later steps
			// read.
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
			// Runs last, so it sees every condition left by the earlier steps.
			RemoveLinesInAllConditions(instanceFile);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode conditionNode in instanceFile.SelectNodes("//condition"))
			{
				if (conditionNode.Attributes["value"] != null)
				{
					// Only CRLF pairs are replaced, for example "A\r\nB" becomes "A B"; a lone \n
					// stays as it is.
					conditionNode.Attributes["value"].InnerText = conditionNode.Attributes["value"].InnerText.Replace("\r\n", " ");
				}
			}
		}

	}
}
