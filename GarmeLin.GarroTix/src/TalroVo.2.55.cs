/*
 * Rewrites a pattern instance XmlDocument in place by editing attributes on parameter, variable,
 * selection and tab nodes that it finds by XPath. Parameter names are changed with plain string
 * edits. Variable definitions are renamed, converted and checked against objects looked up in
 * currentModel, so the model must be available before these methods run. ChangeVariableDefinition
 * runs a fixed sequence of rename and conversion helpers, then finishes with
 * FixVariableBasedOnProperty and DeleteWhiteSpaceAtEndOfVariable. ValidateDomainProperty stops
 * processing with an ApplicationException when a referenced domain is missing.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;


namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Only names containing "TrnMode." are touched, and every "TrnMode" in them
                // becomes "K2BTrnMode", e.g. "TrnMode.Insert" becomes "K2BTrnMode.Insert".
                if (node.Attributes["name"].Value.Contains("TrnMode."))
                {
                    node.Attributes["name"].Value = node.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Each selected parameter must carry a name attribute, since it is read without a
                // null check; an empty name is replaced by the two-quote literal ''.
                if (string.IsNullOrEmpty(node.Attributes["name"].Value))
                {
                    node.Attributes["name"].Value = "''";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {

            // The renames run before the conversions because the later steps address the new
            // names: basedOn is converted only after domain has been renamed to it, and SDT is
            // read in the loop only after sdt has been renamed to SDT.
            RenameProperty(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            RenameProperty(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ConvertObjectReferenceProperty(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            RenameProperty(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            ConvertNamingStrategyToCSharp(instanceFile.DocumentElement, "//variables/variable", "name");
            ConvertNamingStrategyToCSharp(instanceFile.DocumentElement, "//variables/variable", "SDT");

            // Each variable is classified by its SDT value in priority order: an SDT in the model,
            // an SDT in module GeneXus.Common, a domain, a business component transaction, and
            // finally the parent SDT of a dotted item name.
            foreach (XmlElement variable in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                // SDT is read without a null check, so every variable is expected to carry it at
                // this point; an empty value means there is no type reference and the variable is
                // skipped.
                string sdtAttributeValue = variable.Attributes["SDT"].Value;

                if (sdtAttributeValue == string.Empty)
                {
                    continue;
                }

                // Both lookups run before the branch; the unqualified name is tried first, then
                // the same name inside the GeneXus.Common module.
                Jalnora.Architecture.Common.Objects.KBObject sdt = (Jalnora.Architecture.Common.Objects.KBObject)(currentModel.GetObject(ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName(sdtAttributeValue)));
                Jalnora.Architecture.Common.Objects.KBObject sdtRef = (Jalnora.Architecture.Common.Objects.KBObject)(currentModel.GetObject(ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus.Common", sdtAttributeValue)));
                if (sdt != null)
                {
                    ConvertProperty(variable, "SDT", ObjClass.SDT);
                    ConvertNamingStrategyToCSharp(variable, "sdt");
                }
                else if (sdtRef != null)
                {
                    // Appends the module so the conversion resolves the module-qualified SDT, e.g.
                    // "Messages" becomes "Messages, GeneXus.Common".
                    variable.Attributes["SDT"].Value = sdtAttributeValue + ", GeneXus.Common";
                    ConvertProperty(variable, "SDT", ObjClass.SDT);
                    ConvertNamingStrategyToCSharp(variable, "sdt");
                }
                else if (currentModel.GetObject(ObjClass.Domain, new Jalnora.Architecture.Common.Objects.QualifiedName(sdtAttributeValue)) != null)
                {
                    // The value names a domain rather than an SDT, so it is copied into basedOn,
                    // which must already exist, and recorded in the shared sdtConvertedToDomain
                    // collection.
                    variable.Attributes["basedOn"].Value = sdtAttributeValue;
                    ConvertProperty(variable, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(sdtAttributeValue);
                }
                else
                {
                    Transaction transaction = (Transaction)currentModel.GetObject(new QualifiedName(sdtAttributeValue));
                    if (transaction != null)
                    {
                        // Transactions that are not business components are left unchanged,
                        // keeping their SDT attribute.
                        if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            RenameProperty(variable, "SDT", "transaction");
                            ConvertProperty(variable, "transaction", ObjClass.Transaction);
                            ConvertNamingStrategyToCSharp(variable, "businessComponent");
                        }
                    }
                    else
                    {
                        // For a dotted item name only the first segment is looked up, e.g.
                        // "Customer.Address" checks for SDT "Customer"; a name without a dot looks
                        // up itself, and if no parent is found the variable stays as it is.
                        string[] onlySdtName = sdtAttributeValue.Split(new char[] { '.' });

                        Jalnora.Genexus.Common.Objects.SDT parentSdt = Jalnora.Genexus.Common.Objects.SDT.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(onlySdtName[0]));
                        Jalnora.Genexus.Common.Objects.SDT parentSdtRef = Jalnora.Genexus.Common.Objects.SDT.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus.Common", onlySdtName[0]));
                        if (parentSdt != null)
                        {
                            RenameProperty(variable, "SDT", "sdtItem");
                            ConvertNamingStrategyToCSharp(variable, "sdtItem");
                        }
                        else if (parentSdtRef != null)
                        {
                            variable.Attributes["SDT"].Value = sdtAttributeValue + ", GeneXus.Common";
                            RenameProperty(variable, "SDT", "sdtItem");
                            ConvertNamingStrategyToCSharp(variable, "sdtItem");
                        }
                    }                    
                }
            }         
            // Runs after the loop so that variables whose basedOn is still empty can fall back to
            // an attribute with the same name.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable((XmlElement)instanceFile.DocumentElement, "//variables/variable", "name");                    
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement element in documentElement.SelectNodes(xpath))
            {
                if (element.Attributes[property] != null && element.Attributes[property].Value.EndsWith(" "))
                {
                    // When the value ends with a space, Replace removes every space in it, e.g.
                    // "Total Amount " becomes "TotalAmount".
                    element.Attributes[property].Value = element.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                if (element.Attributes["domain"] != null && !string.IsNullOrEmpty(element.Attributes["domain"].Value))
                {
                    // The domain name passes through ConvertNamingStrategyToCSharp before the
                    // lookup, while the message shows the raw value together with the XPath that
                    // selected the element.
                    if (Jalnora.Genexus.Common.Objects.Domain.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(ConvertNamingStrategyToCSharp(element.Attributes["domain"].Value))) == null)
                    {
                        throw new ApplicationException("domain " + element.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            var selectedElements = rootElement.SelectNodes(xpath);
            foreach (XmlElement variable in selectedElements)
            {
                // Only variables that carry both attributes and have an empty basedOn are changed;
                // the converted name is looked up as an attribute in currentModel and, if found,
                // written to basedOn and converted as an Attribute reference.
                if (variable.Attributes[nameAttribute] != null)
                {
                    if (variable.Attributes[basedOnAttribute] != null)
                    {
                        if (string.IsNullOrEmpty(variable.Attributes[basedOnAttribute].Value))
                        {
                            if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, ConvertNamingStrategyToCSharp(variable.Attributes[nameAttribute].Value)) != null)
                            {
                                variable.Attributes[basedOnAttribute].Value = ConvertNamingStrategyToCSharp(variable.Attributes[nameAttribute].Value);
                                ConvertProperty(variable, "basedOn", ObjClass.Attribute);
                            }
                        }
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Every selection node and every tab not typed "Tabular" is converted with false; only
            // tabs whose type is exactly "Tabular" get true, and each tab must carry a type
            // attribute.
            foreach (XmlNode selectionNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selectionNode, false);
            }

            foreach (XmlNode tabNode in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                if (tabNode.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(tabNode, true);
                    // The continue keeps a Tabular tab from being converted a second time with
                    // false.
                    continue;
                }
                ConvertStandardActionPrintAndExcelToModes(tabNode, false);
            }
        }
    }
}
