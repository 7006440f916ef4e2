/*
 * Converts an older pattern instance XML document in place, using the current model to decide how
 * references are rewritten. Variable definitions go through a fixed pipeline: bulk attribute
 * renames, per-variable type resolution against the model, then basedOn back-filling and name
 * cleanup. Print and Excel actions on selections and tabs are gathered into a modes element. The
 * class relies on inherited helpers and on the inherited currentModel and sdtConvertedToDomain
 * members.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Every parameter element must carry a name attribute, or reading it throws a
        /// NullReferenceException. Both a missing value and an empty value are replaced by two
        /// single quotes.
        /// </summary>
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (String.IsNullOrEmpty(parameterNode.Attributes["name"].Value))
                {
                    parameterNode.Attributes["name"].Value = "''";
                }
            }
        }

        /// <summary>
        /// The order of calls matters. The loop reads the SDT and basedOn attributes produced by
        /// the earlier helper calls. The two calls after the loop then work on the attributes it
        /// has rewritten.
        /// </summary>
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            ChangeReferencesForNodes(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

            ChangeReferencesForNodes(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

            RenameReferencesForNodes(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);

            ChangeReferencesForNodes(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

            RenameNodes(instanceFile.DocumentElement, "//variables/variable", "name");

            RenameNodes(instanceFile.DocumentElement, "//variables/variable", "SDT");

            // Each non-empty SDT value is resolved by trying candidates in turn, and the first
            // match wins. The order is an SDT with that exact name, then an SDT in the
            // GeneXus.Common module, then a Domain, then a Transaction, and finally a dotted item
            // path.
            foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                string sdt = variableNode.Attributes["SDT"].Value;

                if (sdt != string.Empty)
                {
                    if (currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdt)) != null)
                    {
                        ChangeReferenceForNode((XmlElement)variableNode, "SDT", ObjClass.SDT);
                        ChangeTypeProperty((XmlElement)variableNode, "sdt");
                    }
                    else if (currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdt)) != null)
                    {
                        // The module is appended to the stored value, so a value of Address
                        // becomes Address, GeneXus.Common before the reference is changed.
                        variableNode.Attributes["SDT"].Value = sdt + ", GeneXus.Common";
                        ChangeReferenceForNode((XmlElement)variableNode, "SDT", ObjClass.SDT);
                        ChangeTypeProperty((XmlElement)variableNode, "sdt");
                    }
                    else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdt)) != null)
                    {
                        // The value is copied into basedOn and remembered in sdtConvertedToDomain.
                        // Any later code that reads that collection depends on this step.
                        variableNode.Attributes["basedOn"].Value = sdt;
                        ChangeReferenceForNode((XmlElement)variableNode, "basedOn", ObjClass.Domain);
                        sdtConvertedToDomain.Add(sdt);
                    }
                    else
                    {
                        Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdt));

                        if (transaction != null)
                        {
                            // Only a transaction whose idISBUSINESSCOMPONENT property is true is
                            // rewritten. Any other transaction leaves the variable as it was.
                            if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                            {
                                RenameAttributeForNode((XmlElement)variableNode, "SDT", "transaction");
                                ChangeReferenceForNode((XmlElement)variableNode, "transaction", ObjClass.Transaction);
                                ChangeTypeProperty((XmlElement)variableNode, "businessComponent");
                            }
                        }
                        else
                        {
                            // Only the first segment is looked up, so Customer.Item checks for an
                            // SDT named Customer. Unlike the whole-SDT cases, no reference change
                            // is made here; only the attribute rename and the type change happen.
                            string[] sdtAndItems = sdt.Split('.');

                            if (SDT.Get(currentModel, new QualifiedName(sdtAndItems[0])) != null)
                            {
                                RenameAttributeForNode((XmlElement)variableNode, "SDT", "sdtItem");
                                ChangeTypeProperty((XmlElement)variableNode, "sdtItem");
                            }
                            else if (SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtAndItems[0])) != null)
                            {
                                variableNode.Attributes["SDT"].Value = sdt + ", GeneXus.Common";
                                RenameAttributeForNode((XmlElement)variableNode, "SDT", "sdtItem");
                                ChangeTypeProperty((XmlElement)variableNode, "sdtItem");
                            }
                        }
                    }
                }
            }

            FixVariableBasedOnProperty(instanceFile.DocumentElement,
                "//variables/variable", "name", "basedOn");

            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement,
                "//variables/variable", "name");
        }

        /// <summary>
        /// Fires only when the value ends with a space, but then removes every space in it. For
        /// example, a value of "my var " becomes "myvar". Elements without the attribute are
        /// skipped.
        /// </summary>
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement variableNode in documentElement.SelectNodes(xpath))
            {
                if (variableNode.Attributes[property] != null)
                {
                    if (variableNode.Attributes[property].Value.EndsWith(" "))
                    {
                        variableNode.Attributes[property].Value =
                            variableNode.Attributes[property].Value.Replace(" ", String.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Empty or missing domain values pass. A non-empty value is checked after its object type
        /// prefix is removed. If no such Domain exists, an ApplicationException is thrown naming
        /// the value and the XPath.
        /// </summary>
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement variableElement in rootElement.SelectNodes(xpath))
            {
                if (variableElement.Attributes["domain"] != null)
                {
                    if (!String.IsNullOrEmpty(variableElement.Attributes["domain"].Value) &&
                        Domain.Get(currentModel, new QualifiedName(RemoveObjectTypeNamePrefix(variableElement.Attributes["domain"].Value))) == null)
                    {
                        throw new System.ApplicationException("domain " + variableElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
            }
        }

        /// <summary>
        /// Fills basedOn only when it is present but empty and an Attribute exists with the trimmed
        /// variable name. For example, a variable named CustomerId with an empty basedOn becomes
        /// based on the CustomerId attribute. An existing basedOn value is never overwritten.
        /// </summary>
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement varElement in rootElement.SelectNodes(xpath))
            {
                if (varElement.Attributes[nameAttribute] != null)
                {
                    if (varElement.Attributes[basedOnAttribute] != null &&
                        String.IsNullOrEmpty(varElement.Attributes[basedOnAttribute].Value) &&
                        Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, TrimObjectType(varElement.Attributes[nameAttribute].Value)) != null)
                    {
                        varElement.Attributes[basedOnAttribute].Value = TrimObjectType(varElement.Attributes[nameAttribute].Value);
                        ChangeReferenceForNode(varElement, "basedOn", ObjClass.Attribute);
                    }
                }
            }
        }

        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections are always handled as non-tabular.
            foreach (XmlNode selectionNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selectionNode, false);
            }

            foreach (XmlNode viewNode in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Each tab must have a type attribute. Only the exact value Tabular sets the flag.
                if (viewNode.Attributes["type"].Value != "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(viewNode, false);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(viewNode, true);
                }
            }
        }

        /// <summary>
        /// Reuses the first modes child of the node or appends a new one, whichever value isTabular
        /// has. It then derives the Report and Export modes from the node's actions.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;
            bool hasExport = false;
            bool hasPrint = false;
            string exportCondition = string.Empty;
            string printCondition = string.Empty;

            if (isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes");

                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");

                    objectNode.AppendChild(modesNode);
                }
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");

                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");

                    objectNode.AppendChild(modesNode);
                }
            }

            // Each action must have a name attribute. If several actions share a name, the
            // condition from the last one that carries a condition is kept. An action without a
            // condition keeps any condition already found.
            foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
            {
                if (actionNode.Attributes["name"].Value == "Excel")
                {
                    hasExport = true;

                    if (actionNode.Attributes["condition"] != null)
                    {
                        exportCondition = actionNode.Attributes["condition"].Value;
                    }
                }

                if (actionNode.Attributes["name"].Value == "Print")
                {
                    hasPrint = true;

                    if (actionNode.Attributes["condition"] != null)
                    {
                        printCondition = actionNode.Attributes["condition"].Value;
                    }
                }
            }

            // Both modes are added even when the matching action is absent, with the flag false
            // and an empty condition. Report comes from Print actions and Export from Excel
            // actions.
            AddStandardMode(modesNode, "Report", hasPrint, printCondition);

            AddStandardMode(modesNode, "Export", hasExport, exportCondition);
        }
    }
}
