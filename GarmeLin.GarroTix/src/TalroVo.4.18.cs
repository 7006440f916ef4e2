/*
 * Rewrites a pattern instance XML document in place so that older instance content fits the
 * current pattern format. Parameter names get renamed or filled in, and variable definitions get
 * their attributes renamed and their type resolved. Print and Excel actions on selections and tabs
 * become Report and Export modes. Type resolution queries the shared currentModel, and each SDT
 * name that resolves to a domain is added to the shared sdtConvertedToDomain collection. Inside
 * ChangeVariableDefinition the attribute renames must run before the loop reads them, and the
 * basedOn and whitespace fixes must run after it.
 */
using System;
using System.Xml;
namespace GarmeLin.GarroTix
{
    using System.Xml.XPath;

    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Packages.Patterns.Custom;
    using Artech.Packages.Patterns.Custom.Instances;
    using GarmeLin.GarroTix.Panels.Properties;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Helpers.XML;
    using Artech.Common.Properties;

    internal partial class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            // The XPath "//parameter" matches parameter elements at any depth below the document
            // element, not only direct children.
            foreach (XmlNode trnNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (trnNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    // Replace changes every occurrence of "TrnMode" in the name, not just the
                    // prefix; for example, "TrnMode.Insert" becomes "K2BTrnMode.Insert".
                    trnNode.Attributes["name"].Value = trnNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parmNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (string.IsNullOrEmpty(parmNode.Attributes["name"].Value))
                {
                    // The stored value is the two-character literal of two single quotes, so the
                    // parameter name is no longer empty.
                    parmNode.Attributes["name"].Value = "''";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            string sdtFullName;
            Transaction transactionBO;
            string[] sdtName;

            // "domain" is renamed to "basedOn" first because ConvertNamesToReferences below reads
            // the basedOn attribute.
            RenameAttributes(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            RenameAttributes(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ConvertNamesToReferences(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            // "sdt" is renamed to "SDT" before NormalizeAttribute and the loop, both of which read
            // the attribute under the SDT name.
            RenameAttributes(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            NormalizeAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
            NormalizeAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach (XmlNode instanceVariable in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                XmlElement variableElement = (XmlElement)instanceVariable;
                // Resolution tries each candidate in a fixed order, and the first match wins: an
                // SDT by the full name, then an SDT in module GeneXus.Common, then a domain, then
                // a transaction, and finally the SDT named by the part before the first dot.
                sdtFullName = instanceVariable.Attributes["SDT"].Value;
                if (sdtFullName == string.Empty)
                {
                    // Variables whose SDT value is empty keep their definition unchanged.
                    continue;
                }

                var sdtObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtFullName));
                var commonSdtObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtFullName));
                if (sdtObject != null)
                {
                    ConvertNameToReference(variableElement, "SDT", ObjClass.SDT);
                    SetVariableType(variableElement, "sdt");
                }
                else if (commonSdtObject != null)
                {
                    // The module is appended to the stored name before the reference is built; for
                    // example, "Messages" becomes "Messages, GeneXus.Common".
                    instanceVariable.Attributes["SDT"].Value = sdtFullName + ", GeneXus.Common";
                    ConvertNameToReference(variableElement, "SDT", ObjClass.SDT);
                    SetVariableType(variableElement, "sdt");
                }
                else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtFullName)) != null)
                {
                    // This reads Attributes["basedOn"].Value directly, so the variable must
                    // already carry a basedOn attribute at this point.
                    instanceVariable.Attributes["basedOn"].Value = sdtFullName;
                    ConvertNameToReference(variableElement, "basedOn", ObjClass.Domain);
                    // The name is recorded in the shared sdtConvertedToDomain collection so that
                    // later steps can see which SDT names turned out to be domains.
                    sdtConvertedToDomain.Add(sdtFullName);
                }
                else
                {
                    transactionBO = Transaction.Get(currentModel, new QualifiedName(sdtFullName));
                    if (transactionBO != null)
                    {
                        // A transaction that is not a business component leaves the variable
                        // untouched, and so does a name that matches nothing at all.
                        if (transactionBO.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            RenameAttribute(variableElement, "SDT", "transaction");
                            ConvertNameToReference(variableElement, "transaction", ObjClass.Transaction);
                            SetVariableType(variableElement, "businessComponent");
                        }
                    }
                    else
                    {
                        // Only the first dot-separated segment is looked up; for example,
                        // "Customer.Item" is looked up as "Customer". A name with no dot is looked
                        // up whole.
                        sdtName = sdtFullName.Split(new[] { '.' });
                        var element = SDT.Get(currentModel, new QualifiedName(sdtName[0]));
                        var elementSDT = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtName[0]));

                        if (element != null)
                        {
                            RenameAttribute(variableElement, "SDT", "sdtItem");
                            SetVariableType(variableElement, "sdtItem");
                        }
                        else if (elementSDT != null)
                        {
                            // The GeneXus.Common module is appended just as in the whole-name SDT
                            // case, and then the attribute is renamed to "sdtItem".
                            instanceVariable.Attributes["SDT"].Value = sdtFullName + ", GeneXus.Common";
                            RenameAttribute(variableElement, "SDT", "sdtItem");
                            SetVariableType(variableElement, "sdtItem");
                        }
                    }
                }
            }

            // These steps run after the loop, so basedOn is filled from a matching attribute name
            // only where neither the domain nor the SDT resolution set it.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void DeleteWhiteSpaceAtEndOfVariable(System.Xml.XmlElement documentElement, String xpath, String property)
        {
            foreach (XmlElement sdtvariable in documentElement.SelectNodes(xpath))
            {
                // Elements that lack the attribute are skipped.
                if (sdtvariable.Attributes[property] == null)
                {
                    continue;
                }
                if (sdtvariable.Attributes[property].Value.EndsWith(" "))
                {
                    // Replace removes every space in the value, not only the trailing one; for
                    // example, "My Var " becomes "MyVar". Values that do not end in a space are
                    // left alone, even if they contain spaces.
                    sdtvariable.Attributes[property].Value = sdtvariable.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ValidateDomainProperty(System.Xml.XmlElement rootElement, String xpath)
        {
            // Absent or empty domain attributes are skipped. The first domain name that is not
            // found aborts the run with an ApplicationException that includes the XPath.
            foreach (XmlElement domainvariable in rootElement.SelectNodes(xpath))
            {
                if (domainvariable.Attributes["domain"] == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(domainvariable.Attributes["domain"].Value))
                {
                    continue;
                }
                // The raw attribute value goes through GetDomainName before the lookup, but the
                // error message reports the raw value.
                if (Domain.Get(currentModel, new QualifiedName(GetDomainName(domainvariable.Attributes["domain"].Value))) == null)
                {
                    throw new System.ApplicationException("domain " + domainvariable.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void FixVariableBasedOnProperty(System.Xml.XmlElement rootElement, String xpath, String nameAttribute, String basedOnAttribute)
        {
            // Each condition skips the element, so basedOn is filled only when both attributes
            // exist, basedOn is empty, and an attribute with that name exists in the model.
            foreach (XmlElement variable in rootElement.SelectNodes(xpath))
            {
                if (variable.Attributes[nameAttribute] == null)
                {
                    continue;
                }
                if (variable.Attributes[basedOnAttribute] == null)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(variable.Attributes[basedOnAttribute].Value))
                {
                    continue;
                }
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, variable.Attributes[nameAttribute].Value.Trim()) == null)
                {
                    continue;
                }
                // The name is trimmed both for the lookup and for the stored value; for example, a
                // name of " CustomerId" gives a basedOn of "CustomerId".
                variable.Attributes[basedOnAttribute].Value = variable.Attributes[nameAttribute].Value.Trim();
                ConvertNameToReference(variable, "basedOn", ObjClass.Attribute);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections are always handled with isTabular set to false, and tabs pass true only
            // when their type is "Tabular".
            foreach (XmlNode selectionNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selectionNode, false);
            }

            /*Localize all Tabs in the View*/
            foreach (XmlNode tabPanel in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                /*Localze each tab Grid panel to set its modes*/
                if (tabPanel.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(tabPanel, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(tabPanel, false);
                }
            }
        }

        /// <summary>
        /// Scans the node's actions/action children for the standard Print and Excel actions and
        /// passes what it finds to AddStandardMode, once for Report and once for Export.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, Boolean isTabular)
        {
            System.Xml.XmlNode objectModesNode;

            bool setExportMode;
            bool setReportMode;
            string exportConditionNode;
            string reportConditionNode;

            objectModesNode = null;

            /*
             * Get modes node
             * */
            objectModesNode = objectNode.SelectSingleNode("modes");
            // An empty modes element is created and appended when none exists, so AddStandardMode
            // always receives a node.
            if (objectModesNode == null)
            {
                objectModesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(objectModesNode);
            }

            setExportMode = false;
            setReportMode = false;
            reportConditionNode = string.Empty;
            exportConditionNode = string.Empty;

            //Process the actions in objectNode to Set the corresponding modes (Report/Export)
            foreach (XmlNode nodeAction in objectNode.SelectNodes("actions/action"))
            {
                //Check if is the standar Print action
                if (nodeAction.Attributes["name"].Value == "Print")
                {
                    // If several Print actions exist, the flag stays true, and the condition from
                    // the last action that has one is kept; the same holds for Excel.
                    setReportMode = true;
                    if (nodeAction.Attributes["condition"] != null)
                    {
                        reportConditionNode = nodeAction.Attributes["condition"].Value;
                    }
                }
                else if (nodeAction.Attributes["name"].Value == "Excel")
                {
                    setExportMode = true;
                    if (nodeAction.Attributes["condition"] != null)
                    {
                        exportConditionNode = nodeAction.Attributes["condition"].Value;
                    }
                }
            }

            // Both calls are made even when the matching flag is false, and the condition is an
            // empty string when no matching action had a condition attribute.
            AddStandardMode(objectModesNode, "Report", setReportMode, reportConditionNode);
            AddStandardMode(objectModesNode, "Export", setExportMode, exportConditionNode);
        }
    }
}
