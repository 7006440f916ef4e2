/*
 * Rewrites a pattern instance XmlDocument in place so its parameters, variables and views take the
 * K2B form, with each public method run on its own against the same document. The parameter passes
 * rename names that start with TrnMode and fill empty names with a quoted empty string.
 * ChangeVariableDefinition is the longest path: it renames variable attributes, then resolves each
 * variable's SDT value against currentModel as an SDT, a GeneXus.Common SDT, a domain, a
 * business-component transaction or an SDT item. It then fills empty basedOn values from
 * same-named attributes and strips spaces from names. Names turned into domains are collected in
 * the sdtConvertedToDomain field, which keeps them across calls.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.ErrorHandling;
using Artech.Common.Helpers.Structure;
using Artech.Common.Ide;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Exceptions;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using LanviRa.Utils.platform;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode trnModeXmlNode in instanceFile.SelectNodes("//parameter"))
            {
                // Only names that start with "TrnMode." qualify, so "TrnModeX" is skipped. Every
                // parameter element must carry a name attribute, or this read throws.
                if (trnModeXmlNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    // Replace swaps every occurrence in the name, so "TrnMode.Insert" becomes
                    // "K2BTrnMode.Insert".
                    trnModeXmlNode.Attributes["name"].Value = trnModeXmlNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode trnModeXmlNode in instanceFile.SelectNodes("//parameter"))
            {
                // An attribute written as name="" has an empty Value and is set to the
                // two-character literal '' , a quoted empty string.
                if (string.IsNullOrEmpty(trnModeXmlNode.Attributes["name"].Value))
                {
                    trnModeXmlNode.Attributes["name"].Value = "''";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // These calls pass the names SDT and basedOn that the loop and
            // FixVariableBasedOnProperty read later, so they must stay ahead of both.
            ChangeAttributeName(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            ChangeAttributeName(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ChangeNodesNameAndType(instanceFile.DocumentElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            ChangeAttributeName(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            ChangeAttributeName(instanceFile.DocumentElement, "//variables/variable", "name");
            ChangeAttributeName(instanceFile.DocumentElement, "//variables/variable", "SDT");
            foreach (XmlNode variableXmlNode in instanceFile.SelectNodes("//variables/variable"))
            {
                // Every variable must have an SDT attribute by this point, or this read throws.
                string sdtName = variableXmlNode.Attributes["SDT"].Value;

                // An empty SDT value leaves the variable as it is.
                if (sdtName == String.Empty)
                {
                    continue;
                }
                else
                {
                    // Both lookups run before any branch, and the plain name wins over the
                    // GeneXus.Common module when both exist.
                    object qualifiedSDTWithoutNamespaceConsideration = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName(sdtName));
                    KBObject qualifiedSDTWithGeneXusNamespace = (KBObject)currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));

                    if (qualifiedSDTWithoutNamespaceConsideration != null)
                    {
                        this.ChangeNodeNameAndType((XmlElement)variableXmlNode, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
                        this.RemoveNodeAttribute((XmlElement)variableXmlNode, "sdt");
                    }
                    else if (qualifiedSDTWithGeneXusNamespace != null)
                    {
                        // Appends the module name, so "Messages" becomes "Messages,
                        // GeneXus.Common".
                        variableXmlNode.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                        this.ChangeNodeNameAndType((XmlElement)variableXmlNode, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
                        this.RemoveNodeAttribute((XmlElement)variableXmlNode, "sdt");
                    }
                    else if (currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.Domain, new QualifiedName(sdtName)) != null)
                    {
                        // No SDT matched but a domain of the same name exists, so the name moves
                        // into basedOn and is recorded in sdtConvertedToDomain. The variable must
                        // already have a basedOn attribute for this assignment to succeed.
                        variableXmlNode.Attributes["basedOn"].Value = sdtName;
                        this.ChangeNodeNameAndType((XmlElement)variableXmlNode, "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
                        sdtConvertedToDomain.Add(sdtName);
                    }
                    else
                    {
                        // Checked only when no SDT or domain matched. A missing transaction falls
                        // through to the SDT item lookup below.
                        Transaction transaction = (Jalnora.Genexus.Common.Objects.Transaction)Transaction.Get(currentModel, new QualifiedName(sdtName));

                        if (transaction != null)
                        {
                            // Only when the transaction's idISBUSINESSCOMPONENT property is true
                            // is the SDT attribute renamed to transaction and businessComponent
                            // removed. Any other transaction leaves the node unchanged.
                            if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                            {
                                this.RenameNodeAttribute((XmlElement)variableXmlNode, "SDT", "transaction");
                                this.ChangeNodeNameAndType((XmlElement)variableXmlNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
                                this.RemoveNodeAttribute((XmlElement)variableXmlNode, "businessComponent");
                            }
                        }
                        else
                        {
                            // Reads the name as a dotted path and looks up only its first segment,
                            // so "Customer.Item" is searched as "Customer". A name without a dot
                            // yields itself as the only segment.
                            string[] sdtNameArray = sdtName.Split('.');
                            object sdtFirstTerm = SDT.Get(currentModel, new QualifiedName(sdtNameArray[0]));
                            SDT sdtWithNamespace = (SDT)SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtNameArray[0]));

                            if (sdtFirstTerm != null)
                            {
                                this.RenameNodeAttribute((XmlElement)variableXmlNode, "SDT", "sdtItem");
                                this.RemoveNodeAttribute((XmlElement)variableXmlNode, "sdtItem");
                            }
                            else if (sdtWithNamespace != null)
                            {
                                // The suffix goes on the full dotted name, so "Msg.Item" becomes
                                // "Msg.Item, GeneXus.Common". When neither lookup matches, the SDT
                                // value stays as it was.
                                variableXmlNode.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                                this.RenameNodeAttribute((XmlElement)variableXmlNode, "SDT", "sdtItem");
                                this.RemoveNodeAttribute((XmlElement)variableXmlNode, "sdtItem");
                            }
                        }
                    }
                }
            }
            // Runs after the loop, so basedOn values already filled with domain names are no
            // longer empty and are not overwritten here.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            // Trimming runs last, after the name has been used above to look up attributes.
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement variableXmlNode in documentElement.SelectNodes(xpath))
            {
                // Values that are missing, empty or without a trailing space are skipped.
                if (variableXmlNode.Attributes[property] != null)
                {
                    if (!string.IsNullOrEmpty(variableXmlNode.Attributes[property].Value))
                    {
                        if (variableXmlNode.Attributes[property].Value.EndsWith(" "))
                        {
                            // Replace removes every space, not just the trailing ones, so "My Var
                            // " becomes "MyVar". A value with inner spaces but none at the end is
                            // left alone.
                            variableXmlNode.Attributes[property].Value = variableXmlNode.Attributes[property].Value.Replace(" ", string.Empty);
                        }
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement variableXmlNode in rootElement.SelectNodes(xpath))
            {
                // Nodes with no domain attribute, or with an empty one, pass validation.
                if (variableXmlNode.Attributes["domain"] == null)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(variableXmlNode.Attributes["domain"].Value))
                {
                    // The value goes through GetStructureTypeFromModule before the domain lookup.
                    // A miss throws ApplicationException naming the domain and the xpath, which
                    // stops the caller's processing.
                    if (Domain.Get(currentModel, new QualifiedName(this.GetStructureTypeFromModule(variableXmlNode.Attributes["domain"].Value))) != null)
                    {
                    }
                    else
                    {
                        throw new ApplicationException("domain " + variableXmlNode.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement variableXmlNode in rootElement.SelectNodes(xpath))
            {
                // Acts only when basedOn exists but is empty and a name attribute exists, so a
                // filled basedOn is never replaced.
                if(variableXmlNode.Attributes[basedOnAttribute] != null)
                {
                    if (string.IsNullOrEmpty(variableXmlNode.Attributes[basedOnAttribute].Value))
                    {
                        if (variableXmlNode.Attributes[nameAttribute] != null)
                        {
                            // The lookup uses the name after GetNameWithoutSuffix, and that same
                            // form is stored in basedOn and then typed as an attribute.
                            if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, GetNameWithoutSuffix(variableXmlNode.Attributes[nameAttribute].Value)) != null)
                            {
                                variableXmlNode.Attributes[basedOnAttribute].Value = GetNameWithoutSuffix(variableXmlNode.Attributes[nameAttribute].Value);
                                this.ChangeNodeNameAndType(variableXmlNode, "basedOn", Jalnora.Genexus.Common.ObjClass.Attribute);
                            }
                        }
                    }
                }
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // These absolute paths reach only level elements directly under the instance root,
            // unlike the // searches above.
            foreach (XmlNode selectionXmlNode in instanceFile.SelectNodes("/instance/level/selection"))
            {
                this.ConvertStandardActionPrintAndExcelToModes(selectionXmlNode, false);
            }

            foreach (XmlNode tabXmlNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Equals is case-sensitive, so only a type of exactly "Tabular" passes true to the
                // overload. Every other tab, and each selection, passes false, and every tab must
                // carry a type attribute.
                if ((tabXmlNode.Attributes["type"].Value.Equals("Tabular")))
                {
                    this.ConvertStandardActionPrintAndExcelToModes(tabXmlNode, true);
                }
                else
                {
                    this.ConvertStandardActionPrintAndExcelToModes(tabXmlNode, false);
                }
            }
        }

    }
}
