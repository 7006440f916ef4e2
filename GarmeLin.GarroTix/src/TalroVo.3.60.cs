/*
 * Rewrites a pattern instance XML document in place so that its parameters and variables match the
 * object kinds in the current model. ChangeVariableDefinition renames the old variable attributes
 * and then checks each variable's SDT value against the model's objects to decide which kind it
 * refers to. It then fills empty basedOn values from model attributes of the same name, and only
 * after that removes spaces from names. The other methods each make one pass over nodes chosen by
 * XPath and edit their attributes where they stand.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                // Only names starting with "TrnMode." change, and Replace acts on every
                // occurrence, so "TrnMode.Insert" becomes "K2BTrnMode.Insert". Every parameter
                // node must carry a name attribute, or the indexer returns null and reading Value
                // throws.
                if (parameter.Attributes["name"].Value.StartsWith("TrnMode."))
                    parameter.Attributes["name"].Value = parameter.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                // An empty name is replaced with two single quotes, a quoted empty string.
                if (string.IsNullOrEmpty(parameter.Attributes["name"].Value))
                    parameter.Attributes["name"].Value = "''";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // These renames run before the loop, which reads the renamed basedOn and SDT
            // attributes.
            this.ChangeAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            this.ChangeAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            //Domains
            this.ChangeValue(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            //SDTs
            this.ChangeAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            this.AddAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
            this.AddAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

            string[] wComponentNameSplit;
            string variableBasedon;
            Transaction trn;
            foreach (XmlNode variable in instanceFile.SelectNodes("//variables/variable"))
            {
                // An empty SDT value means the variable refers to nothing, so it is left as it is.
                variableBasedon = variable.Attributes["SDT"].Value;
                if (variableBasedon == string.Empty)
                    continue;

                // The model is searched in a fixed order: an SDT by plain name, an SDT in the
                // GeneXus.Common module, a Domain, any object that is a Transaction, and last an
                // SDT named by the first dotted segment. The first match wins.
                if (currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(variableBasedon)) != null)
                {
                    this.ChangeValue((XmlElement)variable, "SDT", ObjClass.SDT);
                    this.RemoveOldInfo((XmlElement)variable, "sdt");
                }
                else if (currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", variableBasedon)) != null)
                {
                    // The module is appended before ChangeValue runs, so "Messages" becomes
                    // "Messages, GeneXus.Common".
                    variable.Attributes["SDT"].Value = variableBasedon + ", GeneXus.Common";
                    this.ChangeValue((XmlElement)variable, "SDT", ObjClass.SDT);
                    this.RemoveOldInfo((XmlElement)variable, "sdt");
                }
                else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(variableBasedon)) != null)
                {
                    variable.Attributes["basedOn"].Value = variableBasedon;
                    this.ChangeValue((XmlElement)variable, "basedOn", ObjClass.Domain);
                    // The name is recorded in the shared sdtConvertedToDomain collection.
                    sdtConvertedToDomain.Add(variableBasedon);
                }
                else
                {
                    // This lookup has no object class, so an object of any other kind carrying
                    // this name yields null here.
                    trn = currentModel.Objects.Get(new QualifiedName(variableBasedon)) as Transaction;
                    if (trn != null)
                    {
                        // Only business component transactions are converted, and other
                        // transactions are left unchanged.
                        if (trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            this.ChangeAttribute((XmlElement)variable, "SDT", "transaction");
                            this.ChangeValue((XmlElement)variable, "transaction", ObjClass.Transaction);
                            this.RemoveOldInfo((XmlElement)variable, "businessComponent");
                        }
                    }
                    else
                    {
                        // For "Customer.Address" the first segment is "Customer". A value with no
                        // dot yields itself as that segment.
                        wComponentNameSplit = variableBasedon.Split('.');
                        if (currentModel.Objects.Get<SDT>(new QualifiedName(wComponentNameSplit[0])) != null)
                        {
                            this.ChangeAttribute((XmlElement)variable, "SDT", "sdtItem");
                            this.RemoveOldInfo((XmlElement)variable, "sdtItem");
                        }
                        else if (currentModel.Objects.Get<SDT>(new QualifiedName("GeneXus.Common", wComponentNameSplit[0])) != null)
                        {
                            // For example "Messages.Message" becomes "Messages.Message,
                            // GeneXus.Common" before the attribute is renamed to sdtItem.
                            variable.Attributes["SDT"].Value = variableBasedon + ", GeneXus.Common";
                            this.ChangeAttribute((XmlElement)variable, "SDT", "sdtItem");
                            this.RemoveOldInfo((XmlElement)variable, "sdtItem");
                        }
                    }
                }
            }

            // This runs after the loop, so basedOn is filled from an attribute only when no
            // earlier step set it.
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            // Spaces are stripped last, after the attribute lookup above has used the trimmed
            // name.
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement itemXml in documentElement.SelectNodes(xpath))
            {
                // Every space is removed, inner ones included, so "My Var " becomes "MyVar".
                if (itemXml.Attributes[property] != null && itemXml.Attributes[property].Value.Contains(" "))
                    itemXml.Attributes[property].Value = itemXml.Attributes[property].Value.Replace(" ", string.Empty);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                // Elements with a missing or empty domain are skipped.
                if (element.Attributes["domain"] == null || string.IsNullOrEmpty(element.Attributes["domain"].Value))
                    continue;
            
                // The name goes through FixSdtName before the lookup. The first unknown domain
                // stops the whole pass with an ApplicationException that names the XPath.
                if (currentModel.Objects.Get<Domain>(new QualifiedName(this.FixSdtName(element.Attributes["domain"].Value))) == null)
                    throw new System.ApplicationException("domain " + element.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                // Both attributes must exist. Elements that already have a basedOn value are never
                // overwritten.
                if (element.Attributes[nameAttribute] == null || element.Attributes[basedOnAttribute] == null)
                    continue;

                if (!string.IsNullOrEmpty(element.Attributes[basedOnAttribute].Value))
                    continue;

                // The name is trimmed before the lookup, so " CustomerId " matches the attribute
                // CustomerId.
                if (Attribute.Get(currentModel, element.Attributes[nameAttribute].Value.Trim()) != null)
                {
                    element.Attributes[basedOnAttribute].Value = element.Attributes[nameAttribute].Value.Trim();
                    this.ChangeValue(element, "basedOn", ObjClass.Attribute);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections always get false. A tab gets true only when its type is exactly
            // "Tabular", because the comparison is ordinal and case-sensitive.
            foreach (XmlNode selection in instanceFile.SelectNodes("/instance/level/selection"))
                ConvertStandardActionPrintAndExcelToModes(selection, false);
            foreach (XmlNode tab in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
                if (tab.Attributes["type"].Value == "Tabular")
                    ConvertStandardActionPrintAndExcelToModes(tab, true);
                else
                    ConvertStandardActionPrintAndExcelToModes(tab, false);
        }
    }
}
