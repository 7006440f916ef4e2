/*
 * Rewrites a pattern instance XML document in place so that its parameters, variables and actions
 * take renamed forms that match the current knowledge base model. Parameter names are rewritten by
 * XPath. Variable definitions are renamed, resolved through lookups in base.currentModel and
 * turned into object references. Action selections and tabs are handed to a per-node overload of
 * the action conversion. ChangeVariableDefinition does its attribute renames before its
 * per-variable loop and ends by calling FixVariableBasedOnProperty and then
 * DeleteWhiteSpaceAtEndOfVariable.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;



namespace GarmeLin.GarroTix
{
    partial class TalroVo: PatternImportHelper
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            // Every parameter element anywhere in the document is visited. Each one must carry a
            // name attribute, because a missing one makes the indexer return null and the value
            // access throw.
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                if (parameter.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    // Only names that begin with "TrnMode." change, and Replace rewrites every
                    // occurrence, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
                    parameter.Attributes["name"].Value = parameter.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                // The check is on the name attribute itself, and a name of "" is set to two single
                // quotes.
                if (String.IsNullOrEmpty(parameter.Attributes["name"].Value))
                {
                    parameter.Attributes["name"].Value = "''";
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            XmlElement rootElement = instanceFile.DocumentElement;

            // These renames run first because the loop below reads the SDT and basedOn attributes
            // by their new names.
            base.RenameAttribute(rootElement, "//variables/variable", "domain", "basedOn");
            base.RenameAttribute(rootElement, "//variables/variable", "value", "onStartValue");
            base.ConvertToObjectReference(rootElement, "//variables/variable", "basedOn", ObjClass.Domain);
            base.RenameAttribute(rootElement, "//variables/variable", "sdt", "SDT");
            base.AddAttribute(rootElement, "//variables/variable", "name");
            base.AddAttribute(rootElement, "//variables/variable", "SDT");

            // Each variable with a non-empty SDT value is resolved in a fixed order, and the first
            // match decides the rewrite. The order is: SDT by plain name, SDT in the
            // GeneXus.Common module, domain, transaction, and finally an SDT named by the part
            // before the first dot, treated as an item type.
            foreach (XmlNode variable in rootElement.SelectNodes("//variables/variable"))
            {
                XmlElement variableElement = (XmlElement)variable;
                string variableType = variable.Attributes["SDT"].Value;
                if (variableType == string.Empty)
                    continue;

                object auxSdtObject = base.currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(variableType));
                KBObject auxSdtObjectActual = base.currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", variableType));

                if (auxSdtObject != null)
                {
                    base.ConvertToObjectReference(variableElement, "SDT", ObjClass.SDT);
                    base.AddAttribute(variableElement, "sdt");
                }
                else if (auxSdtObjectActual != null)
                {
                    // The module is appended before the conversion so that the reference names the
                    // module-qualified SDT, e.g. a type Foo becomes "Foo, GeneXus.Common".
                    variable.Attributes["SDT"].Value = variableType + ", GeneXus.Common";
                    base.ConvertToObjectReference(variableElement, "SDT", ObjClass.SDT);
                    base.AddAttribute(variableElement, "sdt");
                }
                else if (base.currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(variableType)) != null)
                {
                    // The type name moves into basedOn, and its name is recorded in
                    // sdtConvertedToDomain.
                    variable.Attributes["basedOn"].Value = variableType;
                    base.ConvertToObjectReference(variableElement, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(variableType);
                }
                else
                {
                    Transaction transaction = Transaction.Get(base.currentModel, new QualifiedName(variableType));
                    if (transaction != null)
                    {
                        // Only transactions whose idISBUSINESSCOMPONENT property is true are
                        // rewritten to a transaction reference. For any other transaction the
                        // variable is left unchanged.
                        if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            base.RenameAttribute(variableElement, "SDT", "transaction");
                            base.ConvertToObjectReference(variableElement, "transaction", ObjClass.Transaction);
                            base.AddAttribute(variableElement, "businessComponent");
                        }
                    }
                    else
                    {
                        // For a value such as "Order.Line", splits[0] is "Order", so the item type
                        // is looked up by the SDT name alone. A value without a dot uses the whole
                        // value.
                        string[] splits = variableType.Split('.');

                        object auxSdtObjectItem = SDT.Get(base.currentModel, new QualifiedName(splits[0]));
                        SDT auxSdtObjectItemActual = SDT.Get(base.currentModel, new QualifiedName("GeneXus.Common", splits[0]));
                        if (auxSdtObjectItem != null)
                        {
                            base.RenameAttribute(variableElement, "SDT", "sdtItem");
                            base.AddAttribute(variableElement, "sdtItem");
                        }
                        else if (auxSdtObjectItemActual != null)
                        {
                            // As with whole SDTs, the GeneXus.Common module is appended before the
                            // attribute is renamed to sdtItem.
                            variable.Attributes["SDT"].Value = variableType + ", GeneXus.Common";
                            base.RenameAttribute(variableElement, "SDT", "sdtItem");
                            base.AddAttribute(variableElement, "sdtItem");
                        }
                    }
                }
            }

            // Runs after the loop, so it sees the basedOn values set for domains and only fills
            // those that are still empty.
            FixVariableBasedOnProperty(rootElement, "//variables/variable", "name", "basedOn");
            // Space removal comes last, after the names have been used for the attribute lookups.
            DeleteWhiteSpaceAtEndOfVariable(rootElement, "//variables/variable", "name");
        }






        /// <summary>
        /// Removes the spaces from the given attribute of the selected nodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                // Nodes that lack the attribute are skipped. Replace removes every space, not only
                // trailing ones, so "Customer Name" becomes "CustomerName".
                if ((node.Attributes[property] != null) && (node.Attributes[property].Value.Contains(" ")))
                {
                    node.Attributes[property].Value = node.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                if (element.Attributes["domain"] == null)
                    continue;

                if (string.IsNullOrEmpty(element.Attributes["domain"].Value))
                    continue;

                // The stored value passes through GetDomainName before the lookup. A domain that
                // is not found aborts with an ApplicationException that names the value and the
                // XPath.
                if (Domain.Get(currentModel, new QualifiedName(GetDomainName(element.Attributes["domain"].Value))) == null)
                {
                    throw new ApplicationException("domain " + element.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                if (element.Attributes[nameAttribute] == null)
                    continue;

                if (element.Attributes[basedOnAttribute] == null)
                    continue;

                // Only elements whose basedOn exists but is empty are candidates, and only when
                // the trimmed name matches an attribute in the model. That attribute then becomes
                // the basedOn reference, e.g. a name of " CustomerId " sets basedOn to
                // "CustomerId".
                if (!string.IsNullOrEmpty(element.Attributes[basedOnAttribute].Value))
                    continue;

                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, element.Attributes[nameAttribute].Value.Trim()) == null)
                    continue;

                element.Attributes[basedOnAttribute].Value = element.Attributes[nameAttribute].Value.Trim();
                ConvertToObjectReference(element, "basedOn", ObjClass.Attribute);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            foreach (XmlNode selection in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selection, false);
            }
            foreach (XmlNode tab in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Tabs of type "Tabular" are converted with the flag set to true, while all other
                // tabs and every selection get false. A tab without a type attribute throws here.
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
}
