/*
 * Rewrites a pattern instance XML document in place into a newer shape, looking up names in the
 * knowledge base held in currentModel. Parameters with empty names get a quoted empty string.
 * Variable definitions have attributes renamed and their names resolved into object references.
 * Print and Excel actions become Report and Export modes. ChangeVariableDefinition runs a fixed
 * sequence: renames first, then per-variable type resolution, then basedOn repair from attribute
 * names, then space cleanup. Each domain that came in through the SDT attribute is also recorded
 * in the shared sdtConvertedToDomain collection.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Common;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            // Matches parameter elements at any depth. Any name that is empty or missing a value
            // is replaced with the two-character literal '' so that it still reads as an empty
            // string.
            foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
            {
                if (String.IsNullOrEmpty(node.Attributes["name"].Value))
                {
                    node.Attributes["name"].Value = "''";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // The renames must run before the loop below, which reads SDT directly and only ever
            // writes basedOn.
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ConvertNameToReference(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            AddAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
            AddAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach (XmlElement varNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                string referencedSDTVarName = varNode.Attributes["SDT"].Value;
                if (referencedSDTVarName == string.Empty)
                    continue;

                // Both lookups run before branching. A name found in the default module wins over
                // the same name in GeneXus.Common.
                KBObject sdtObject = KBObject.Get(currentModel, ObjClass.SDT, new QualifiedName(referencedSDTVarName));
                KBObject commonSdtObject = KBObject.Get(currentModel, ObjClass.SDT, new QualifiedName("GeneXus.Common", referencedSDTVarName));
                if (sdtObject != null)
                {
                    ConvertNameToReference(varNode, "SDT", ObjClass.SDT);
                    AddAttribute(varNode, "sdt");
                }
                else if (commonSdtObject != null)
                {
                    // The name exists only in GeneXus.Common, so the module is appended before the
                    // reference conversion: Messages becomes "Messages, GeneXus.Common".
                    varNode.Attributes["SDT"].Value = referencedSDTVarName + ", GeneXus.Common";
                    ConvertNameToReference(varNode, "SDT", ObjClass.SDT);
                    AddAttribute(varNode, "sdt");
                }
                else if (KBObject.Get(currentModel, ObjClass.Domain, new QualifiedName(referencedSDTVarName)) != null)
                {
                    varNode.SetAttribute("basedOn", referencedSDTVarName);
                    ConvertNameToReference(varNode, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(referencedSDTVarName);
                }
                else
                {
                    Transaction transaction = Transaction.Get(currentModel, new QualifiedName(referencedSDTVarName));
                    // An existing transaction that is not a business component falls through with
                    // no change, so SDT keeps its raw name.
                    if (transaction != null)
                    {
                        if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            RenameAttribute(varNode, "SDT", "transaction");
                            ConvertNameToReference(varNode, "transaction", ObjClass.Transaction);
                            AddAttribute(varNode, "businessComponent");
                        }
                    }
                    else
                    {
                        // Treats the value as an SDT item path and resolves only the first
                        // segment. For example, "Order.Line" looks up the SDT "Order", and the
                        // whole value is then kept under sdtItem.
                        string[] parts = referencedSDTVarName.Split(new [] { '.'});
                        SDT basedOnSDT = SDT.Get(currentModel, new QualifiedName(parts[0]));
                        SDT commonSDT = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", parts[0]));
                        if (basedOnSDT != null)
                        {
                            RenameAttribute(varNode, "SDT", "sdtItem");
                            AddAttribute(varNode, "sdtItem");
                        }
                        else if (commonSDT != null)
                        {
                            varNode.Attributes["SDT"].Value = referencedSDTVarName + ", GeneXus.Common";
                            RenameAttribute(varNode, "SDT", "sdtItem");
                            AddAttribute(varNode, "sdtItem");
                        }
                    }
                }
            }

            // Runs after the loop so that variables still left with an empty basedOn can be filled
            // from a same-named attribute. Space removal comes last because
            // FixVariableBasedOnProperty trims the name on its own.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement element in documentElement.SelectNodes(xpath))
            {
                // Only values that end in a space are touched, but then every space is removed,
                // not just the trailing ones: "My Var " becomes "MyVar".
                if (element.Attributes[property] != null && element.Attributes[property].Value.EndsWith(" "))
                {
                    element.Attributes[property].Value = element.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement xmlElement in rootElement.SelectNodes(xpath))
            {
                // Elements without a domain, or with an empty one, are not checked.
                if (xmlElement.Attributes["domain"] == null || String.IsNullOrEmpty(xmlElement.Attributes["domain"].Value))
                {
                    continue;
                }

                // The stored value is first passed through ReplaceLegacyObjects, so a legacy name
                // is validated under its replacement. The exception message quotes the unmapped
                // value together with the XPath that was used.
                if (Jalnora.Genexus.Common.Objects.Domain.Get(currentModel, new QualifiedName(ReplaceLegacyObjects(xmlElement.Attributes["domain"].Value))) == null)
                {
                    throw new ApplicationException("domain " + xmlElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement xmlElement in rootElement.SelectNodes(xpath))
            {
                if (xmlElement.Attributes[nameAttribute] != null)
                {
                    // Acts only when basedOn is present and empty. A missing basedOn, or one that
                    // already has a value, is left alone.
                    if ((xmlElement.Attributes[basedOnAttribute] == null) || (!String.IsNullOrEmpty(xmlElement.Attributes[basedOnAttribute].Value)))
                        continue;

                    // The trimmed name is used for both the lookup and the new value. For example,
                    // name "CustomerId " with basedOn "" becomes basedOn "CustomerId", which is
                    // then converted into an attribute reference.
                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, xmlElement.Attributes[nameAttribute].Value.Trim()) != null)
                    {
                        xmlElement.Attributes[basedOnAttribute].Value = xmlElement.Attributes[nameAttribute].Value.Trim();

                        ConvertNameToReference(xmlElement, "basedOn", ObjClass.Attribute);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections and view tabs are converted separately. Only tabs whose type is exactly
            // "Tabular" are passed with the tabular flag.
            foreach (XmlNode objectNode in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(objectNode, false);
            }

            foreach (XmlNode tabNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                if (tabNode.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(tabNode, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(tabNode, false);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modes = null;

            // In both branches the node is given a modes child, created and appended when it is
            // missing, so AddStandardMode always receives a non-null parent.
            if (!isTabular)
            {
                modes = objectNode.SelectSingleNode("modes");
                if (modes == null)
                {
                    modes = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modes);
                }
            }
            else
            {
                modes = objectNode.SelectSingleNode("modes");

                if (modes == null)
                {
                    modes = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modes);
                }
            }

            bool isPrint = false;
            bool isExcel = false;
            string printCondition, excelCondition;

            printCondition = excelCondition = string.Empty;

            // Scans only the direct actions/action children. If an action name repeats, the
            // condition from the last one seen wins. An action without a condition keeps the empty
            // string.
            foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
            {
                if (action.Attributes["name"].Value == "Excel")
                {
                    isExcel = true;
                    if (action.Attributes["condition"] != null)
                        excelCondition = action.Attributes["condition"].Value;
                }

                if (action.Attributes["name"].Value == "Print")
                {
                    isPrint = true;
                    if (action.Attributes["condition"] != null)
                        printCondition = action.Attributes["condition"].Value;
                }
            }

            // Both modes are always passed on, even when the matching action was absent. In that
            // case the flag is false and the condition is empty.
            AddStandardMode(modes, "Report", isPrint, printCondition);
            AddStandardMode(modes, "Export", isExcel, excelCondition);
        }
    }
}
