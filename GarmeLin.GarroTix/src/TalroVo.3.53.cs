/*
 * Upgrades a pattern instance XML document in place by rewriting its nodes, and reads the current
 * knowledge base model along the way. Parameter names are remapped, variable definitions are
 * rebuilt and resolved against the model, and selection and tab nodes are handed to a node-level
 * action conversion. The public methods are independent entry points, except that
 * ChangeVariableDefinition runs the whitespace and basedOn passes itself, after its SDT loop.
 * Renaming, attribute creation and marking are delegated to inherited helpers, which share the
 * currentModel field.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Xml;
using Artech.Common.Framework.Design;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using GarmeLin.K2B.Common.Properties;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {

            // Every parameter element in the document is visited, at any depth; each one must
            // carry a name attribute.
            foreach (XmlNode parmNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // The match is a prefix test, so "TrnMode.Insert" becomes "K2BTrnMode.Insert",
                // while a name that only contains TrnMode later on is left alone.
                if (parmNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    parmNode.Attributes["name"].Value = parmNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }

            }
        }

        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parmNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (string.IsNullOrEmpty(parmNode.Attributes["name"].Value))
                {
                    parmNode.Attributes["name"].Value = "''";
                }
            }
        }

        /// <summary>
        /// The helper calls run in a fixed order: domain becomes basedOn before basedOn is marked
        /// as a domain reference, and sdt becomes SDT before the loop reads SDT.
        /// </summary>
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            SetAsTransactionAttribute(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            AddAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
            AddAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach (XmlElement node in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                string sdtSelected = node.Attributes["SDT"].Value;
                // Variables with an empty SDT value get no type resolution and keep whatever the
                // earlier passes gave them.
                if (sdtSelected == string.Empty)
                    continue;

                Jalnora.Architecture.Common.Objects.KBObject sdt = (KBObject)currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName(sdtSelected));
                Jalnora.Architecture.Common.Objects.KBObject sdtCommon = (KBObject)currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtSelected));
                // A match in the model's root namespace wins over a GeneXus.Common match, because
                // both lookups run and root is tested first.
                if (sdt != null)
                {
                    SetAsTransactionAttribute(node, "SDT", ObjClass.SDT);
                    CreateNewAttribute(node, "sdt");
                    continue;
                }
                if (sdtCommon != null)
                {
                    // For a GeneXus.Common match the module is appended to the stored value, so
                    // "Messages" becomes "Messages, GeneXus.Common".
                    node.Attributes["SDT"].Value = sdtSelected + ", GeneXus.Common";
                    SetAsTransactionAttribute(node, "SDT", ObjClass.SDT);
                    CreateNewAttribute(node, "sdt");
                    continue;
                }

                // If no SDT exists under that name, a domain with the same name is tried next, and
                // the variable is moved onto basedOn; the name is also recorded in
                // sdtConvertedToDomain.
                if (currentModel.GetObjectByName(ObjClass.Domain, new QualifiedName(sdtSelected)) != null)
                {
                    node.Attributes["basedOn"].Value = sdtSelected;
                    SetAsTransactionAttribute(node, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(sdtSelected);
                    continue;
                }

                Transaction sdtAsTransaction = (Transaction)currentModel.GetObjectByName(Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(sdtSelected));
                if (sdtAsTransaction != null)
                {
                    // Only a transaction flagged as business component is turned into a
                    // transaction reference; a plain transaction match still ends the search,
                    // leaving the node unchanged.
                    if (sdtAsTransaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                    {
                        RenameAttribute(node, "SDT", "transaction");
                        SetAsTransactionAttribute(node, "transaction", ObjClass.Transaction);
                        CreateNewAttribute(node, "businessComponent");
                    }
                    continue;
                }

                // The last resort treats the value as an SDT item path, so "Order.Line" looks up
                // the parent SDT "Order" by its first segment, again preferring root over
                // GeneXus.Common.
                string[] sdtNames = sdtSelected.Split('.');
                KBObject sdtItemParent = (KBObject)currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName(sdtNames[0]));
                SDT sdtGxCommon = (SDT)currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtNames[0]));
                if (sdtItemParent != null)
                {
                    RenameAttribute(node, "SDT", "sdtItem");
                    CreateNewAttribute(node, "sdtItem");
                }
                else if (sdtGxCommon != null)
                {
                    node.Attributes["SDT"].Value = sdtSelected + ", GeneXus.Common";
                    RenameAttribute(node, "SDT", "sdtItem");
                    CreateNewAttribute(node, "sdtItem");
                }
            }

            // Runs before the whitespace pass, which is why FixVariableBasedOnProperty trims names
            // itself.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

       

        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attributes[property] != null)
                {
                    // Although only a trailing space triggers this, Replace strips every space, so
                    // "My Var " becomes "MyVar".
                    if (node.GetAttribute(property).EndsWith(" "))
                    {
                        node.SetAttribute(property, node.GetAttribute(property).Replace(" ", string.Empty));
                    }
                }

            }
        }

        public void ValidateDomainProperty(System.Xml.XmlElement rootElement, string xpath)
        {
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                // Nodes without a domain value are skipped; the first domain not found in the
                // model stops the whole pass with an ApplicationException.
                if (string.IsNullOrEmpty(node.GetAttribute("domain")))
                {
                    continue;
                }
                else
                {
                    if (currentModel.GetObjectByName(Jalnora.Genexus.Common.ObjClass.Domain, new QualifiedName(GetNewAttributeNameOrPropertyValue(node.GetAttribute("domain")))) == null)
                    {
                        throw new ApplicationException("domain " + node.GetAttribute("domain") + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
            }
        }

        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute) 
        {
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                // Nodes lacking either attribute are skipped, and an existing non-empty basedOn is
                // never overwritten.
                if (node.Attributes[nameAttribute] == null || node.Attributes[basedOnAttribute] == null)
                {
                    continue;
                }
                // A variable named "CustomerId " with an empty basedOn gets basedOn "CustomerId"
                // when an attribute of that trimmed name exists, and is then marked as an
                // attribute reference.
                if ((string.IsNullOrEmpty(node.GetAttribute(basedOnAttribute))) && (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.GetAttribute(nameAttribute).Trim()) != null))
                {
                    node.Attributes[basedOnAttribute].Value = node.GetAttribute(nameAttribute).Trim();
                    SetAsTransactionAttribute(node, "basedOn", ObjClass.Attribute);
                    continue;
                }
            }
        }

        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Only selection nodes directly under /instance/level are handled here, always with
            // false as the second argument.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(node, false);
            }

            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // The comparison is case sensitive; every tab whose type is not exactly "Tabular"
                // gets false, and each tab must have a type attribute.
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
