/*
 * Rewrites an imported pattern instance XML document in place so that its parameters and variables
 * refer to objects in the current model. Parameter names have their mode prefix rewritten, and
 * empty names become a quoted empty literal. Variable elements have their attributes renamed, and
 * each SDT reference is then resolved against the model in a fixed order: plain SDT, SDT in
 * GeneXus.Common, domain, business component transaction, then SDT item by its first dotted
 * segment. Later passes fill an empty basedOn from an attribute of the same name and strip spaces
 * from names.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// Each parameter element is read through its name attribute, so every one is expected
			// to carry it.
			foreach (XmlNode resNode in instanceFile.SelectNodes("//parameter"))
			{
				// Only names containing "TrnMode." change, and Replace rewrites every occurrence,
				// so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
				if (resNode.Attributes["name"].InnerText.Contains("TrnMode."))
				{
					resNode.Attributes["name"].InnerText = resNode.Attributes["name"].InnerText.Replace("TrnMode", "K2BTrnMode");
					continue;
				}
			}
		}

		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode resNode in instanceFile.SelectNodes("//parameter"))
			{
				// An empty name becomes two single quotes, which is an empty string literal.
				if (resNode.Attributes["name"].InnerText == "")
				{
					resNode.Attributes["name"].InnerText = "''";
				}
			}
		}

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// The loop below reads the basedOn and SDT attributes, so these calls must run before
			// it.
			ChangeElementAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

			ChangeElementAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

			ChangeValueAttributeInElementAttribute(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);

			ChangeElementAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

			ChangeValueAttributeInElementAttribute(instanceFile.DocumentElement, "//variables/variable", "name");

			ChangeValueAttributeInElementAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlNode variable in instanceFile.SelectNodes("//variables/variable"))
			{
				//Fixes SDT properties
				string sdt;
				string[] sdtName;

				// A variable whose SDT attribute is empty is skipped by every check in the loop.
				if ((sdt = variable.Attributes["SDT"].InnerText) != string.Empty)
				{
					if (this.currentModel.GetObjectDescriptor(new QualifiedName(sdt), ObjClass.SDT) != null)
					{
						this.ChangeValueAttributeInElementAttribute((XmlElement)variable, "SDT", ObjClass.SDT);
						this.ChangeElementAttribute((XmlElement)variable, "sdt");
						continue;
					}

					// A second lookup is made in the GeneXus.Common module. On a match the value
					// is suffixed, so "Item" becomes "Item, GeneXus.Common".
					if (this.currentModel.GetObjectDescriptor(new QualifiedName("GeneXus.Common", sdt), ObjClass.SDT) != null)
					{
						variable.Attributes["SDT"].InnerText = sdt + ", GeneXus.Common";
						this.ChangeValueAttributeInElementAttribute((XmlElement)variable, "SDT", ObjClass.SDT);
						this.ChangeElementAttribute((XmlElement)variable, "sdt");
						continue;
					}

					// When the name is a domain, the name is copied into basedOn and recorded in
					// sdtConvertedToDomain.
					if (this.currentModel.GetObjectDescriptor(new QualifiedName(sdt), ObjClass.Domain) != null)
					{
						variable.Attributes["basedOn"].InnerText = sdt;
						this.ChangeValueAttributeInElementAttribute((XmlElement)variable, "basedOn", ObjClass.Domain);
						sdtConvertedToDomain.Add(sdt);
						continue;
					}

					// A name matching no SDT or domain is looked up without a class. Only a
					// transaction found under that name is used; any other kind of object is
					// treated as not found.
					Transaction transaction = this.currentModel.GetObjectDescriptor(new QualifiedName(sdt)) as Transaction;

					if (transaction != null)
					{
						// A transaction that is not a business component leaves the variable
						// unchanged.
						if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							this.ChangeElementAttribute((XmlElement)variable, "SDT", "transaction");
							this.ChangeValueAttributeInElementAttribute((XmlElement)variable, "transaction", ObjClass.Transaction);
							this.ChangeElementAttribute((XmlElement)variable, "businessComponent");
						}
					}

					else
					{
						// Split always yields at least one element, so a name with no dot is
						// looked up whole. "Order.Line" is looked up as "Order".
						sdtName = sdt.Split('.');

						if (this.currentModel.GetObjectDescriptor(new QualifiedName(sdtName[0])) != null)
						{
							this.ChangeElementAttribute((XmlElement)variable, "SDT", "sdtItem");
							this.ChangeElementAttribute((XmlElement)variable, "sdtItem");
							continue;
						}

						// When neither lookup finds the first segment, the variable is left as it
						// was.
						if (this.currentModel.GetObjectDescriptor(new QualifiedName("GeneXus.Common", sdtName[0])) == null)
							continue;

						variable.Attributes["SDT"].InnerText = sdt + ", GeneXus.Common";
						this.ChangeElementAttribute((XmlElement)variable, "SDT", "sdtItem");
						this.ChangeElementAttribute((XmlElement)variable, "sdtItem");
						continue;
					}
				}
			}

			// This runs after the loop, so it sees basedOn values already set there and fills only
			// the ones still empty.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement elem in documentElement.SelectNodes(xpath))
			{
				if (elem.Attributes[property] == null)
					continue;

				// Replace removes every space, not only trailing ones, so "My Var " becomes
				// "MyVar" and the loop stops after one pass.
				while (elem.Attributes[property].InnerText.EndsWith(" "))
				{
					elem.Attributes[property].InnerText = elem.Attributes[property].InnerText.Replace(" ", string.Empty);
				}
			}
		}

		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement domainAtt in rootElement.SelectNodes(xpath))
			{
				if (domainAtt.Attributes["domain"] == null)
					continue;

				if (!string.IsNullOrEmpty(domainAtt.Attributes["domain"].InnerText))
				{
					// The domain name is mapped through GetNewObjectNameForImportedObject before
					// the lookup. A missing domain throws, and the message names the xpath.
					if (this.currentModel.GetObjectDescriptor(new QualifiedName((string)this.GetNewObjectNameForImportedObject(domainAtt.Attributes["domain"].InnerText))) == null)
					{
						throw new ApplicationException("domain " + domainAtt.Attributes["domain"].InnerText + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
					}
				}
			}
		}

		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement domainAtt in rootElement.SelectNodes(xpath))
			{
				if (domainAtt.Attributes[nameAttribute] == null || domainAtt.Attributes[basedOnAttribute] == null)
					continue;

				if (string.IsNullOrEmpty(domainAtt.Attributes[basedOnAttribute].InnerText))
				{
					// The name is trimmed at its end and lowercased, so "CustomerId " is looked up
					// as "customerid". basedOn is set only when an attribute with that name
					// exists.
					if (this.currentModel.GetObjectDescriptor(new QualifiedName(domainAtt.Attributes[nameAttribute].InnerText.TrimEnd().ToLowerInvariant()), ObjClass.Attribute) != null)
					{
						domainAtt.Attributes[basedOnAttribute].InnerText = domainAtt.Attributes[nameAttribute].InnerText.TrimEnd().ToLowerInvariant();
						this.ChangeValueAttributeInElementAttribute(domainAtt, "basedOn", ObjClass.Attribute);
					}
				}
			}
		}

		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			foreach (XmlNode xmlNode in instanceFile.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(xmlNode, false);
			}

			foreach (XmlNode xmlNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// Every tab must carry a type attribute. The flag passed to the overload is true
				// only for Tabular tabs.
				if (xmlNode.Attributes["type"].InnerText != "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(xmlNode, false);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(xmlNode, true);
				}
			}
		}
	}
}
