/*
 * Rewrites a pattern instance XML document in place so its parameters, variables and Print/Excel
 * actions fit a newer layout, checking names against the knowledge base held in currentModel.
 * ChangeVariableDefinition is the main variable pass. It renames variable attributes, then sorts
 * each SDT value by a chain of knowledge-base lookups into an SDT, domain, business component or
 * SDT item reference. After that it fills empty basedOn values from matching attributes and strips
 * spaces from names. ConvertStandardActionPrintAndExcelToModes scans selection and tab nodes for
 * Excel and Print actions and hands what it finds to AddStandardMode under a modes node.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// TalroVo
    /// </summary>
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Replace empty value parameters with '' string
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            // The "//parameter" path matches parameter elements at any depth, and each one whose
            // name is empty or only whitespace is changed.
            foreach (XmlNode n in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (string.IsNullOrWhiteSpace(n.Attributes["name"].Value))
                {
                    // For example, name=" " becomes name="''", a literal pair of single quotes.
                    n.Attributes["name"].Value = "''";
                }
            }
        }

        /// <summary>
        /// Order matters here: domain and value are renamed to basedOn and onStartValue before
        /// basedOn is converted, and sdt is renamed to SDT before normalization and the loop that
        /// reads the SDT attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            //Replace the domain with basedOn
            RenameAttributeIfExists(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

            //Replace the value with onStartValue
            RenameAttributeIfExists(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

            ConvertAttributeToReference(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);

            RenameAttributeIfExists(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

            NormalizeAttributeValue(instanceFile.DocumentElement, "//variables/variable", "name");
            NormalizeAttributeValue(instanceFile.DocumentElement, "//variables/variable", "SDT");

            //Select all variables
            foreach (XmlElement n in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                //Get the sdt value
                string currentsdt = n.Attributes["SDT"].Value;
                // Lookups are tried in a fixed order: plain SDT, SDT in GeneXus.Common, domain,
                // transaction, and finally the first dotted segment as an SDT. The first match
                // wins.
                if (currentsdt != string.Empty)
                {
                    KBObject sdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(currentsdt));
                    // Both SDT lookups run before the checks, but the GeneXus.Common result is
                    // used only when the plain name finds nothing.
                    KBObject sdtgen = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", currentsdt));
                    if (sdt != null)
                    {
                        ConvertAttributeToReference(n, "SDT", ObjClass.SDT);
                        SetVariableType(n, "sdt");
                    }
                    else if (sdtgen != null)
                    {
                        // For example, "Messages" becomes "Messages, GeneXus.Common" before being
                        // converted to a reference.
                        n.Attributes["SDT"].Value = currentsdt + ", GeneXus.Common";
                        ConvertAttributeToReference(n, "SDT", ObjClass.SDT);
                        SetVariableType(n, "sdt");
                    }
                    else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(currentsdt)) != null)
                    {
                        // The name is copied into basedOn and recorded in sdtConvertedToDomain.
                        // The SDT attribute itself is left as it was.
                        n.Attributes["basedOn"].Value = currentsdt;
                        ConvertAttributeToReference(n, "basedOn", ObjClass.Domain);
                        sdtConvertedToDomain.Add(currentsdt);
                    }
                    else
                    {
                        //Get the current object type
                        Transaction currentObject = Transaction.Get(currentModel, new QualifiedName(currentsdt));
                        if (currentObject != null)
                        {
                            // Only transactions whose idISBUSINESSCOMPONENT property is true are
                            // changed. Any other transaction leaves the variable untouched.
                            if (currentObject.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                            {
                                RenameAttributeIfExists(n, "SDT", "transaction");
                                ConvertAttributeToReference(n, "transaction", ObjClass.Transaction);
                                SetVariableType(n, "businessComponent");
                            }
                        }
                        else
                        {
                            //Select the SDT of the item
                            string[] properties = currentsdt.Split(
                              new[] { '.' });

                            // For example, "Customer.Item" splits to look up "Customer" as an SDT.
                            // The full dotted value stays in the attribute renamed to sdtItem,
                            // which is not converted to a reference. A value matching none of
                            // these lookups is left as is.
                            SDT itemsdt = SDT.Get(currentModel, new QualifiedName(properties[0]));
                            SDT itemsdtgen = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", properties[0]));
                            if (itemsdt != null)
                            {
                                RenameAttributeIfExists(n, "SDT", "sdtItem");
                                SetVariableType(n, "sdtItem");
                            }
                            else if (itemsdtgen != null)
                            {
                                // The suffix is appended to the whole dotted value, as in
                                // "Messages.Message, GeneXus.Common".
                                n.Attributes["SDT"].Value = currentsdt + ", GeneXus.Common";
                                RenameAttributeIfExists(n, "SDT", "sdtItem");
                                SetVariableType(n, "sdtItem");
                            }
                        }
                    }
                }
            }

            // This runs after the loop, so basedOn values set by the domain branch are not empty
            // and are left alone.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

            //Delete spaces at end of variables.
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        /// <summary>
        /// Removes every space character anywhere in the value, not only trailing ones. For
        /// example, "My Var " becomes "MyVar". Tabs are kept, and elements without the attribute
        /// are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement varxml in documentElement.SelectNodes(xpath))
            {
                if (varxml.Attributes[property] != null && varxml.Attributes[property].Value.Contains(" "))
                {
                    varxml.Attributes[property].Value = varxml.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        /// <summary>
        /// Checks the old domain attribute: blank values are skipped, and each value is passed
        /// through GetNewPatternPath before the lookup. The first domain not found stops the run
        /// with an ApplicationException naming the domain and the xpath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement varxml in rootElement.SelectNodes(xpath))
            {
                //Find in the xml the variables with domain property
                if (varxml.Attributes["domain"] != null && !string.IsNullOrWhiteSpace(varxml.Attributes["domain"].Value))
                {
                    //Try to find the domain in the knowledge base.
                    if (Domain.Get(currentModel, new QualifiedName(GetNewPatternPath(varxml.Attributes["domain"].Value))) == null)
                    {
                        throw new System.ApplicationException("domain " + varxml.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
            }
        }

        /// <summary>
        /// Fills basedOn only where the attribute exists but is blank, using the trimmed variable
        /// name when a knowledge-base attribute has that name. The basedOn attribute is then
        /// converted to an attribute reference. For example, a variable named " Price " becomes
        /// basedOn="Price" if attribute Price exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement varxml in rootElement.SelectNodes(xpath))
            {
                if (varxml.Attributes[nameAttribute] != null)
                {
                    if (varxml.Attributes[basedOnAttribute] != null && string.IsNullOrWhiteSpace(varxml.Attributes[basedOnAttribute].Value))
                    {
                        //Check if the variable name is an attribute in knowledge base
                        if (Attribute.Get(currentModel, varxml.Attributes[nameAttribute].Value.Trim()) == null)
                        {
                            // With no matching attribute, basedOn stays blank and the variable is
                            // skipped.
                            continue;
                        }

                        varxml.Attributes[basedOnAttribute].Value = varxml.Attributes[nameAttribute].Value.Trim();
                        ConvertAttributeToReference(varxml, "basedOn", ObjClass.Attribute);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // These absolute paths only reach selection and tab nodes directly under
            // /instance/level.
            foreach (XmlNode objectNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(objectNode, false);
            }

            foreach (XmlNode objectNodeInTabularLevel in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Tabs whose type is "Tabular" are passed true, and all other tabs false.
                if (objectNodeInTabularLevel.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(objectNodeInTabularLevel, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(objectNodeInTabularLevel, false);
                }
            }
        }

        /// <summary>
        /// Convert standard action print and excel to object's modes
        /// </summary>
        /// <param name="objectNode">The object node</param>
        /// <param name="isTabular">Is the node in a tabular view</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;

            if (!isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes");
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");
            }

            //Create the modes node if it doesn't exist
            if (modesNode == null)
            {
                // The new element belongs to the same document and is appended as the last child,
                // so AddStandardMode always has a modes node to work with.
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }

            // Presence flags and conditions are gathered over all actions. With several Excel or
            // Print actions, the last one carrying a condition supplies it, and the condition
            // stays empty if none has one.
            bool hasExcel = false;
            bool hasPrint = false;
            string printCondition = string.Empty;
            string excelCondition = string.Empty;

            //Select all actions
            foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
            {
                if (action.Attributes["name"].Value == "Excel")
                {
                    hasExcel = true;
                    if (action.Attributes["condition"] != null)
                    {
                        excelCondition = action.Attributes["condition"].Value;
                    }
                }

                if (action.Attributes["name"].Value == "Print")
                {
                    hasPrint = true;
                    if (action.Attributes["condition"] != null)
                    {
                        printCondition = action.Attributes["condition"].Value;
                    }
                }
            }

            // Both modes are passed on even when their action is absent; the flag tells
            // AddStandardMode whether the action was found.
            AddStandardMode(modesNode, "Report", hasPrint, printCondition);
            AddStandardMode(modesNode, "Export", hasExcel, excelCondition);
        }
    }
}
