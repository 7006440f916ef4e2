/*
 * Rewrites an imported pattern instance XML document in place so its parameters, variables and
 * standard actions match the objects found in the current knowledge base model. Each public method
 * walks nodes chosen by XPath and edits attribute values or names, using helpers inherited from
 * PatternImportHelper and lookups on currentModel. ChangeVariableDefinition runs a fixed sequence
 * of renames, declarations and model lookups over every variable element, and records the names it
 * resolves as domains in the sdtConvertedToDomain field. The methods return nothing, so callers
 * see results only through the changed document.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Descriptors;
using GarmeLin.K2B.Common;
using Artech.Common.Helpers;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Only names starting with "TrnMode." change, for example "TrnMode.Insert" becomes
                // "K2BTrnMode.Insert"; Replace rewrites every occurrence of TrnMode in the name,
                // not just the prefix.
                if (node.Attributes["name"].InnerText.StartsWith("TrnMode."))
                    node.Attributes["name"].InnerText = node.Attributes["name"].InnerText.Replace("TrnMode", "K2BTrnMode");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Every parameter whose name EmptyString accepts gets the literal two-quote text
                // '' as its name.
                if (EmptyString(node.Attributes["name"].InnerText))
                    node.Attributes["name"].InnerText = "''";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // Order matters: domain and sdt are renamed to basedOn and SDT before the loop below,
            // which reads the SDT attribute of each variable.
            RenameToSpecificDataType(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            RenameToSpecificDataType(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            DeclareSdtIfNotExists(instanceFile.DocumentElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            RenameToSpecificDataType(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            ConvertReferencesToSdt(instanceFile.DocumentElement, "//variables/variable", "name");
            ConvertReferencesToSdt(instanceFile.DocumentElement, "//variables/variable", "SDT");

            // Each variable's SDT value is resolved against the model in a fixed precedence:
            // knowledge base SDT, SDT in the GeneXus.Common module, domain, transaction, then SDT
            // item; the first match wins and continue skips the rest. An empty value leaves the
            // variable untouched.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                var domainValue = node.Attributes["SDT"].InnerText;
                if (domainValue == string.Empty)
                    continue;

                // Both lookups run before either is tested, so a knowledge base SDT wins over a
                // built-in SDT of the same name.
                var kbObjectSdt = currentModel.GetObject(ObjClass.SDT, new QualifiedName(domainValue));
                var kbObjectBuiltInSdt = currentModel.GetObject(ObjClass.SDT, new QualifiedName("GeneXus.Common", domainValue));
                if (kbObjectSdt != null)
                {
                    DeclareSdtIfNotExists((XmlElement) node, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
                    RenameToSdt((XmlElement) node, "sdt");
                    continue;
                }
                if (kbObjectBuiltInSdt != null)
                {
                    // Built-in SDTs are qualified by appending the module, e.g. a value "Point"
                    // becomes "Point, GeneXus.Common".
                    node.Attributes["SDT"].InnerText = domainValue + ", GeneXus.Common";
                    DeclareSdtIfNotExists((XmlElement) node, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
                    RenameToSdt((XmlElement) node, "sdt");
                    continue;
                }
                if (currentModel.GetObject(ObjClass.Domain, new QualifiedName(domainValue)) != null)
                {
                    node.Attributes["basedOn"].InnerText = domainValue;
                    DeclareSdtIfNotExists((XmlElement) node, "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
                    // The name is kept in the sdtConvertedToDomain field, which outlives this
                    // call.
                    sdtConvertedToDomain.Add(domainValue);
                    continue;
                }

                Transaction transaction = Transaction.Get(currentModel, new QualifiedName(domainValue));
                if (transaction != null)
                {
                    // Only business-component transactions are converted; any other transaction
                    // leaves the variable as it was but still ends the search.
                    if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                    {
                        RenameToSpecificDataType((XmlElement) node, "SDT", "transaction");
                        DeclareSdtIfNotExists((XmlElement) node, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
                        RenameToSdt((XmlElement) node, "businessComponent");
                    }
                    continue;
                }

                // Item references look up only the text before the first dot, e.g. "Order.Line"
                // looks up SDT "Order"; a value with no dot looks up the whole name again.
                string[] nameParts = domainValue.Split(new char[] { '.' });
                var kbObjectSdtItem = SDT.Get(currentModel, new QualifiedName(nameParts[0]));
                var kbObjectBuiltInSdtItem = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", nameParts[0]));
                if (kbObjectSdtItem != null)
                {
                    RenameToSpecificDataType((XmlElement) node, "SDT", "sdtItem");
                    RenameToSdt((XmlElement) node, "sdtItem");
                    continue;
                }
                if (kbObjectBuiltInSdtItem != null)
                {
                    // Same qualification as the built-in SDT case above, but here the SDT is not
                    // declared.
                    node.Attributes["SDT"].InnerText = domainValue + ", GeneXus.Common";
                    RenameToSpecificDataType((XmlElement) node, "SDT", "sdtItem");
                    RenameToSdt((XmlElement) node, "sdtItem");
                }
            }

            // Runs after the loop, so variables whose basedOn is still empty can fall back to an
            // attribute of the same name.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement elem in documentElement.SelectNodes(xpath))
            {
                // When the value ends with a space, every space in it is removed, e.g. "total
                // amount " becomes "totalamount".
                if (elem.Attributes[property] != null && elem.Attributes[property].InnerText.EndsWith(" "))
                    elem.Attributes[property].InnerText = elem.Attributes[property].InnerText.Replace(" ", string.Empty);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement elem in rootElement.SelectNodes(xpath))
            {
                // Throws on the first element whose non-empty domain is not found after
                // AddGuidToValidName, so later elements are not checked; the message includes the
                // XPath.
                if (elem.Attributes["domain"] != null && !EmptyString(elem.Attributes["domain"].InnerText))
                {
                    if (Domain.Get(currentModel, new QualifiedName(this.AddGuidToValidName(elem.Attributes["domain"].InnerText))) == null)
                        throw new ApplicationException("domain " + elem.Attributes["domain"].InnerText + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement variable in rootElement.SelectNodes((string) xpath))
            {
                // basedOn is filled only when both attributes exist, basedOn is empty per
                // EmptyString, and the model has an attribute named like the variable; e.g.
                // variable "CustomerId" with an empty basedOn becomes based on attribute
                // CustomerId.
                if (variable.Attributes[basedOnAttribute] == null)
                    continue;
                if (variable.Attributes[nameAttribute] == null)
                    continue;
                if (!EmptyString(variable.Attributes[basedOnAttribute].InnerText))
                    continue;
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, string.Format(variable.Attributes[nameAttribute].InnerText)) == null)
                    continue;
                variable.Attributes[basedOnAttribute].InnerText = string.Format(variable.Attributes[nameAttribute].InnerText);
                DeclareSdtIfNotExists(variable, "basedOn", Jalnora.Genexus.Common.ObjClass.Attribute);
                continue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections under each top-level level are handled with false; tabs pass true only
            // when their type attribute is exactly "Tabular".
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(node, false);
            }
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                if (node.Attributes["type"].InnerText == "Tabular")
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
