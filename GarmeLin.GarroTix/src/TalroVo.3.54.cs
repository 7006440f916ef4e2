/*
 * Rewrites a pattern instance XML document in place so it matches the current model: parameter
 * names are renamed, variable definitions are reshaped and resolved against objects in
 * `currentModel`, domains are validated, and standard actions under selections and view tabs are
 * converted. Every method walks nodes chosen by XPath and edits their attributes directly. Model
 * lookups go through `currentModel`, and `ChangeVariableDefinition` also records names in
 * `sdtConvertedToDomain`. `ChangeVariableDefinition` runs its own follow-up passes,
 * `FixVariableBasedOnProperty` and then `DeleteWhiteSpaceAtEndOfVariable`, after its main loop.
 */
namespace GarmeLin.GarroTix
{
	using System;
    using System.Runtime.CompilerServices;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Objects;
    using Jalnora.Packages.Patterns.Custom;
    using System.Xml;

    internal partial class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Renames only parameters whose name begins with "TrnMode.". String.Replace swaps every
        /// occurrence in the name, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                if (parameter.Attributes["name"].Value.StartsWith("TrnMode."))
                    parameter.Attributes["name"].Value = parameter.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
            }
        }
        /// <summary>
        /// Gives each parameter with an empty name attribute the literal two-single-quote text, so
        /// the name is no longer blank.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                if (string.IsNullOrEmpty(parameter.Attributes["name"].Value))
                    parameter.Attributes["name"].Value = "''";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // The renames must come before the steps that read "basedOn" and "SDT", because those
            // steps look for the new attribute names.
            this.RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            this.RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            this.GetQualifiedNameAndUpdate(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            this.RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            this.RemoveExtraQuotation(instanceFile.DocumentElement, "//variables/variable", "name");
            this.RemoveExtraQuotation(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach (XmlElement element in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                // Assumes every variable now has an SDT attribute. An empty value skips all type
                // resolution for that variable.
                string sdtValue = (string)element.Attributes["SDT"].Value;
                if (sdtValue != string.Empty)
                {
                    // Both lookups run up front. A match by plain name wins over a match in the
                    // GeneXus.Common module.
                    SDT sDT = this.currentModel.GetObject(ObjClass.SDT, new QualifiedName(sdtValue)) as SDT;
                    SDT sDT2 = this.currentModel.GetObject(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtValue)) as SDT;
                    if (sDT != null)
                    {
                        this.GetQualifiedNameAndUpdate(element, "SDT", ObjClass.SDT);
                        this.GetQualifiedNameAndUpdate(element, "sdt");
                        continue;
                    }
                    else if (sDT2 != null)
                    {
                        // Appends the module before qualifying, e.g. "Address" becomes "Address,
                        // GeneXus.Common".
                        element.Attributes["SDT"].Value = sdtValue + ", GeneXus.Common";
                        this.GetQualifiedNameAndUpdate(element, "SDT", ObjClass.SDT);
                        this.GetQualifiedNameAndUpdate(element, "sdt");
                        continue;
                    }
                    else if (this.currentModel.GetObject(ObjClass.Domain, new QualifiedName(sdtValue)) != null)
                    {
                        // No SDT matched but a domain did, so the variable is based on that domain
                        // instead.
                        element.Attributes["basedOn"].Value = sdtValue;
                        this.GetQualifiedNameAndUpdate(element, "basedOn", ObjClass.Domain);
                        // Keeps each name that was turned from an SDT into a domain. A name can be
                        // added more than once.
                        this.sdtConvertedToDomain.Add(sdtValue);
                        continue;
                    }

                    // Only reached when no SDT or domain by that name exists.
                    Transaction trn = Transaction.Get(this.currentModel, new QualifiedName(sdtValue));
                    if (trn != null)
                    {
                        if (trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            this.RenameAttribute(element, "SDT", "transaction");
                            this.GetQualifiedNameAndUpdate(element, "transaction", ObjClass.Transaction);
                            this.GetQualifiedNameAndUpdate(element, "businessComponent");
                        }
                        // A transaction that is not a business component still ends processing
                        // here, leaving the SDT attribute as it was.
                        continue;
                    }

                    // Treats the first dot-separated segment as the parent SDT of a collection
                    // item, e.g. "Order.Line" checks for an SDT named "Order".
                    string[] strings = sdtValue.Split('.');
                    if (SDT.Get(this.currentModel, new QualifiedName(strings[0])) != null)
                    {
                        this.RenameAttribute(element, "SDT", "sdtItem");
                        this.GetQualifiedNameAndUpdate(element, "sdtItem");
                    }
                    else if (SDT.Get(this.currentModel, new QualifiedName("GeneXus.Common", strings[0])) != null)
                    {
                        element.Attributes["SDT"].Value = sdtValue + ", GeneXus.Common";
                        this.RenameAttribute(element, "SDT", "sdtItem");
                        this.GetQualifiedNameAndUpdate(element, "sdtItem");
                    }
                }

            }


            // Runs after the loop, so basedOn values set above are not overwritten, because only
            // empty basedOn values get filled.
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            this.DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement variable in documentElement.SelectNodes(xpath))
            {
                // The loop ends when the attribute is missing or its value no longer ends with a
                // space.
                while (variable.Attributes[property] != null)
                {
                    // Replace strips every space, not only trailing ones, so "My Var " becomes
                    // "MyVar". A single pass then exits through the break.
                    if (((string)variable.Attributes[property].Value).EndsWith(" "))
                        variable.Attributes[property].Value = ((string)variable.Attributes[property].Value).Replace(" ", string.Empty);
                    else
                        break;
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                if (element.Attributes["domain"] != null && !string.IsNullOrEmpty(element.Attributes["domain"].Value))
                {
                    // Quotes are removed before the lookup. The exception message shows the raw
                    // attribute value and the XPath used.
                    if (Domain.Get(this.currentModel, new QualifiedName((string)this.RemoveExtraQuotation(element.Attributes["domain"].Value))) == null)
                    {
                        throw new System.ApplicationException("domain " + element.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                if (element.Attributes[nameAttribute] != null && element.Attributes[basedOnAttribute] != null)
                {
                    // Only an empty basedOn is filled, and only when an attribute with the
                    // variable's unquoted name exists in the model.
                    if (string.IsNullOrEmpty(element.Attributes[basedOnAttribute].Value))
                    {
                        if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel,
                            RemoveExtraQuotation(
                                element.Attributes[nameAttribute].Value)) != null)
                        {
                            element.Attributes[basedOnAttribute].Value = RemoveExtraQuotation(element.Attributes[nameAttribute].Value);
                            this.GetQualifiedNameAndUpdate(element, "basedOn", ObjClass.Attribute);
                        }
                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections are always converted with the flag set to false.
            foreach (XmlNode selection in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selection, false);
            }
            foreach (XmlNode view in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // The comparison is exact and case-sensitive. Only tabs typed "Tabular" get true,
                // and every other tab gets false.
                if (view.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(view, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(view, false);
                }
            }

        }

    }
}
