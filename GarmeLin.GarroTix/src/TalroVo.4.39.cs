/*
 * Rewrites a pattern instance XML document in place during import: it renames transaction-mode
 * parameters, fills empty parameter names, reshapes variable definitions and converts print and
 * Excel standard actions under selections and tabs. ChangeVariableDefinition is the main path: it
 * runs fixed attribute renames over every variable, then looks up each variable's SDT value in
 * currentModel to decide whether it stays an SDT, becomes a domain, a business component or an SDT
 * item. It finishes by filling empty basedOn values from matching attributes and trimming names.
 * Domains reached from SDT values are recorded in sdtConvertedToDomain.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Factories;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Import;
using Artech.Packages.Patterns.Custom;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.Common.Util;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Every parameter element must carry a name attribute, or reading it throws. Replace
        /// prefixes each "TrnMode" in the name, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
        /// </summary>
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
            {
                if (parameterNode.Attributes["name"].Value.Contains("TrnMode."))
                {
                    parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        /// <summary>
        /// An empty name is replaced by the literal two single quotes, giving the parameter an
        /// empty string value; a missing name attribute throws.
        /// </summary>
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
            {
                if (string.IsNullOrEmpty(parameterNode.Attributes["name"].Value))
                {
                    parameterNode.Attributes["name"].Value = "''";
                }
            }
        }

        /// <summary>
        /// The renames run first so that later steps can rely on basedOn, onStartValue and SDT
        /// attributes. Domains are collected from basedOn before the sdt attribute is renamed and
        /// the per-variable lookups begin.
        /// </summary>
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            RenameAttributePropertyForProcedureInsideCodeBlock(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            RenameAttributePropertyForProcedureInsideCodeBlock(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            GetSDTandAddToCollection(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            RenameAttributePropertyForProcedureInsideCodeBlock(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            ReplaceBasedOnWithDomain(instanceFile.DocumentElement, "//variables/variable", "name");
            ReplaceBasedOnWithDomain(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                XmlElement variableElement = (XmlElement)variableNode;
                // Each variable must have an SDT attribute at this point, and a variable whose SDT
                // value is empty is left as it is.
                string basedOnValue = variableNode.Attributes["SDT"].Value;
                if (basedOnValue == string.Empty)
                    continue;

                // Both lookups run up front, but the unqualified name is checked first, so an SDT
                // in the model wins over one of the same name in GeneXus.Common.
                KBObject findSDT = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(basedOnValue));
                KBObject findSDTIntoGXCommon = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", basedOnValue));
                if (findSDT != null)
                {
                    GetSDTandAddToCollection(variableElement, "SDT", ObjClass.SDT);
                    ReplaceSpecificVarsToBusinessComponent(variableElement, "sdt");
                    continue;
                }

                if (findSDTIntoGXCommon != null)
                {
                    // The value is qualified with its module, for example "Item" becomes "Item,
                    // GeneXus.Common".
                    variableNode.Attributes["SDT"].Value = basedOnValue + ", GeneXus.Common";
                    GetSDTandAddToCollection(variableElement, "SDT", ObjClass.SDT);
                    ReplaceSpecificVarsToBusinessComponent(variableElement, "sdt");
                    continue;
                }

                // When the name matches a domain, basedOn takes that name, so the variable must
                // already have a basedOn attribute.
                if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(basedOnValue)) != null)
                {
                    variableNode.Attributes["basedOn"].Value = basedOnValue;
                    GetSDTandAddToCollection(variableElement, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(basedOnValue);
                    continue;
                }

                // A transaction match ends the checks for this variable either way; only a
                // business component has its attribute renamed to transaction and its type
                // switched.
                Transaction trn = Transaction.Get(currentModel, new QualifiedName(basedOnValue));
                if (trn != null)
                {
                    if (trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                    {
                        RenameAttributePropertyForProcedureInsideCodeBlock(variableElement, "SDT", "transaction");
                        GetSDTandAddToCollection(variableElement, "transaction", ObjClass.Transaction);
                        ReplaceSpecificVarsToBusinessComponent(variableElement, "businessComponent");
                    }
                    continue;
                }

                // For a value such as "Order.Item", only "Order" is looked up as the parent SDT,
                // while the attribute keeps the full "Order.Item". If no parent is found, the
                // variable is left unchanged.
                string[] basedOnArray = basedOnValue.Split('.');
                SDT parentSDT = SDT.Get(currentModel, new QualifiedName(basedOnArray[0]));
                SDT parentSDTIntoGXCommon = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", basedOnArray[0]));
                if (parentSDT != null)
                {
                    RenameAttributePropertyForProcedureInsideCodeBlock(variableElement, "SDT", "sdtItem");
                    ReplaceSpecificVarsToBusinessComponent(variableElement, "sdtItem");
                }
                else if (parentSDTIntoGXCommon != null)
                {
                    variableNode.Attributes["SDT"].Value = basedOnValue + ", GeneXus.Common";
                    RenameAttributePropertyForProcedureInsideCodeBlock(variableElement, "SDT", "sdtItem");
                    ReplaceSpecificVarsToBusinessComponent(variableElement, "sdtItem");
                }
            }

            // This runs after the loop, so only variables whose basedOn is still empty are filled
            // from their names.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        /// <summary>
        /// Only a value that ends in a space is changed, and then every space in it is removed, so
        /// "my var " becomes "myvar".
        /// </summary>
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement variableNode in documentElement.SelectNodes(xpath))
            {
                if (variableNode.Attributes[property] != null)
                {
                    if (variableNode.Attributes[property].Value.EndsWith(" "))
                    {
                        variableNode.Attributes[property].Value = variableNode.Attributes[property].Value.Replace(" ", string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Nodes with a missing or empty domain are skipped. The value passes through PropValue
        /// before lookup, and the first unknown domain stops the whole check with an
        /// ApplicationException that names the value and the xpath.
        /// </summary>
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement domainNode in rootElement.SelectNodes(xpath))
            {
                if (domainNode.Attributes["domain"] == null)
                    continue;

                if (string.IsNullOrEmpty(domainNode.Attributes["domain"].Value))
                    continue;

                Domain domain = Domain.Get(currentModel, new QualifiedName(PropValue(domainNode.Attributes["domain"].Value)));
                if (domain == null)
                {
                    throw new ApplicationException("domain " + domainNode.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        /// <summary>
        /// A node is changed only when it has both attributes and its basedOn is empty. The
        /// normalized name must match an attribute in the model, and that same normalized string is
        /// then written into basedOn and collected as an attribute.
        /// </summary>
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement basedOnNode in rootElement.SelectNodes(xpath))
            {
                if (basedOnNode.Attributes[nameAttribute] == null) continue;
                if (basedOnNode.Attributes[basedOnAttribute] == null) continue;
                if (!string.IsNullOrEmpty(basedOnNode.Attributes[basedOnAttribute].Value)) continue;

                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, NormalizeVariableBasedOn(basedOnNode.Attributes[nameAttribute].Value)) != null)
                {
                    basedOnNode.Attributes[basedOnAttribute].Value = NormalizeVariableBasedOn(basedOnNode.Attributes[nameAttribute].Value);
                    GetSDTandAddToCollection(basedOnNode, "basedOn", ObjClass.Attribute);
                }
            }
        }

        /// <summary>
        /// Selections and tabs are read only at these exact paths under the instance's levels. The
        /// boolean passed to the overload is true only for tabs whose type is "Tabular", so every
        /// tab must carry a type attribute.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            foreach (XmlNode selectionNode in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selectionNode, false);
            }

            foreach (XmlNode tabNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                if (tabNode.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(tabNode, true);
                    continue;
                }

                ConvertStandardActionPrintAndExcelToModes(tabNode, false);
            }
        }
    }
}
