/*
 * Rewrites a pattern instance XML document in place during import. Each public method is a
 * separate pass over the same XmlDocument: parameter texts are rewritten, variable definitions are
 * reshaped and resolved against currentModel as SDTs, domains, business-component transactions or
 * collection SDT items, and Print and Excel actions become Report and Export modes.
 * ChangeVariableDefinition must rename the variable children before its lookup loop, because the
 * loop reads the renamed "SDT" and "basedOn" elements. Names resolved as domains are recorded in
 * the shared sdtConvertedToDomain collection.
 */
using System;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using System.Linq;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			foreach (XmlNode item in instanceFile.SelectNodes("//parameter"))
			{
				// Every occurrence is replaced, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
				if (item["name"].InnerText.Contains("TrnMode."))
					item["name"].InnerText = item["name"].InnerText.Replace("TrnMode", "K2BTrnMode");
			}
		}

		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode item in instanceFile.SelectNodes("//parameter"))
			{
				// An empty name becomes two single quotes, a literal empty string.
				if (string.IsNullOrEmpty(item["name"].InnerText))
					item["name"].InnerText = "''";
			}
		}
		

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// Order matters: domain becomes basedOn, value becomes onStartValue, and sdt becomes
			// SDT before quotes are stripped, so the loop below finds the new names.
			RenameChildNodes(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameChildNodes(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			SetElementObjClass(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameChildNodes(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			PurgeQuotes(instanceFile.DocumentElement, "//variables/variable", "name");
			PurgeQuotes(instanceFile.DocumentElement, "//variables/variable", "SDT");
			foreach (XmlElement item in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				// Holds the SDT child's text, and variables with no SDT text are left unchanged.
				string basedOnValue = item["SDT"].InnerText;
				if (basedOnValue == string.Empty)
					continue;
				// The same name is looked up both unqualified and inside the GeneXus.Common
				// module.
				KBObject sdtObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(basedOnValue));
				KBObject commonSdtObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", basedOnValue));
				// A local SDT takes precedence over one in the common module.
				if (sdtObject != null)
				{
					SetElementObjClass(item, "SDT", ObjClass.SDT);
					RenameNode(item, "sdt");
					continue;
				}
				if (commonSdtObject != null)
				{
					// For example, "Messages" becomes "Messages, GeneXus.Common".
					item["SDT"].InnerText = basedOnValue + ", GeneXus.Common";
					SetElementObjClass(item, "SDT", ObjClass.SDT);
					RenameNode(item, "sdt");
					continue;
				}
				// A name matching a domain is copied into basedOn and remembered in
				// sdtConvertedToDomain.
				if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(basedOnValue)) != null)
				{
					item["basedOn"].InnerText = basedOnValue;
					SetElementObjClass(item, "basedOn", ObjClass.Domain);
					sdtConvertedToDomain.Add(basedOnValue);
					continue;
				}
				Transaction transaction = Transaction.Get(currentModel, new QualifiedName(basedOnValue));
				// Only transactions flagged as business components are converted, and other
				// matching transactions leave the element untouched.
				if (transaction != null)
				{
					if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
					{
						RenameChildNode(item, "SDT", "transaction");
						SetElementObjClass(item, "transaction", ObjClass.Transaction);
						RenameNode(item, "businessComponent");
					}
					continue;
				}
				// A collection item name such as "Customer.Item" is looked up by its first part,
				// "Customer".
				string[] nameParts = basedOnValue.Split(new char[] { '.' });
				object collectionSdt = SDT.Get(currentModel, new QualifiedName(nameParts[0]));
				SDT commonCollectionSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", nameParts[0]));
				if (collectionSdt != null)
				{
					RenameChildNode(item, "SDT", "sdtItem");
					RenameNode(item, "sdtItem");
					continue;
				}
				if (commonCollectionSdt != null)
				{
					item["SDT"].InnerText = basedOnValue + ", GeneXus.Common";
					RenameChildNode(item, "SDT", "sdtItem");
					RenameNode(item, "sdtItem");
				}
			}
			// After the loop, empty basedOn values are filled from matching attributes and spaces
			// are removed from names.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, String xpath, String property)
		{
			foreach (XmlElement variable in documentElement.SelectNodes(xpath))
			{
				// Every space is removed, not only trailing ones, so "My Var " becomes "MyVar".
				if ((variable[property] != null) && variable[property].InnerText.Contains(" "))
					variable[property].InnerText = variable[property].InnerText.Replace(" ", string.Empty);
			}
		}

		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				if((element["domain"] != null) && !(string.IsNullOrEmpty(element["domain"].InnerText)))
				{
					// The domain text passes through NamebasedOnSdt before lookup, and a miss
					// throws with the xpath in the message.
					if (Domain.Get(base.currentModel, new QualifiedName(NamebasedOnSdt(element["domain"].InnerText))) == null)
						throw new ApplicationException("domain " + element["domain"].InnerText + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
				}
			}
		}

		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach(XmlElement element in rootElement.SelectNodes(xpath))
			{
				if(element[nameAttribute] != null && element[basedOnAttribute] != null)
				{
					// An existing basedOn value is kept and never overwritten.
					if (!string.IsNullOrEmpty(element[basedOnAttribute].InnerText))
						continue;
					// Quotes are stripped before the attribute lookup, so a quoted variable name
					// still matches an attribute.
					if (Jalnora.Genexus.Common.Objects.Attribute.Get(base.currentModel, PurgeQuotes(element[nameAttribute].InnerText)) != null)
					{
						element[basedOnAttribute].InnerText = PurgeQuotes(element[nameAttribute].InnerText);
						SetElementObjClass(element, "basedOn", ObjClass.Attribute);
					}
				}
			}
		}

		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Selections are always handled as non-tabular, while tabs count as tabular only when
			// their type equals "Tabular", ignoring case.
			foreach (XmlNode objectNode in instanceFile.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(objectNode, false);
			}
			foreach (XmlNode objectNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
				string strType = objectNode["type"].InnerText;
				if (strType.EqualsIgnoreCase("Tabular"))
					ConvertStandardActionPrintAndExcelToModes(objectNode, true);
				else
					ConvertStandardActionPrintAndExcelToModes(objectNode, false);
			}
		}

		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;
			bool existPrint = false;
			bool existExcel = false;
			string condPrint = string.Empty;
			string condExcel = string.Empty;

			// In both cases an existing "modes" child is reused, or a new one is appended.
			if (isTabular)
			{
				modesNode = objectNode.SelectSingleNode("modes");
				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}
			else
			{
				modesNode = objectNode.SelectSingleNode("modes");
				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}

			// If several actions share a name, the last condition read wins, and an action without
			// a condition leaves the empty string.
			foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
			{
				if (action["name"].InnerText.EqualsIgnoreCase("Excel"))
				{
					existExcel = true;
					if (action["condition"] != null)
					{
						condExcel = action["condition"].InnerText;
					}
				}
				if (action["name"].InnerText.EqualsIgnoreCase("Print"))
				{
					existPrint = true;
					if (action["condition"] != null)
					{
						condPrint = action["condition"].InnerText;
					}
				}
			}

			// AddStandardMode receives the existence flag and condition even when no matching
			// action was found.
			AddStandardMode(modesNode, "Report", existPrint, condPrint);
			AddStandardMode(modesNode, "Export", existExcel, condExcel);
		}		


	}



}
