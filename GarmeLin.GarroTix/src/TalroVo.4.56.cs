/*
 * Rewrites a pattern instance XML document in place: parameter names that start with TrnMode,
 * empty parameter names, variable definitions, and the print and Excel standard actions of grids
 * and tabs. The class inherits from PatternImportHelper. That base supplies currentModel, the
 * knowledge base model used for every object lookup, along with the sdtConvertedToDomain
 * collection and the ConvertAttribute, RenameAttribute and ValidateSdtItem helpers.
 * ChangeVariableDefinition is the longest path. It passes every variable element through inherited
 * helpers, resolves each SDT name against the model, then fills empty basedOn values and strips
 * spaces from names.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using System.Windows.Forms;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common;
using Artech.GXplorer.Common.Context;
using GarmeLin.K2B;
using System.Runtime.CompilerServices;
namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            // Matches parameter elements at any depth. Replace swaps every occurrence of TrnMode
            // in the name, so TrnMode.Insert becomes K2BTrnMode.Insert, while a name such as
            // TrnMode with no dot is left alone.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (node.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    node.Attributes["name"].Value = node.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Both the check and the write use the name attribute: an empty name becomes two
                // single quotes, a quoted empty string literal.
                if (String.IsNullOrEmpty(node.Attributes["name"].Value))
                    node.Attributes["name"].Value = "''";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // The loop below reads the SDT and basedOn attributes with no null check, so these
            // calls, which receive those names as targets, run first.
            ReplaceTemplateSpecificWelcomeFramesInInstanceFiles(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            ReplaceTemplateSpecificWelcomeFramesInInstanceFiles(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ConvertAttribute(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            ReplaceTemplateSpecificWelcomeFramesInInstanceFiles(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            DeleteAttributesThatDoesntHasBasedOntProperty(instanceFile.DocumentElement, "//variables/variable", "name");
            DeleteAttributesThatDoesntHasBasedOntProperty(instanceFile.DocumentElement, "//variables/variable", "SDT");
            foreach (XmlElement variableXmlElement in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                string sdt = (string)variableXmlElement.Attributes["SDT"].Value;
                // Variables with an empty SDT skip the lookup chain and are only touched by the
                // basedOn fix and space removal at the end.
                if (sdt == string.Empty)
                    continue;

                // Both SDT lookups run up front. The chain below then tries an SDT in the current
                // module, an SDT in GeneXus.Common, a domain, a transaction and finally an SDT
                // item, in that order, and the first match wins.
                KBObject sdtObject = currentModel.GetByName(ObjClass.SDT, new QualifiedName(sdt));
                KBObject gxSdtObject = currentModel.GetByName(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdt));
                if (sdtObject != null)
                {
                    ConvertAttribute(variableXmlElement, "SDT", ObjClass.SDT);
                    ValidateSdtItem(variableXmlElement, "sdt");
                }
                else if (gxSdtObject != null)
                {
                    // For an SDT found only in GeneXus.Common, the module is appended before
                    // conversion, so Address becomes Address, GeneXus.Common.
                    variableXmlElement.Attributes["SDT"].Value = sdt + ", GeneXus.Common";
                    ConvertAttribute(variableXmlElement, "SDT", ObjClass.SDT);
                    ValidateSdtItem(variableXmlElement, "sdt");
                }
                else if (currentModel.GetByName(ObjClass.Domain, new QualifiedName(sdt)) != null)
                {
                    // A domain named in the SDT attribute is copied into basedOn, and its name is
                    // recorded in the inherited sdtConvertedToDomain collection.
                    variableXmlElement.Attributes["basedOn"].Value = sdt;
                    ConvertAttribute(variableXmlElement, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(sdt);
                }
                else
                {
                    // Reached only when the name is not an SDT in either module and not a domain.
                    // An object found under this name that is not a transaction is treated as
                    // not found.
                    Transaction trn = currentModel.GetByName(new QualifiedName(sdt)) as Transaction;
                    if (trn != null)
                    {
                        // Only business component transactions are converted, with the SDT
                        // attribute renamed to transaction; a plain transaction leaves the
                        // variable unchanged.
                        if (trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            RenameAttribute(variableXmlElement, "SDT", "transaction");
                            ConvertAttribute(variableXmlElement, "transaction", ObjClass.Transaction);
                            ValidateSdtItem(variableXmlElement, "businessComponent");
                        }
                    }
                    else
                    {
                        // A dotted name is treated as an item path, so for Customer.Address both
                        // lookups use Customer. A name without a dot is looked up again as a whole
                        // here.
                        string[] sdtMembers = sdt.Split('.');
                        KBObject sdtItemParent = currentModel.GetByName(new QualifiedName(sdtMembers[0]));
                        SDT gxsdt = (SDT)currentModel.GetByName(new QualifiedName("GeneXus.Common", sdtMembers[0]));
                        // This lookup has no class filter, so any object with that name selects
                        // the item branch, and unlike the GeneXus.Common branch, no module suffix
                        // is added.
                        if (sdtItemParent != null)
                        {
                            RenameAttribute(variableXmlElement, "SDT", "sdtItem");
                            ValidateSdtItem(variableXmlElement, "sdtItem");
                        }
                        else if (gxsdt != null)
                        {
                            variableXmlElement.Attributes["SDT"].Value = sdt + ", GeneXus.Common";
                            RenameAttribute(variableXmlElement, "SDT", "sdtItem");
                            ValidateSdtItem(variableXmlElement, "sdtItem");
                        }
                    }
                }
            }

            // Runs after the loop, so basedOn values already set for domains are not empty and are
            // left alone; only still-empty ones are filled from the variable name.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement variableXmlElement in documentElement.SelectNodes(xpath))
            {
                if (variableXmlElement.Attributes[property] == null)
                    continue;

                // Only a trailing space triggers the edit, but Replace then removes every space,
                // so Order Id with a trailing space becomes OrderId. A name with inner spaces and
                // no trailing one keeps them.
                if (variableXmlElement.Attributes[property].Value.EndsWith(" "))
                {
                    variableXmlElement.Attributes[property].Value = variableXmlElement.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement variableXmlElement in rootElement.SelectNodes(xpath))
            {
                if (variableXmlElement.Attributes["domain"] == null)
                    continue;

                // An absent or empty domain passes. A non-empty one is reduced by GetDomainWords
                // before lookup, and the first unknown domain ends the check with an exception
                // naming the value and the xpath.
                if (!String.IsNullOrEmpty(variableXmlElement.Attributes["domain"].Value) && currentModel.GetByName(new QualifiedName(GetDomainWords(variableXmlElement.Attributes["domain"].Value))) == null)
                {
                    throw new ApplicationException("domain " + variableXmlElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement variableXmlElement in rootElement.SelectNodes(xpath))
            {
                if (variableXmlElement.Attributes[nameAttribute] == null)
                    continue;

                if (variableXmlElement.Attributes[basedOnAttribute] == null)
                    continue;

                // Only an empty basedOn is filled. The trimmed variable name is looked up in the
                // model, and when any object has that name, it is copied into basedOn and
                // converted as an attribute reference.
                if (String.IsNullOrEmpty(variableXmlElement.Attributes[basedOnAttribute].Value))
                {
                    if (currentModel.GetByName(variableXmlElement.Attributes[nameAttribute].Value.Trim()) != null)
                    {
                        variableXmlElement.Attributes[basedOnAttribute].Value = variableXmlElement.Attributes[nameAttribute].Value.Trim();
                        ConvertAttribute(variableXmlElement, "basedOn", ObjClass.Attribute);
                    }
                }
            }
        }

        /// <summary>
        /// If the standard action 'Excel' or 'Print' are set to 'Do something', they need to be converted to the respective
        /// modes.  This method does that conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            //Convert all grids standard actions
            foreach (XmlNode xmlGrid in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                // These absolute paths reach only selection and tab elements of level elements
                // directly under the instance root.
                ConvertStandardActionPrintAndExcelToModes(xmlGrid, false);
            }

            //Convert all tabs standard actions
            foreach (XmlNode xmlTab in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Tabular tabs are the only case passed true; every grid and every other tab type
                // passes false, and each tab is expected to carry a type attribute.
                if (xmlTab.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(xmlTab, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(xmlTab, false);
                }
            }
        }
    }
}
