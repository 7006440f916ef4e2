/*
 * Rewrites a pattern instance XML document in place during an import. GlobalReplacement calls a
 * fixed sequence of conversion steps on the same XmlDocument. Report settings are copied onto the
 * sibling "modes" node, and report attributes are merged into the sibling attribute list. Event
 * nodes become "eventOrSub" with normalized subroutine names, and condition values are flattened
 * to a single line. GlobalPreInstanceValidation runs domain property checks on variables, filter
 * attributes and attributes.
 */
using System;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Entities;
using Artech.Common.Helpers;
using Artech.Architecture.Language.Helpers;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Common.Packages;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement xmlElement in instanceFile.SelectNodes("//report"))
			{
				XmlAttribute xmlAttribute = xmlElement.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute xmlAttribute2 = xmlElement.OwnerDocument.CreateAttribute("orientation");
				// Both attributes are created on the sibling "modes" node and then given the
				// report's values. XmlAttributeCollection.Append replaces an existing attribute
				// with the same name rather than adding a second one.
				xmlElement.ParentNode.SelectSingleNode("modes").Attributes.Append(xmlAttribute);
				xmlElement.ParentNode.SelectSingleNode("modes").Attributes.Append(xmlAttribute2);
				xmlElement.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = xmlElement.Attributes["paperType"].Value;
				xmlElement.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = xmlElement.Attributes["orientation"].Value;


				// Every listed attribute gets UseIn "WorkWithAndExport" first. This makes sure
				// UseIn exists before the loop below overwrites it, since that loop only runs when
				// report attributes exist.
				if (xmlElement.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode xml in xmlElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute xmlAttribute3 = xml.OwnerDocument.CreateAttribute("UseIn");
						xml.Attributes.Append(xmlAttribute3);
						xml.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				// Each report attribute is compared only with listed attributes that carry noSkip.
				// Its reference name is checked against the attribute name resolved in
				// currentModel.
				foreach (XmlElement xmlElement2 in xmlElement.SelectNodes("reportAttribute"))
				{
					bool isGrid = false;

					foreach (XmlNode xmlNode in xmlElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						if (xmlNode.Attributes["noSkip"] == null)
						{
							continue;
						}

						if (GetReferenceName(xmlElement2.Attributes["name"].Value) != GetAttributeName(xmlNode.Attributes["attribute"].Value, currentModel))
						{
							continue;
						}

						// Every noSkip attribute that matches is set to "All", not just the first
						// one, and the report attribute then counts as found.
						xmlNode.Attributes["UseIn"].Value = "All";
						isGrid = true;
					}
					// An unmatched report attribute is added to the list as a new attribute with
					// UseIn "Report", copying its name and description.
					if (!isGrid)
					{
						XmlElement xmlNode2 = xmlElement.OwnerDocument.CreateElement("attribute");
						xmlElement.ParentNode.SelectSingleNode("attributes").AppendChild(xmlNode2);
						XmlAttribute xmlAttribute4 = xmlNode2.OwnerDocument.CreateAttribute("attribute");
						xmlAttribute4.Value = xmlElement2.Attributes["name"].Value;
						XmlAttribute xmlAttribute5 = xmlNode2.OwnerDocument.CreateAttribute("description");
						xmlAttribute5.Value = xmlElement2.Attributes["description"].Value;

						XmlAttribute xmlAttribute3 = xmlNode2.OwnerDocument.CreateAttribute("UseIn");
						xmlAttribute3.Value = "Report";
						xmlNode2.Attributes.Append(xmlAttribute3);
						xmlNode2.Attributes.Append(xmlAttribute4);
						xmlNode2.Attributes.Append(xmlAttribute5);
						base.ReconnectReferences(xmlNode2, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// The loop below selects "eventOrSub", so it only sees nodes after this rename.
			RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (XmlElement xmlElement in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (xmlElement.Attributes["type"].Value == "Subroutine")
				{
					xmlElement.Attributes["type"].Value = "Sub";
					// Surrounding single quotes are stripped only when the name has them at both
					// ends, for example "'Load'" becomes "Load".
					if (xmlElement.Attributes["name"].Value.StartsWith("'") && xmlElement.Attributes["name"].Value.EndsWith("'"))
					{
						xmlElement.Attributes["name"].Value = xmlElement.Attributes["name"].Value.Substring(1, xmlElement.Attributes["name"].Value.Length - 2);
					}
				}
				else if (xmlElement.Attributes["name"].Value == "NewControl.Click")
				{
					// This event is renamed to the quoted sub name, but its type attribute is left
					// unchanged.
					xmlElement.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// All steps work on the same document in this order, so each one sees the changes made
			// by the steps before it.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode xmlNode in instanceFile.SelectNodes("//condition"))
			{
				// Conditions without a value attribute are left untouched.
				if (xmlNode.Attributes["value"] == null)
				{
					continue;
				}
				// Only CRLF pairs are replaced, for example "A\r\nB" becomes "A B". A lone "\n"
				// stays as it is.
				xmlNode.Attributes["value"].Value = xmlNode.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}
	}
}
