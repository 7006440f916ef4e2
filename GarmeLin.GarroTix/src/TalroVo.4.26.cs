/*
 * Rewrites an older pattern instance XML document in place into a newer shape: it renames
 * parameter and variable attributes, resolves each variable's declared type against the class's
 * currentModel, and builds a default entity manager element. ChangeVariableDefinition chains its
 * helpers in a fixed order, so each step relies on attribute names set by the step before it. Type
 * lookups read currentModel, and any SDT name that resolves to a domain is recorded in
 * sdtConvertedToDomain.
 */
using System;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
    {
		/// <summary>
		/// Builds entityManager &gt; components &gt; general, with both code and description set to
		/// "General". The element is created in levelNode's document but not attached, so the
		/// caller must insert it.
		/// </summary>
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement entityManager = levelNode.OwnerDocument.CreateElement("entityManager");

			XmlElement components = entityManager.OwnerDocument.CreateElement("components");

			entityManager.AppendChild(components);

			XmlElement general = components.OwnerDocument.CreateElement("general");

			components.AppendChild(general);

			general.Attributes.Append(general.OwnerDocument.CreateAttribute("code"));
			general.Attributes.Append(general.OwnerDocument.CreateAttribute("description"));

			general.Attributes["code"].Value = "General";
			general.Attributes["description"].Value = "General";

			return entityManager;
		}

		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			XmlNodeList parameterNodeList = instanceFile.DocumentElement.SelectNodes("//parameter");
			foreach (XmlNode node in parameterNodeList)
			{
				// Every parameter element at any depth must carry a name attribute, because its
				// value is read without a null check.
				if (node.Attributes["name"].Value.StartsWith("TrnMode."))
				{
					// Replace swaps every occurrence of the text, so "TrnMode.Insert" becomes
					// "K2BTrnMode.Insert".
					node.Attributes["name"].Value = node.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			XmlNodeList parameterNodeList = instanceFile.DocumentElement.SelectNodes("//parameter");
			foreach (XmlNode node in parameterNodeList)
			{
				if (string.IsNullOrEmpty(node.Attributes["name"].Value))
				{
					// A missing or empty name is replaced with a quoted empty literal, two single
					// quotes.
					node.Attributes["name"].Value = "''";
				}
			}
		}

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			//domain into basedOn
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

			//value into onStartValue
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

			// This runs after the rename above, so it converts the old domain value now stored in
			// basedOn.
			ConvertToReference(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);

			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

			// Makes sure name and SDT exist, which lets the loop below read Attributes["SDT"]
			// directly.
			EnsureAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
			EnsureAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

			XmlNodeList variables = instanceFile.DocumentElement.SelectNodes("//variables/variable");
			foreach (XmlNode variableNode in variables)
			{
				XmlElement variableElement = (XmlElement)variableNode;
				string sdtName = variableNode.Attributes["SDT"].Value;
				if (sdtName != string.Empty)
				{
					// The lookups are tried in order. First an SDT, then an SDT in the
					// GeneXus.Common module (the value gets a ", GeneXus.Common" suffix), then a
					// domain, then a business component transaction, then an item of an SDT.
					KBObject sdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtName));
					KBObject commonSdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));
					if (sdt != null)
					{
						ConvertToReference(variableElement, "SDT", ObjClass.SDT);
						SetVariableType(variableElement, "sdt");
					}
					else if (commonSdt != null)
					{
						variableNode.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
						ConvertToReference(variableElement, "SDT", ObjClass.SDT);
						SetVariableType(variableElement, "sdt");
					}
					else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtName)) != null)
					{
						// The name is copied into basedOn and recorded in sdtConvertedToDomain.
						// Because basedOn is now non-empty, FixVariableBasedOnProperty leaves it
						// alone.
						variableNode.Attributes["basedOn"].Value = sdtName;
						ConvertToReference(variableElement, "basedOn", ObjClass.Domain);
						sdtConvertedToDomain.Add(sdtName);
					}
					else
					{
						Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdtName));
						// A transaction that is not a business component leaves the variable
						// unchanged.
						if (transaction != null)
						{
							//rename SDT to transaction if it is a business component
							if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
							{
								RenameAttribute(variableElement, "SDT", "transaction");
								ConvertToReference(variableElement, "transaction", ObjClass.Transaction);
								SetVariableType(variableElement, "businessComponent");
							}
						}
						else
						{
							// Only the text before the first dot names the parent SDT, so
							// "Customer.Item" looks up "Customer".
							string[] nameParts = sdtName.Split(new char[] { '.' });
							SDT itemSdt = SDT.Get(currentModel, new QualifiedName(nameParts[0]));
							SDT commonItemSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", nameParts[0]));
							//rename SDT to sdtItem if it is a sdt item
							if (itemSdt != null)
							{
								RenameAttribute(variableElement, "SDT", "sdtItem");
								SetVariableType(variableElement, "sdtItem");
							}
							else if (commonItemSdt != null)
							{
								variableNode.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
								RenameAttribute(variableElement, "SDT", "sdtItem");
								SetVariableType(variableElement, "sdtItem");
							}
						}
					}
				}
			}

			// Runs after type resolution, so it only fills basedOn values that are still empty.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			XmlNodeList levelSelectionNodeList = instanceFile.DocumentElement.SelectNodes("/instance/level/selection");
			foreach (XmlNode node in levelSelectionNodeList)
			{
				ConvertStandardActionPrintAndExcelToModes(node, false);
			}

			XmlNodeList levelTabNodeList = instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab");
			foreach (XmlNode node in levelTabNodeList)
			{
				// Tabs pass true only when their type is "Tabular". Every other tab, and every
				// level selection above, passes false.
				if (node.Attributes["type"].Value == "Tabular")
					ConvertStandardActionPrintAndExcelToModes(node, true);
				else
					ConvertStandardActionPrintAndExcelToModes(node, false);
			}
		}

		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			var xmlNodes = documentElement.SelectNodes(xpath);
			foreach (XmlElement xmlElement in xmlNodes)
			{
				if (xmlElement.Attributes[property] != null)
				{
					if (xmlElement.Attributes[property].Value.EndsWith(" "))
					{
						// Once a trailing space is found, every space in the value is removed, so
						// "Name " becomes "Name".
						xmlElement.Attributes[property].Value = xmlElement.Attributes[property].Value.Replace(" ", string.Empty);
					}
				}
			}
		}

		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			var xmlNodes = rootElement.SelectNodes(xpath);
			foreach (XmlElement xmlElement in xmlNodes)
			{
				if (xmlElement.Attributes["domain"] != null)
				{
					if (!string.IsNullOrEmpty(xmlElement.Attributes["domain"].Value))
					{
						// Throws ApplicationException for the first domain not found in the model,
						// naming the domain and the xpath, and processes no later elements.
						if (Domain.Get(currentModel, new QualifiedName(GetObjectName(xmlElement.Attributes["domain"].Value))) == null)
						{
							throw new ApplicationException("domain " + xmlElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
						}
					}
				}
			}
		}

		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			var xmlNodes = rootElement.SelectNodes(xpath);
			foreach (XmlElement xmlElement in xmlNodes)
			{
				if (xmlElement.Attributes[nameAttribute] != null && xmlElement.Attributes[basedOnAttribute] != null)
				{
					if (string.IsNullOrEmpty(xmlElement.Attributes[basedOnAttribute].Value))
					{
						// When basedOn is empty and an attribute exists with the variable's
						// trimmed name, basedOn takes that name and becomes an Attribute
						// reference. For example, a variable "Price " with empty basedOn gets
						// basedOn "Price".
						if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, xmlElement.Attributes[nameAttribute].Value.Trim()) != null)
						{
							xmlElement.Attributes[basedOnAttribute].Value = xmlElement.Attributes[nameAttribute].Value.Trim();
							ConvertToReference(xmlElement, "basedOn", ObjClass.Attribute);
						}
					}
				}
			}
		}
	}
}
