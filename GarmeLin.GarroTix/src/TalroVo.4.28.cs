/*
 * Rewrites a pattern instance XML document in place so that it fits the current knowledge base
 * model held in currentModel. It renames parameter prefixes, fills blank parameter names, converts
 * print and Excel standard actions, and reshapes variable definitions. ChangeVariableDefinition
 * renames and normalizes the variable attributes. It then sorts each variable into an SDT, an SDT
 * in the GeneXus.Common module, a domain, a business component or an SDT item. Last, it back-fills
 * empty basedOn values and strips spaces from names.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode rule in instanceFile.SelectNodes("//parameter"))
            {
                // The check needs the dot, so only qualified uses such as "TrnMode.Insert" change,
                // becoming "K2BTrnMode.Insert"; Replace rewrites every "TrnMode" in the value.
                if (rule.Attributes["name"].InnerText.Contains("TrnMode."))
                {
                    rule.Attributes["name"].InnerText = rule.Attributes["name"].InnerText.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode rule in instanceFile.SelectNodes("//parameter"))
            {
                // A name that is empty or only whitespace becomes the two-character literal '' so
                // the parameter still carries a value.
                if (String.IsNullOrWhiteSpace(rule.Attributes["name"].InnerText))
                {
                    rule.Attributes["name"].InnerText = "''";
                }
            }
        }

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// The domain attribute is renamed to basedOn before ConvertIdPropertyToName reads
			// basedOn, so the conversion sees the renamed attribute.
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ConvertIdPropertyToName(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			// The loop below reads node.Attributes["SDT"] with no null check, so these calls run
			// before it.
			AddAttributeIfNotExists(instanceFile.DocumentElement, "//variables/variable", "name");
			AddAttributeIfNotExists(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlElement node in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				string[] segmentedValues;
				string sdtName = (string)(node.Attributes["SDT"].InnerText);

				if (sdtName == string.Empty)
				{
					continue;
				}

				// Each SDT name is looked up twice: once as given and once inside the
				// GeneXus.Common module. The first match found by the branches below decides how
				// the variable is rewritten.
				Jalnora.Architecture.Common.Objects.KBObject kbObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtName));
				Jalnora.Architecture.Common.Objects.KBObject genexusObject = 
					currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));
				if (kbObject != null)
				{
					ConvertIdPropertyToName(node, "SDT", ObjClass.SDT);
					SetVariableType(node, "sdt");
				}
				else if (genexusObject != null)
				{
					// A module match is stored as "Name, GeneXus.Common" before its id is
					// converted.
					node.Attributes["SDT"].InnerText = sdtName + ", GeneXus.Common";
					ConvertIdPropertyToName(node, "SDT", ObjClass.SDT);
					SetVariableType(node, "sdt");
				}
				/*
				* Convert domains stored as sdt
				*/
				else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtName)) != null)
				{
					node.Attributes["basedOn"].InnerText = sdtName;
					ConvertIdPropertyToName(node, "basedOn", ObjClass.Domain);
					// The name is recorded in sdtConvertedToDomain after its basedOn is set.
					sdtConvertedToDomain.Add(sdtName);
				}
				else
				{
					Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdtName));
					if (transaction != null)
					{
						/*
						*	Change business component transaction to transaction
						*/
						if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							RenameAttribute(node, "SDT", "transaction");
							ConvertIdPropertyToName(node, "transaction", ObjClass.Transaction);
							SetVariableType(node, "businessComponent");
						}
					}
					else
					{
						/*
						* Convert sdt levels to sdtItem
						*/
						segmentedValues = sdtName.Split('.');
						KBObject kbObjectBC = SDT.Get(currentModel, new QualifiedName(segmentedValues[0]));
						SDT genexusObjectBC = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", segmentedValues[0]));
						if (kbObjectBC != null)
						{
							RenameAttribute(node, "SDT", "sdtItem");
							SetVariableType(node, "sdtItem");
						}
						else if (genexusObjectBC != null)
						{
							node.Attributes["SDT"].InnerText = sdtName + ", GeneXus.Common";
							RenameAttribute(node, "SDT", "sdtItem");
							SetVariableType(node, "sdtItem");
						}
					}
				}
			}

			// This runs after the loop, so basedOn values already set from a domain are kept and
			// only still-empty ones are filled.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement element in documentElement.SelectNodes(xpath))
			{
				while ((element.Attributes[property] != null) && (element.Attributes[property].InnerText.EndsWith(" ")))
				{
					// Once the value ends with a space, every space is removed, inner ones
					// included. For example, "Cust Name " becomes "CustName".
					element.Attributes[property].InnerText = element.Attributes[property].InnerText.Replace(" ", string.Empty);
				}
			}
		}

		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				// The loop body runs at most once per element. It breaks on a blank domain or a
				// domain found in the model, and throws otherwise.
				while (element.Attributes["domain"] != null)
				{
					if (string.IsNullOrWhiteSpace(element.Attributes["domain"].InnerText))
					{
						break;
					}
					Jalnora.Architecture.Common.Objects.KBObject kbObject
						= currentModel.Objects.Get(new Jalnora.Architecture.Common.Objects.QualifiedName((string)GetAttributeValue(element.Attributes["domain"].InnerText)));
					if (kbObject != null)
					{
						break;
					}
					else
					{
						// The message names the missing domain and the xpath that selected it, so
						// a failed import shows which node caused it.
						throw new System.ApplicationException("domain " + element.Attributes["domain"].InnerText + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
					}
				}
			}
		}

		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				// Elements missing either attribute are skipped, as are those whose basedOn is not
				// blank.
				if (element.Attributes[nameAttribute] == null || element.Attributes[basedOnAttribute] == null)
				{
					continue;
				}
				if (!string.IsNullOrWhiteSpace(element.Attributes[basedOnAttribute].InnerText))
				{
					continue;
				}
				// The basedOn value is filled only when GetVariableAttribute of the variable name
				// resolves to an attribute in the model. Its id is then converted to a name.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, GetVariableAttribute(element.Attributes[nameAttribute].InnerText)) != null)
				{
					element.Attributes[basedOnAttribute].InnerText =
						GetVariableAttribute(element.Attributes[nameAttribute].InnerText);
					ConvertIdPropertyToName(element, "basedOn", ObjClass.Attribute);
				}
			}
		}

        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            foreach (XmlNode selectionGroup in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selectionGroup, false);
            }
            foreach (XmlNode tabView in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Only tabs whose type is exactly "Tabular" pass true to the overload. Selections
                // and every other tab pass false.
                if (tabView.Attributes["type"].InnerText == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(tabView, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(tabView, false);
                }
            }
        }
	}
}
