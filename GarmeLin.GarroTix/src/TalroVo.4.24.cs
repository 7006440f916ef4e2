/*
 * Rewrites a pattern-instance XML document in place, and looks up knowledge-base objects through
 * currentModel to decide how each node is rewritten. Parameter names get their TrnMode prefix
 * renamed and empty names filled. Variable definitions have their attributes renamed and
 * normalized first. Each variable's SDT value is then resolved against the model, in order, as an
 * SDT, a GeneXus.Common SDT, a domain, a business-component transaction or a module SDT item.
 * Last, empty basedOn values are filled from attributes of the same name and spaces are stripped
 * from names.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Helpers.Resources;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.BaseClasses;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// currentModel, sdtConvertedToDomain, findDomainConversion and the element helpers used below
	/// are not declared here, so they come from PatternImportHelper.
	/// </summary>
	class TalroVo: Packages.Patterns.Custom.PatternImportHelper
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            IEnumerator documentsEnum = instanceFile.SelectNodes("//parameter").GetEnumerator();
            {
                while (documentsEnum.MoveNext())
                {
                    XmlNode parameter = (XmlNode)documentsEnum.Current;

                    // Every parameter must carry a name attribute, or the access throws. Replace
                    // rewrites each occurrence, so "TrnMode.Insert" becomes "K2BTrnMode.Insert"; a
                    // renamed value no longer starts with "TrnMode.", so a second run leaves it
                    // alone.
                    if (parameter.Attributes["name"].Value.StartsWith("TrnMode."))
                        parameter.Attributes["name"].Value = parameter.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            IEnumerator documentsEnum = instanceFile.SelectNodes("//parameter").GetEnumerator();
            {
                while (documentsEnum.MoveNext())
                {
                    XmlNode parameter = (XmlNode)documentsEnum.Current;

                    // An empty or missing-text name becomes the two-character text '', two single
                    // quotes.
                    if (string.IsNullOrEmpty(parameter.Attributes["name"].Value))
                        parameter.Attributes["name"].Value = "''";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            string SDTDomainType = string.Empty;
            Transaction tr = null;
            string[] SDTDomainTypeSplitted;

            // These renames and normalizations run before the loop, because the loop reads the
            // attribute under the exact name "SDT" and writes "basedOn".
            MatchAndAttributeInUpperCaseAndReplaceInDescendants((XmlElement)instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

            MatchAndAttributeInUpperCaseAndReplaceInDescendants((XmlElement)instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

            SimpleMatchAndReplaceInDescendants((XmlElement)instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);

            MatchAndAttributeInUpperCaseAndReplaceInDescendants((XmlElement)instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

            NormalizeAttributeInDescendants((XmlElement)instanceFile.DocumentElement, "//variables/variable", "name");

            NormalizeAttributeInDescendants((XmlElement)instanceFile.DocumentElement, "//variables/variable", "SDT");

            IEnumerator documentsEnum = instanceFile.SelectNodes("//variables/variable").GetEnumerator();
            {
                while (documentsEnum.MoveNext())
                {
                    XmlElement variable = (XmlElement)documentsEnum.Current;
                    // Every variable must have an SDT attribute, or this throws. Variables whose
                    // value is empty are skipped entirely.
                    SDTDomainType = variable.Attributes["SDT"].Value;

                    if (SDTDomainType != string.Empty)
                    {
                        // Both SDT lookups run before branching; the unqualified name wins over
                        // the GeneXus.Common one when both exist.
                        KBObject sdtObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(SDTDomainType));
                        KBObject commonSdtObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", SDTDomainType));

                        if (sdtObject != null)
                        {
                            SetChildProperty(variable, "SDT", ObjClass.SDT);
                            ConvertToChildElement(variable, "sdt");
                        }
                        else if (commonSdtObject != null)
                        {
                            // The module is appended to the stored name, so "Messages" becomes
                            // "Messages, GeneXus.Common" before it is turned into a child
                            // property.
                            variable.Attributes["SDT"].Value = SDTDomainType + ", GeneXus.Common";
                            SetChildProperty(variable, "SDT", ObjClass.SDT);
                            ConvertToChildElement(variable, "sdt");
                        }
                        else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(SDTDomainType)) != null)
                        {
                            // The type name moves to basedOn, which must already exist on the
                            // element. The name is recorded in sdtConvertedToDomain so later steps
                            // can tell which SDT references became domains.
                            variable.Attributes["basedOn"].Value = SDTDomainType;
                            SetChildProperty(variable, "basedOn", ObjClass.Domain);
                            sdtConvertedToDomain.Add(SDTDomainType);
                        }
                        else
                        {
                            tr = currentModel.Objects.Get<Transaction>(new QualifiedName(SDTDomainType));
                            if (tr != null)
                            {
                                // Only transactions flagged as business components are converted;
                                // any other transaction leaves the variable unchanged.
                                if (tr.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                                {
                                    ConvertToChildElement(variable, "SDT", "transaction");
                                    SetChildProperty(variable, "transaction", ObjClass.Transaction);
                                    ConvertToChildElement(variable, "businessComponent");
                                }
                            }
                            else
                            {
                                // A dotted name is looked up by its first segment, e.g.
                                // "Customer.Item" is checked as SDT "Customer". If neither that
                                // SDT nor its GeneXus.Common form exists, the variable is left as
                                // it was.
                                SDTDomainTypeSplitted = SDTDomainType.Split('.');

                                SDT moduleSdt = currentModel.Objects.Get<SDT>(new QualifiedName(SDTDomainTypeSplitted[0]));
                                SDT commonModuleSdt = currentModel.Objects.Get<SDT>(new QualifiedName("GeneXus.Common", SDTDomainTypeSplitted[0]));

                                if (moduleSdt != null)
                                {
                                    ConvertToChildElement(variable, "SDT", "sdtItem");
                                    ConvertToChildElement(variable, "sdtItem");
                                }
                                else if (commonModuleSdt != null)
                                {
                                    variable.Attributes["SDT"].Value = SDTDomainType + ", GeneXus.Common";
                                    ConvertToChildElement(variable, "SDT", "sdtItem");
                                    ConvertToChildElement(variable, "sdtItem");
                                }
                            }
                        }
                    }
                }
            }

            // This runs after the loop and only fills basedOn when it is still empty, so values
            // set by the domain branch are kept.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

            // Space removal comes last, after every lookup above has used the name as it stood.
            DeleteWhiteSpaceAtEndOfVariable((XmlElement)instanceFile.DocumentElement, "//variables/variable", "name");

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            IEnumerator nodes = documentElement.SelectNodes(xpath).GetEnumerator();

            while (nodes.MoveNext())
            {
                XmlElement currentNode = (XmlElement)nodes.Current;
                // Only names ending in a space are touched, but Replace then removes every space,
                // so "My Var " becomes "MyVar".
                if ((currentNode.Attributes[property] != null) && (currentNode.Attributes[property].Value.EndsWith(" ")))
                {
                    currentNode.Attributes[property].Value = currentNode.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            IEnumerator nodes = rootElement.SelectNodes(xpath).GetEnumerator();
            while (nodes.MoveNext())
            {
                XmlElement currentNode = (XmlElement)nodes.Current;
                // Nodes with no domain attribute or an empty value pass without any lookup.
                if (currentNode.Attributes["domain"] != null)
                {
                    if (!(string.IsNullOrEmpty(currentNode.Attributes["domain"].Value)))
                    {
                        // The domain name is first mapped through findDomainConversion, and the
                        // mapped name is the one that must exist in the model.
                        if (currentModel.Objects.Get<Jalnora.Genexus.Common.Objects.Domain>(new QualifiedName(this.findDomainConversion(currentNode.Attributes["domain"].Value))) == null)
                        {
                            // The message names the unmapped domain value and the XPath, so the
                            // failing input can be traced back.
                            throw new ApplicationException("domain " + currentNode.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                        }
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            IEnumerator nodes = rootElement.SelectNodes(xpath).GetEnumerator();
            while (nodes.MoveNext())
            {
                XmlElement currentNode = (XmlElement)nodes.Current;
                if ((currentNode.Attributes[nameAttribute] != null) && (currentNode.Attributes[basedOnAttribute] != null))
                {
                    // The fill happens only when basedOn is empty and the model holds an attribute
                    // with the same name as the variable. Elements lacking either XML attribute
                    // are skipped.
                    if ((string.IsNullOrEmpty(currentNode.Attributes[basedOnAttribute].Value)) &&
                        (currentModel.Objects.Get<Jalnora.Genexus.Common.Objects.Attribute>(new QualifiedName(currentNode.Attributes[nameAttribute].Value)) != null))
                    {
                        // The stored value is the QualifiedName's string form, not the raw text.
                        currentNode.Attributes[basedOnAttribute].Value = new QualifiedName(currentNode.Attributes[nameAttribute].Value).ToString();
                        SetChildProperty(currentNode, "basedOn", ObjClass.Attribute);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {

            // Selection grids directly under a level always go through with false.
            IEnumerator documentsEnum = instanceFile.SelectNodes("/instance/level/selection").GetEnumerator();
            while (documentsEnum.MoveNext())
            {
                XmlNode grid = (XmlNode)documentsEnum.Current;
                ConvertStandardActionPrintAndExcelToModes(grid, false);
            }

            documentsEnum = instanceFile.SelectNodes("/instance/level/view/tabs/tab").GetEnumerator();

            {
                while (documentsEnum.MoveNext())
                {
                    XmlNode node = (XmlNode)documentsEnum.Current;
                    // Tabs must carry a type attribute, or this throws. Only "Tabular" tabs are
                    // passed true; every other type gets false.
                    if (node.Attributes["type"].Value == "Tabular")
                    {
                        ConvertStandardActionPrintAndExcelToModes(node, true);
                    }
                    else
                    {
                        ConvertStandardActionPrintAndExcelToModes(node, false);
                    }
                }
            }
        }

	}
}
