/*
 * Rewrites an XML pattern instance document in place during import: it renames transaction-mode
 * parameters, fills blank parameter names and converts variable definitions to a basedOn/SDT form
 * checked against objects in currentModel. ChangeVariableDefinition runs a fixed sequence of
 * attribute renames and trims, then a per-variable lookup cascade, then FixVariableBasedOnProperty
 * and DeleteWhiteSpaceAtEndOfVariable. Variables found to name a domain are recorded in
 * sdtConvertedToDomain, state shared with the rest of the class.
 * ConvertStandardActionPrintAndExcelToModes hands each selection and tab node to an overload,
 * passing true only for tabs whose type is Tabular.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework.References;

using System.Xml;
using Artech.Genexus.Common;
using System.Xml.Xsl;
using Artech.Architecture.Common;
using System.Xml.XPath;
using Artech.Common.Helpers.DataProviders.Xsl;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.DataProviders;
using Artech.Common.Structure.Properties;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{

		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
			{
				// Only names starting with "TrnMode." are touched, and Replace swaps every
				// occurrence, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
				if (parameter.Attributes["name"].Value.StartsWith("TrnMode."))
				{
					parameter.Attributes["name"].Value = parameter.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
			{
				// A blank name is replaced with the literal text of two single quotes.
				if (String.IsNullOrEmpty(parameter.Attributes["name"].Value))
				{
					parameter.Attributes["name"].Value = "''";
				}
			}
		}

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// Order matters: domain must already be renamed to basedOn before it is validated, and
			// sdt to SDT before the trims and the loop below read SDT.
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ValidateAttribute(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			TrimAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
			TrimAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");
			foreach (XmlNode variable in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				// Despite its name, this holds the SDT attribute value.
				var @basedOn = variable.Attributes["SDT"].Value;
				if (!String.IsNullOrEmpty(@basedOn))
				{
					// Both lookups run up front, and the plain name wins over the same name in the
					// GeneXus.Common module.
					var variableSDT = currentModel.GetObject(ObjClass.SDT, new QualifiedName(@basedOn));
					var variableSDT2 = currentModel.GetObject(ObjClass.SDT, new QualifiedName("GeneXus.Common", @basedOn));
					if (variableSDT != null)
					{
						ValidateAttribute((XmlElement)variable, "SDT", ObjClass.SDT);
						RemoveAttribute((XmlElement)variable, "sdt");
					}
					else if (variableSDT2 != null)
					{
						// For example "Messages" becomes "Messages, GeneXus.Common".
						variable.Attributes["SDT"].Value = @basedOn + ", GeneXus.Common";
						ValidateAttribute((XmlElement)variable, "SDT", ObjClass.SDT);
						RemoveAttribute((XmlElement)variable, "sdt");
					}
					else if (currentModel.GetObject(ObjClass.Domain, new QualifiedName(@basedOn)) != null)
					{
						// The name is a domain rather than an SDT, so it moves to basedOn and is
						// remembered in sdtConvertedToDomain.
						variable.Attributes["basedOn"].Value = @basedOn;
						ValidateAttribute((XmlElement)variable, "basedOn", ObjClass.Domain);
						sdtConvertedToDomain.Add(@basedOn);
					}
					else
					{
						// Reached only when no SDT or domain matches; only business-component
						// transactions are rewritten, and other transactions are left as they are.
						var transaction = (Jalnora.Genexus.Common.Objects.Transaction)currentModel.GetObject(new QualifiedName(@basedOn));
						if (transaction != null)
						{
							if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
							{
								ValidateAttribute((XmlElement)variable, "SDT", "transaction");
								ValidateAttribute((XmlElement)variable, "transaction", ObjClass.Transaction);
								RemoveAttribute((XmlElement)variable, "businessComponent");
							}
						}
						else
						{
							// Treated as an SDT level reference: "Customer.Item" is looked up by
							// "Customer". If neither lookup finds an object, the variable stays
							// unchanged.
							var newBasedOn = @basedOn.Split('.');
							var levelSDT = currentModel.GetObject(new QualifiedName(newBasedOn[0]));
							var levelSDT2 = (SDT)currentModel.GetObject(new QualifiedName("GeneXus.Common", newBasedOn[0]));
							if (levelSDT != null)
							{
								ValidateAttribute((XmlElement)variable, "SDT", "sdtItem");
								RemoveAttribute((XmlElement)variable, "sdtItem");
							}
							else if (levelSDT2 != null)
							{
								variable.Attributes["SDT"].Value = @basedOn + ", GeneXus.Common";
								ValidateAttribute((XmlElement)variable, "SDT", "sdtItem");
								RemoveAttribute((XmlElement)variable, "sdtItem");
							}
						}
					}
				}
			}
			// Runs after the loop, so variables still lacking a basedOn get it from their name
			// when a matching object exists.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				if (node.Attributes[property] != null)
				{
					// Replace removes every space in one pass, not only trailing ones, so the loop
					// body runs at most once.
					while(node.Attributes[property].Value.Contains(" "))
					{
						node.Attributes[property].Value = node.Attributes[property].Value.Replace(" ", string.Empty);
					}
				}
				
			}
		}

		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.Attributes["domain"] != null)
				{
					if (!String.IsNullOrEmpty(node.Attributes["domain"].Value))
					{
						// The value is mapped through GetOldObjectFullName before the lookup; a
						// missing object throws, naming the domain and the xpath.
						if (this.currentModel.GetObject(new QualifiedName(GetOldObjectFullName(node.Attributes["domain"].Value))) == null)
						{
							throw new System.ApplicationException("domain " + node.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
						}
					}
				}
			}
		}

		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.Attributes[nameAttribute] != null)
				{
					if (node.Attributes[basedOnAttribute] != null)
					{
						if (String.IsNullOrEmpty(node.Attributes[basedOnAttribute].Value))
						{
							// If the mapped name exists in the model, it becomes the basedOn value
							// and is validated as an attribute.
							if (this.currentModel.GetObject(new QualifiedName(GetOldObjectFullName(node.Attributes[nameAttribute].Value))) != null)
							{
								node.Attributes[basedOnAttribute].Value = GetOldObjectFullName(node.Attributes[nameAttribute].Value);
								ValidateAttribute(node, "basedOn", ObjClass.Attribute);
							}
						}
					}
				}
			}
		}

		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			foreach (XmlNode node in instanceFile.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(node, false);
			}
			foreach (XmlNode node in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// Tabular tabs pass true; every other tab and every selection node passes false.
				if (node.Attributes["type"].Value == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(node, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(node, false);
				}
			}
		}



	}
}
