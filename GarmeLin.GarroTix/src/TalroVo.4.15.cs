/*
 * Rewrites a pattern instance XML document in place so it matches the form the importer expects,
 * working against the knowledge base in currentModel. Parameter names are re-prefixed or filled
 * in, and variable definitions get their attributes renamed and turned into object references. For
 * variables, each SDT value is resolved in a fixed order: plain SDT, then SDT under
 * GeneXus.Common, then domain, then business component transaction, then parent SDT of a dotted
 * item name. Trailing-space cleanup and basedOn fixes run only after that resolution. The Print
 * and Excel conversion visits selection and tab nodes, passing true only for Tabular tabs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;


namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithSELDAZOTrnNode(XmlDocument instanceFile)
        {
            // Every parameter node must carry a name attribute, because the indexer result is
            // dereferenced without a null check.
            foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Only names starting with "TrnMode." are changed, but Replace rewrites every
                // "TrnMode" in the name, so "TrnMode.TrnModeX" becomes
                // "SELDAZOTrnMode.SELDAZOTrnModeX".
                if (parameterNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "SELDAZOTrnMode");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // A name that is empty or only whitespace, such as "  ", becomes the two-character
                // literal '' made of two single quotes.
                if (string.IsNullOrWhiteSpace(parameterNode.Attributes["name"].Value))
                {
                    parameterNode.Attributes["name"].Value = "''";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            XmlElement documentElement = instanceFile.DocumentElement;
            // The domain attribute is renamed to basedOn before basedOn is converted to a domain
            // reference, so old domain values end up as references.
            this.RenameAttribute(documentElement, "//variables/variable", "domain", "basedOn");
            this.RenameAttribute(documentElement, "//variables/variable", "value", "onStartValue");
            this.ConvertAttributeToObjectReference(documentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            this.RenameAttribute(documentElement, "//variables/variable", "sdt", "SDT");
            // Adding name and SDT when they are missing lets the loop read Attributes["SDT"].Value
            // without a null check.
            this.AddAttributeIfNotExists(documentElement, "//variables/variable", "name");
            this.AddAttributeIfNotExists(documentElement, "//variables/variable", "SDT");

            foreach (XmlElement variableElement in documentElement.SelectNodes("//variables/variable"))
            {
                string sdtFullName = variableElement.Attributes["SDT"].Value;
                // An empty SDT value means the variable is not typed by an SDT, so no lookup is
                // made.
                if (sdtFullName == string.Empty)
                {
                    continue;
                }

                // Both lookups run up front, and a match on the plain name wins over the same name
                // under GeneXus.Common.
                KBObject sdtObj = (KBObject)currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName(sdtFullName));
                KBObject sdtCommonPackageObj = (KBObject)currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtFullName));

                if (sdtObj != null)
                {
                    this.ConvertAttributeToObjectReference(variableElement, "SDT", ObjClass.SDT);
                    this.AddAttributeIfNotExists(variableElement, "sdt");
                }
                else if (sdtCommonPackageObj != null)
                {
                    // Dependency needs to be converted into the format [SDTName, GeneXus.Common]
                    variableElement.Attributes["SDT"].Value = sdtFullName + ", GeneXus.Common";
                    this.ConvertAttributeToObjectReference(variableElement, "SDT", ObjClass.SDT);
                    this.AddAttributeIfNotExists(variableElement, "sdt");
                }
                else if (currentModel.GetObjectByName(ObjClass.Domain, new QualifiedName(sdtFullName)) != null)
                {
                    variableElement.Attributes["basedOn"].Value = sdtFullName;
                    this.ConvertAttributeToObjectReference(variableElement, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(sdtFullName);
                }
                else
                {
                    // A transaction that is found but is not a business component leaves the
                    // variable unchanged. The dotted-item branch runs only when no transaction is
                    // found.
                    Transaction businessComponent = Transaction.Get(currentModel, new QualifiedName(sdtFullName));
                    if (businessComponent != null)
                    {
                        if (businessComponent.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            this.RenameAttribute(variableElement, "SDT", "transaction");
                            this.ConvertAttributeToObjectReference(variableElement, "transaction", ObjClass.Transaction);
                            this.AddAttributeIfNotExists(variableElement, "businessComponent");
                        }
                    }
                    else
                    {
                        // Handle SDT items named SDTName.ItemName
                        string[] nameSpace = sdtFullName.Split('.');
                        SDT parentSdt = SDT.Get(currentModel, new QualifiedName(nameSpace[0]));
                        SDT parentSdtCommonPackage = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", nameSpace[0]));
                        if (parentSdt != null)
                        {
                            this.RenameAttribute(variableElement, "SDT", "sdtItem");
                            this.AddAttributeIfNotExists(variableElement, "sdtItem");
                        }
                        else if (parentSdtCommonPackage != null)
                        {
                            // The full dotted name gets the package suffix, so "Order.Line"
                            // becomes "Order.Line, GeneXus.Common" before the rename to sdtItem.
                            variableElement.Attributes["SDT"].Value = sdtFullName + ", GeneXus.Common";
                            this.RenameAttribute(variableElement, "SDT", "sdtItem");
                            this.AddAttributeIfNotExists(variableElement, "sdtItem");
                        }
                    }
                }
            }

            // This runs after the loop and fills basedOn only where it is still blank, so a domain
            // set in the loop is kept.
            FixVariableBasedOnProperty(documentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(documentElement, "//variables/variable", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement element in documentElement.SelectNodes(xpath))
            {
                // The check looks only at a trailing space, but Replace strips every space. For
                // example, "My Var " becomes "MyVar".
                if (element.Attributes[property] != null && element.Attributes[property].Value.EndsWith(" "))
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
                if (element.Attributes["domain"] != null)
                {
                    // An empty or whitespace domain passes without a lookup. Otherwise the name is
                    // normalized before the lookup, but the exception message shows the raw value.
                    if (!string.IsNullOrWhiteSpace(element.Attributes["domain"].Value))
                    {
                        if (null == Domain.Get(currentModel, new QualifiedName(this.NormalizeObjectName(element.Attributes["domain"].Value))))
                        {
                            throw new ApplicationException("domain " + element.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                if (element.Attributes[nameAttribute] != null)
                {
                    if (element.Attributes[basedOnAttribute] != null)
                    {
                        // basedOn is filled only when it is present but blank and the variable
                        // name matches a model attribute. For example, a name of "CustomerId" with
                        // an attribute CustomerId gives basedOn="CustomerId" as an attribute
                        // reference.
                        if (string.IsNullOrWhiteSpace(element.Attributes[basedOnAttribute].Value))
                        {
                            if (currentModel.GetAttribute(element.Attributes[nameAttribute].Value) != null)
                            {
                                element.Attributes[basedOnAttribute].Value = element.Attributes[nameAttribute].Value;
                                // The reference conversion names "basedOn" directly rather than
                                // using the basedOnAttribute argument.
                                this.ConvertAttributeToObjectReference(element, "basedOn", ObjClass.Attribute);
                            }
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Only selections directly under /instance/level are visited, and each is converted
            // with the flag false.
            foreach (XmlNode selNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selNode, false);
            }

            foreach (XmlNode tabNode in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Each tab needs a type attribute. Only the exact value "Tabular" passes true, and
                // every other type passes false.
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
    }
}
