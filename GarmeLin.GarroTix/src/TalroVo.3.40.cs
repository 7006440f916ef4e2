/*
 * Rewrites an XML pattern instance in place so its parameters, variables and Print/Excel actions
 * fit a newer layout. Parameters with an empty name get a quoted empty string. Variable attributes
 * are renamed, then each variable's SDT value is resolved against the shared currentModel and
 * rewritten according to the first kind of object it matches. The inherited PatternImportHelper
 * helpers do the renaming and property updates. Print and Excel actions on selections and tabs
 * become Report and Export modes.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Framework.Commands;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Parser.Descriptor;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Base;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Rules;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
			{
				// An empty name becomes the two-character literal '', so name="" turns into
				// name="''".
				if (string.IsNullOrEmpty(node.Attributes["name"].Value))
					node.Attributes["name"].Value = "''";

			}
		}

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// These renames run before the loop, which reads every variable's SDT and basedOn
			// attributes by their new names.
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			UpdateXmlPropertyToStandardObject(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			AddAttributeIfNotExists(instanceFile.DocumentElement, "//variables/variable", "name");
			AddAttributeIfNotExists(instanceFile.DocumentElement, "//variables/variable", "SDT");

			// Checks run in a fixed order: SDT, SDT in GeneXus.Common, domain, transaction, then
			// the part before the first dot. Each match ends with continue, so only the first
			// match applies.
			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				string sdtName = variableNode.Attributes["SDT"].Value;
				if (sdtName == string.Empty)
					continue;

				SDT object1 = currentModel.GetObject(ObjClass.SDT, new QualifiedName(sdtName)) as SDT;
				// This lookup runs even when object1 is found, but it is used only if object1 is
				// null.
				SDT object2 = currentModel.GetObject(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName)) as SDT;

				if (object1 != null)
				{
					UpdateXmlPropertyToStandardObject((XmlElement)variableNode, "SDT", ObjClass.SDT);
					UpdateSdtProperty((XmlElement)variableNode, "sdt");
					continue;
				}

				if (null != object2)
				{
					// A name such as "Messages" becomes "Messages, GeneXus.Common" before it is
					// converted.
					variableNode.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
					UpdateXmlPropertyToStandardObject((XmlElement)variableNode, "SDT", ObjClass.SDT);
					UpdateSdtProperty((XmlElement)variableNode, "sdt");
					continue;
				}

				// A domain with the SDT's name takes over basedOn, and the name is recorded in the
				// shared sdtConvertedToDomain list. The SDT attribute itself is left as it is.
				if (currentModel.GetObject(ObjClass.Domain, new QualifiedName(sdtName)) != null)
				{
					variableNode.Attributes["basedOn"].Value = sdtName;
					UpdateXmlPropertyToStandardObject((XmlElement)variableNode, "basedOn", ObjClass.Domain);
					sdtConvertedToDomain.Add(sdtName);
					continue;
				}

				Transaction transaction = currentModel.GetObject(new QualifiedName(sdtName)) as Transaction;

				if (transaction != null)
				{
					// Only business-component transactions are converted. Other transactions are
					// left unchanged but still skip the remaining checks.
					if ((bool)transaction.GetPropertyValue("idISBUSINESSCOMPONENT"))
					{
						RenameAttribute((XmlElement)variableNode, "SDT", "transaction");
						UpdateXmlPropertyToStandardObject((XmlElement)variableNode, "transaction", ObjClass.Transaction);
						UpdateSdtProperty((XmlElement)variableNode, "businessComponent");
					}
					continue;
				}
				// For "Customer.Item", both lookups use "Customer". partialParam may be any kind
				// of object, since it is not cast.
				string[] splitSDT = sdtName.Split('.');
				object partialParam = currentModel.GetObject(new QualifiedName(splitSDT[0]));
				SDT partialSDT = currentModel.GetObject(new QualifiedName("GeneXus.Common", splitSDT[0])) as SDT;
				if (partialParam != null)
				{
					RenameAttribute((XmlElement)variableNode, "SDT", "sdtItem");
					UpdateSdtProperty((XmlElement)variableNode, "sdtItem");
					continue;
				}
				if (null != partialSDT)
				{
					// The full dotted name gets the suffix, for example "Customer.Item,
					// GeneXus.Common".
					variableNode.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
					RenameAttribute((XmlElement)variableNode, "SDT", "sdtItem");
					UpdateSdtProperty((XmlElement)variableNode, "sdtItem");
				}
			}
			// This runs after the SDT pass. A variable whose basedOn is still empty, and whose
			// name matches a model attribute, becomes based on that attribute.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement element in documentElement.SelectNodes(xpath))
			{
				// Replace removes every space in the value, not only the trailing one, so "My Var
				// " becomes "MyVar".
				if (element.Attributes[property] != null && element.Attributes[property].Value.EndsWith(" "))
					element.Attributes[property].Value = element.Attributes[property].Value.Replace(" ", string.Empty);
			}
		}

		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			// A missing or empty domain is skipped. The first domain not found in the model
			// throws, and the message names the XPath.
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
				if (element.Attributes["domain"] != null && !string.IsNullOrEmpty(element.Attributes["domain"].Value) && (currentModel.GetObject(new QualifiedName(RegisteredObjectsNames(element.Attributes["domain"].Value))) == null))
					throw new ApplicationException("domain " + element.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);

		}
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				// Elements lacking either attribute are skipped rather than given new ones.
				if (element.Attributes[nameAttribute] == null || element.Attributes[basedOnAttribute] == null)
					continue;
				// An existing basedOn value is never overwritten.
				if (!string.IsNullOrEmpty(element.Attributes[basedOnAttribute].Value))
					continue;
				if (currentModel.GetObject(ObjClass.Attribute, new QualifiedName(element.Attributes[nameAttribute].Value)) != null)
				{
					element.Attributes[basedOnAttribute].Value = element.Attributes[nameAttribute].Value;
					UpdateXmlPropertyToStandardObject(element, "basedOn", ObjClass.Attribute);
				}
			}
		}

		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// The absolute path matches only selections directly under instance/level.
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(node, false);
			}

			foreach (XmlNode tabNode in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// The type attribute decides the isTabular flag: true for "Tabular", false
				// otherwise.
				if (tabNode.Attributes["type"].Value == "Tabular")
					ConvertStandardActionPrintAndExcelToModes(tabNode, true);
				else
					ConvertStandardActionPrintAndExcelToModes(tabNode, false);
			}

		}

		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			// A modes element is created when absent, so AddStandardMode always has a parent to
			// work on.
			XmlNode modesNode = objectNode.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modesNode);
			}

			bool export = false;
			bool modes = false;
			string reportCondition = string.Empty;
			string excelCondition = string.Empty;
			// If several Excel or Print actions exist, the last condition found wins. A missing
			// condition leaves the empty string.
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					export = true;
					if (actionNode.Attributes["condition"] != null)
						excelCondition = actionNode.Attributes["condition"].Value;
				}
				if (actionNode.Attributes["name"].Value == "Print")
				{
					modes = true;
					if (actionNode.Attributes["condition"] != null)
						reportCondition = actionNode.Attributes["condition"].Value;
				}
			}

			// Both modes are always passed on, with the flag telling whether a matching action was
			// found.
			AddStandardMode(modesNode, "Report", modes, reportCondition);
			AddStandardMode(modesNode, "Export", export, excelCondition);
		}
	}
}
