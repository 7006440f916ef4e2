/*
 * Upgrades an XML pattern instance document in place before import by rewriting parameter and
 * variable attributes. Variable attributes are checked against the current knowledge base model
 * held in currentModel. ChangeVariableDefinition renames and retypes variable properties, then
 * resolves each variable's SDT value by trying several object kinds in a fixed order. It ends by
 * calling FixVariableBasedOnProperty and then DeleteWhiteSpaceAtEndOfVariable. Names of SDTs that
 * turn out to be domains are collected in sdtConvertedToDomain. Selections and tabs are passed to
 * a ConvertStandardActionPrintAndExcelToModes overload, with a flag set only for tabs of type
 * "Tabular".
 */
using System;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Property;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Diff;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Common.DataTypes;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Environments;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Resources;
using Artech.Packages.Patterns.Extensibility;
using Artech.Packages.Patterns.Wizard;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using TextTemplating.ComponentModel.Design;

namespace GarmeLin.GarroTix
{
    #region Expert ImportHelper

    partial class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Every parameter is expected to carry a name attribute. Because a name already
                // prefixed as "K2BTrnMode." does not start with "TrnMode.", running this again
                // leaves it unchanged.
                if (node.Attributes["name"].Value.StartsWith(@"TrnMode."))
                {
                    // Replace rewrites every occurrence of "TrnMode" in the name, so
                    // "TrnMode.Insert" becomes "K2BTrnMode.Insert".
                    node.Attributes["name"].Value = node.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                    continue;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (string.IsNullOrEmpty(node.Attributes["name"].Value))
                {
                    // The empty name becomes the two-character literal of two single quotes.
                    node.Attributes["name"].Value = "''";
                    continue;
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // "domain" property of variables was renamed to "basedOn"
            RenameProperty(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            // "onStartValue" property was previously named "value"
            RenameProperty(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            // The renames must run first so that the retyping and name fixes below find "basedOn"
            // and "SDT".
            ChangePropertyType(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            RenameProperty(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            FixKnowledgeBaseQualifiedName(instanceFile.DocumentElement, "//variables/variable", "name");
            FixKnowledgeBaseQualifiedName(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                // This reads the attribute produced by the "sdt" to "SDT" rename above and assumes
                // every variable has it. Variables with an empty SDT are left as they are.
                var nodeNameTemp = node.Attributes["SDT"].Value;
                if (nodeNameTemp == string.Empty)
                {
                    continue;
                }

                // Both lookups run before either is tested, so an unqualified SDT wins over one in
                // GeneXus.Common.
                var obj = currentModel.Get(ObjClass.SDT, new QualifiedName(nodeNameTemp));
                var objCommon = currentModel.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", nodeNameTemp));
                if (obj != null)
                {
                    ChangePropertyType((XmlElement)node, "SDT", ObjClass.SDT);
                    RemoveProperty((XmlElement)node, "sdt");
                    continue;
                }
                if (objCommon != null)
                {
                    // A match found only in GeneXus.Common is rewritten with the module suffix,
                    // for example "Address" becomes "Address, GeneXus.Common".
                    node.Attributes["SDT"].Value = nodeNameTemp + ", GeneXus.Common";
                    ChangePropertyType((XmlElement)node, "SDT", ObjClass.SDT);
                    RemoveProperty((XmlElement)node, "sdt");
                    continue;
                }

                // When no SDT matches, the name is tried as a domain. Each hit is recorded in
                // sdtConvertedToDomain.
                if (currentModel.Get(ObjClass.Domain, new QualifiedName(nodeNameTemp)) != null)
                {
                    node.Attributes["basedOn"].Value = nodeNameTemp;
                    ChangePropertyType((XmlElement)node, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(nodeNameTemp);
                    continue;
                }

                var tx = currentModel.Get(ObjClass.Transaction, new QualifiedName(nodeNameTemp)) as Transaction;
                if (tx != null)
                {
                    // Only business-component transactions have SDT renamed to "transaction". Any
                    // other transaction match leaves the node unchanged but still stops the
                    // search.
                    if (tx.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                    {
                        RenameProperty((XmlElement)node, "SDT", "transaction");
                        ChangePropertyType((XmlElement)node, "transaction", ObjClass.Transaction);
                        RemoveProperty((XmlElement)node, "businessComponent");
                    }
                    continue;
                }

                // The last fallback treats the value as an SDT item path and looks up only its
                // first segment, so "Order.Line" is checked as "Order".
                var nodeNameTempParts = nodeNameTemp.Split(new[] { '.' });
                var sdtItem = currentModel.Get(ObjClass.SDT, new QualifiedName(nodeNameTempParts[0]));
                var sdtItemCommon = currentModel.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", nodeNameTempParts[0]));
                if (sdtItem != null)
                {
                    RenameProperty((XmlElement)node, "SDT", "sdtItem");
                    RemoveProperty((XmlElement)node, "sdtItem");
                    continue;
                }
                if (sdtItemCommon != null)
                {
                    node.Attributes["SDT"].Value = nodeNameTemp + ", GeneXus.Common";
                    RenameProperty((XmlElement)node, "SDT", "sdtItem");
                    RemoveProperty((XmlElement)node, "sdtItem");
                }
            }

            // This runs after the SDT loop, so variables given a basedOn there are not
            // overwritten.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement element in documentElement.SelectNodes(xpath))
            {
                // Replace strips every space in the value, not only trailing ones, so "Cust Name "
                // becomes "CustName". The loop condition rechecks the attribute each pass and
                // stops once the value no longer ends with a space.
                while (element.Attributes[property] != null && (element.Attributes[property].Value.EndsWith(" ")))
                {
                    element.Attributes[property].Value = element.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                // Elements with a missing or empty domain are skipped rather than rejected.
                if (element.Attributes["domain"] == null || string.IsNullOrEmpty(element.Attributes["domain"].Value))
                {
                    continue;
                }
                // The domain name is normalised by FixKnowledgeBaseQualifiedName before the
                // lookup. An unknown domain aborts the whole upgrade with an exception that names
                // the XPath.
                if (currentModel.Get(ObjClass.Domain, new QualifiedName((string)this.FixKnowledgeBaseQualifiedName(element.Attributes["domain"].Value))) == null)
                {
                    throw new ApplicationException("domain " + element.Attributes["domain"].Value +
                                               " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                // Nodes lacking either attribute are skipped. A non-empty basedOn is kept as it
                // is.
                if (node.Attributes[nameAttribute] == null || node.Attributes[basedOnAttribute] == null)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(node.Attributes[basedOnAttribute].Value))
                {
                    continue;
                }
                // An empty basedOn is filled only when the model has an attribute with the
                // variable's own name. For example, variable "CustomerId" becomes basedOn
                // "CustomerId" typed as an attribute. The retype always targets the "basedOn"
                // property, whatever basedOnAttribute names.
                if (currentModel.Get(ObjClass.Attribute, new QualifiedName(node.Attributes[nameAttribute].Value)) != null)
                {
                    node.Attributes[basedOnAttribute].Value = node.Attributes[nameAttribute].Value;
                    ChangePropertyType(node, "basedOn", ObjClass.Attribute);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections always use the flag value false.
            foreach (XmlNode action in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(action, false);
            }
            foreach (XmlNode tab in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Each tab must have a type attribute. Only "Tabular" tabs are converted with the
                // flag set to true.
                if (tab.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(tab, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(tab, false);
                }
            }
        }
    }

    #endregion
}
