/*
 * Rewrites a pattern instance XML document in place so that its parameters, variables and tabs
 * line up with objects in the current knowledge base model. The class extends PatternImportHelper
 * and uses its currentModel, its sdtConvertedToDomain list and its node-rewriting helpers. Each
 * method walks the nodes picked by an XPath query and edits their child elements, looking up names
 * in the model to choose how a variable's type is written. ChangeVariableDefinition runs a fixed
 * order: child nodes are renamed first, then each SDT value is resolved, then empty basedOn values
 * are filled and spaces are stripped from names.
 */
using Jalnora.Packages.Patterns.Custom;
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;


namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Declares no fields of its own; each method works on the document or element passed in and on
    /// the model inherited from PatternImportHelper.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithSELDAZOTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
            {
                if (node["name"].InnerText.StartsWith("TrnMode."))
                {
                    // Replace swaps every occurrence, so "TrnMode.Insert" becomes
                    // "SELDAZOTrnMode.Insert".
                    node["name"].InnerText = node["name"].InnerText.Replace("TrnMode", "SELDAZOTrnMode");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
            {
                // Only a name that is exactly empty is changed, and it becomes the two-character
                // text ''; a name made of spaces is left as is.
                if (node["name"].InnerText == "")
                {
                    node["name"].InnerText = "''";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // These calls pass "basedOn" and "SDT", the names the loop below reads, so they must
            // run before it.
            ReplaceAtributeNameType(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            ReplaceAtributeNameType(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ReplaceAttributeTransactionToDomainWithAttribute(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            ReplaceAtributeNameType(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            ReplaceNamesAddingGXA(instanceFile.DocumentElement, "//variables/variable", "name");
            ReplaceNamesAddingGXA(instanceFile.DocumentElement, "//variables/variable", "SDT");
            foreach (XmlElement element in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                // An empty SDT value skips every lookup and leaves the variable as the earlier
                // calls left it.
                string sdtValue = element.SelectSingleNode("SDT").InnerText;
                if (sdtValue != string.Empty)
                {
                    // Both lookups run up front: first the plain name, then the same name in the
                    // GeneXus.Common module; the plain match wins when both exist.
                    KBObject sdtObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtValue));
                    KBObject commonSdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtValue));
                    if (sdtObject != null)
                    {
                        ReplaceNameAtributeToObjectType(element, "SDT", ObjClass.SDT);
                        DeleteNode(element, "sdt");
                    }
                    else if (commonSdt != null)
                    {
                        // For example, "Address" becomes "Address, GeneXus.Common" before the type
                        // is rewritten.
                        element.SelectSingleNode("SDT").InnerText = sdtValue + ", GeneXus.Common";
                        ReplaceNameAtributeToObjectType(element, "SDT", ObjClass.SDT);
                        DeleteNode(element, "sdt");
                    }
                    else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtValue)) != null)
                    {
                        // A value naming a domain is copied into basedOn and added to
                        // sdtConvertedToDomain; the sdt node is not deleted on this path.
                        element.SelectSingleNode("basedOn").InnerText = sdtValue;
                        ReplaceNameAtributeToObjectType(element, "basedOn", ObjClass.Domain);
                        sdtConvertedToDomain.Add(sdtValue);
                    }
                    else
                    {
                        Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdtValue));
                        if (transaction != null)
                        {
                            // Only a transaction whose business component property is true is
                            // rewritten; any other transaction leaves the element unchanged.
                            if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                            {
                                ReplaceNodeAtributes(element, "SDT", "transaction");
                                ReplaceNameAtributeToObjectType(element, "transaction", ObjClass.Transaction);
                                DeleteNode(element, "businessComponent");
                            }
                        }
                        else
                        {
                            // Only the first dot-separated segment is looked up, so
                            // "Customer.Item" checks "Customer" in the model and then in
                            // GeneXus.Common; if neither exists, nothing changes.
                            string[] module = sdtValue.Split('.');
                            KBObject kbObject = currentModel.Objects.Get(new QualifiedName(module[0]));
                            SDT sdt = (SDT)currentModel.Objects.Get(new QualifiedName("GeneXus.Common", module[0]));
                            if (kbObject != null)
                            {
                                ReplaceNodeAtributes(element, "SDT", "sdtItem");
                                DeleteNode(element, "sdtItem");
                            }
                            else if (sdt != null)
                            {
                                element.SelectSingleNode("SDT").InnerText = sdtValue + ", GeneXus.Common";
                                ReplaceNodeAtributes(element, "SDT", "sdtItem");
                                DeleteNode(element, "sdtItem");
                            }
                        }
                    }
                }
            }
            // Runs after type resolution so only variables still left with an empty basedOn are
            // filled from their names; spaces are stripped last.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            // A value is changed only when it ends with a space, and then every space in it is
            // removed, so "My Var " becomes "MyVar" while "My Var" stays as is.
            foreach (XmlElement variable in documentElement.SelectNodes(xpath))
            {
                if (variable.SelectSingleNode(property) != null)
                {
                    var text = variable.SelectSingleNode(property).InnerText;
                    if (text.EndsWith(" "))
                    {
                        text = text.Replace(" ", string.Empty);
                        variable.SelectSingleNode(property).InnerText = text;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            // Nodes with no domain child or empty domain text pass; the first domain that
            // FormattedInstancePath and the model lookup cannot find stops the walk with an
            // ApplicationException naming the domain and the XPath.
            foreach (XmlElement variable in rootElement.SelectNodes(xpath))
            {
                if(variable.SelectSingleNode("domain") != null)
                {
                    if (!string.IsNullOrEmpty(variable.SelectSingleNode("domain").InnerText))
                    {
                        var domain = currentModel.Objects.Get(new QualifiedName(FormattedInstancePath(variable.SelectSingleNode("domain").InnerText)));
                        if (domain == null)
                        {
                            throw new System.ApplicationException("domain " + variable.SelectSingleNode("domain").InnerText + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement variable in rootElement.SelectNodes(xpath))
            {
                // Only a basedOn that exists and is empty is filled, so a value set earlier is
                // never overwritten.
                if (variable.SelectSingleNode(nameAttribute) != null && variable.SelectSingleNode(basedOnAttribute) != null && string.IsNullOrEmpty(variable.SelectSingleNode(basedOnAttribute).InnerText))
                {
                    // The variable's own name, converted by ConvertToQualifiedName, must match a
                    // model object; that name is then written into basedOn and typed as an
                    // attribute.
                    if (currentModel.Objects.Get(ConvertToQualifiedName(variable.SelectSingleNode(nameAttribute).InnerText)) != null)
                    {
                        variable.SelectSingleNode(basedOnAttribute).InnerText = ConvertToQualifiedName(variable.SelectSingleNode(nameAttribute).InnerText);
                        ReplaceNameAtributeToObjectType(variable, "basedOn", ObjClass.Attribute);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selection nodes and view tabs under /instance/level are passed to the two-argument
            // overload.
            foreach (XmlNode selectionTab in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selectionTab, false);
            }
            foreach (XmlNode viewTab in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // The flag is true only for a view tab whose type text is exactly "Tabular"; every
                // selection node gets false.
                if (viewTab.SelectSingleNode("type").InnerText == "Tabular")
                    ConvertStandardActionPrintAndExcelToModes(viewTab, true);
                else
                    ConvertStandardActionPrintAndExcelToModes(viewTab, false);
            }
        }
    }

}
