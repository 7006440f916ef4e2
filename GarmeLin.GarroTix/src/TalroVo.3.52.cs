/*
 * Rewrites a pattern-instance XML document in place so that its parameters, variables and actions
 * use a new layout, checking names against the knowledge base in currentModel as it goes.
 * ChangeVariableDefinition is the main path. It renames and trims variable attributes first, then
 * sorts each variable's SDT value by a fixed order of model lookups, and last fills empty basedOn
 * values from model attributes. Names that turn out to be domains are recorded in the shared
 * sdtConvertedToDomain collection. Each public method works on its own, and the caller picks which
 * ones to run.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System.Xml;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Renames parameters whose name starts with "TrnMode.": for example "TrnMode.Insert"
        /// becomes "K2BTrnMode.Insert". Replace acts on every "TrnMode" in the name, not only the
        /// prefix.
        /// </summary>
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
            {
                if (parameterNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
            {
                // A parameter whose name attribute is empty gets the literal two single quotes as
                // its name.
                if (string.IsNullOrEmpty(parameterNode.Attributes["name"].Value))
                {
                    parameterNode.Attributes["name"].Value = "''";
                }
            }
        }

        /// <summary>
        /// Each variable is matched in this order: a local SDT, then a GeneXus.Common SDT, then a
        /// domain, then a transaction, then the SDT named by the part of the name before the first
        /// dot. The first match ends the checks for that variable.
        /// </summary>
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            String sdtName;
            Transaction transaction;
            String[] sdtNameParts;

            // These renames run before the loop, so the loop below finds the values under
            // "basedOn" and "SDT". Trimming name and SDT first means a padded SDT name can still
            // be found in the model.
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ConvertNameToKey(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            TrimAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
            TrimAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach (XmlElement variableElement in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                sdtName = variableElement.Attributes["SDT"].Value;
                // An empty SDT value means the variable is not SDT-based, so it is left as the
                // earlier steps made it.
                if (sdtName == string.Empty)
                {
                    continue;
                }

                KBObject sdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtName));
                KBObject commonSdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));

                // When both a local SDT and a GeneXus.Common SDT share the name, the local one
                // wins.
                if (sdt != null)
                {
                    ConvertNameToKey(variableElement, "SDT", ObjClass.SDT);
                    SetVariableType(variableElement, "sdt");
                    continue;
                }

                if (commonSdt != null)
                {
                    // The ", GeneXus.Common" suffix is added before ConvertNameToKey runs on the
                    // SDT value.
                    variableElement.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                    ConvertNameToKey(variableElement, "SDT", ObjClass.SDT);
                    SetVariableType(variableElement, "sdt");
                    continue;
                }

                // The name is moved to basedOn as a domain and recorded in sdtConvertedToDomain.
                // The SDT attribute is not cleared here.
                if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtName)) != null)
                {
                    variableElement.Attributes["basedOn"].Value = sdtName;
                    ConvertNameToKey(variableElement, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(sdtName);
                    continue;
                }

                transaction = Transaction.Get(currentModel, new QualifiedName(sdtName));
                if (transaction != null)
                {
                    // Only business-component transactions are retyped. Any other transaction
                    // still hits continue, so the variable stays unchanged.
                    if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                    {
                        RenameAttribute(variableElement, "SDT", "transaction");
                        ConvertNameToKey(variableElement, "transaction", ObjClass.Transaction);
                        SetVariableType(variableElement, "businessComponent");
                    }
                    continue;
                }

                // For a name such as "Customer.Item", only "Customer" is looked up. If an SDT with
                // that name exists, the variable becomes an sdtItem that keeps the full dotted
                // name. If nothing matches, the variable is left unchanged.
                sdtNameParts = sdtName.Split('.');

                SDT levelSdt = SDT.Get(currentModel, new QualifiedName(sdtNameParts[0]));
                SDT commonLevelSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtNameParts[0]));

                if (levelSdt != null)
                {
                    RenameAttribute(variableElement, "SDT", "sdtItem");
                    SetVariableType(variableElement, "sdtItem");
                }
                else if (commonLevelSdt != null)
                {
                    variableElement.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                    RenameAttribute(variableElement, "SDT", "sdtItem");
                    SetVariableType(variableElement, "sdtItem");
                }
            }
            // Runs after the loop, so it only fills basedOn values that are still empty once the
            // domain matches have been applied.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement variableElement in documentElement.SelectNodes(xpath))
            {
                // Checks that the attribute exists before reading it, and repeats while the value
                // still ends in a space.
                while (variableElement.Attributes[property] != null && variableElement.Attributes[property].Value.EndsWith(" "))
                {
                    variableElement.Attributes[property].Value = variableElement.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        /// <summary>
        /// Throws an ApplicationException naming the domain and the xpath on the first element
        /// whose domain is not in the model. Elements with a missing or empty domain are skipped.
        /// </summary>
        public void ValidateDomainProperty(XmlElement rootElement, String xpath)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                // The stored value goes through GetDomainFromVariableBasedOn before the lookup, so
                // the raw value may not be the domain's name itself.
                if (element.Attributes["domain"] != null && !string.IsNullOrEmpty(element.Attributes["domain"].Value)
                    && Domain.Get(currentModel, new QualifiedName(GetDomainFromVariableBasedOn(element.Attributes["domain"].Value))) == null)
                {
                    throw new ApplicationException("domain " + element.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath ="+ xpath);
                }
            }
        }

        public void FixVariableBasedOnProperty(XmlElement rootElement, String xpath, String nameAttribute, String basedOnAttribute)
        {
            foreach (XmlElement variableElement in rootElement.SelectNodes(xpath))
            {
                // Acts only when both attributes exist and basedOn is empty, so a basedOn value
                // that is already set is never overwritten.
                if (variableElement.Attributes[nameAttribute] != null
                    && variableElement.Attributes[basedOnAttribute] != null
                    && string.IsNullOrEmpty(variableElement.Attributes[basedOnAttribute].Value))
                {
                    // The attribute name is worked out from the variable name. basedOn is set to
                    // it and keyed as an Attribute only when the model has that attribute.
                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, GetAttributeOfVariable(variableElement.Attributes[nameAttribute].Value)) != null)
                    {
                        variableElement.Attributes[basedOnAttribute].Value = GetAttributeOfVariable(variableElement.Attributes[nameAttribute].Value);
                        ConvertNameToKey(variableElement, "basedOn", ObjClass.Attribute);
                    }
                }
            }
        }

        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selection levels are always converted with false.
            foreach (XmlNode level in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(level, false);
            }

            foreach (XmlNode tabElement in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Only tabs whose type is exactly "Tabular" get true. Every other tab, including
                // one with different letter case, gets false.
                if (tabElement.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(tabElement, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(tabElement, false);
                }
            }
        }
    }
}
