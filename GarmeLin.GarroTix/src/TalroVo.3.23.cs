/*
 * Edits a pattern instance XML document in place by selecting nodes with XPath and rewriting the
 * text of their child elements. Parameter names get a mode prefix or a quoted empty value.
 * Variable definitions are checked against the inherited currentModel, and the type of
 * knowledge-base object the SDT text names decides which attribute calls run; the domain-based
 * names are recorded in sdtConvertedToDomain. Domain checks throw on the first unknown domain.
 * Each walk uses an explicit enumerator disposed in a finally block, so the enumerator is released
 * even when a step throws.
 */
using System;
using System.Xml;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using System.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            IEnumerator e = instanceFile.SelectNodes("//parameter").GetEnumerator();
            try
            {
                while (e.MoveNext())
                {
                    XmlNode node = (XmlNode)e.Current;
                    // Every parameter needs a name child, or InnerText is read on null and throws;
                    // for example "TrnMode.Insert" becomes "K2BTrnMode.Insert".
                    if (node.SelectSingleNode("name").InnerText.Contains("TrnMode."))
                    {
                        node.SelectSingleNode("name").InnerText = node.SelectSingleNode("name").InnerText.Replace("TrnMode", "K2BTrnMode");
                    }
                }
            }
            finally
            {
                // The enumerator is disposed only when it implements IDisposable, on both normal
                // exit and exceptions.
                IDisposable disposable = e as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            IEnumerator e = instanceFile.SelectNodes("//parameter").GetEnumerator();
            try
            {
                while (e.MoveNext())
                {
                    XmlNode node = (XmlNode)e.Current;
                    // Only a name that is present but empty is changed; a parameter with no name
                    // child throws here.
                    if (String.IsNullOrEmpty(node.SelectSingleNode("name").InnerText))
                    {
                        // The empty text becomes two single quotes.
                        node.SelectSingleNode("name").InnerText = "''";
                    }
                }
            }
            finally
            {
                IDisposable disposable = e as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // The renaming and attribute calls run before the loop because the loop reads the SDT
            // and basedOn children by those names.
            this.FixNameProperty(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            this.FixNameProperty(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            this.FixBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            this.FixNameProperty(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            this.FixAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
            this.FixAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");
            IEnumerator e = instanceFile.SelectNodes("//variables/variable").GetEnumerator();
            try
            {
                while (e.MoveNext())
                {
                    XmlElement node = (XmlElement)e.Current;
                    // Every variable must have an SDT child at this point, or reading InnerText
                    // throws.
                    string sdtName = (string)(node.SelectSingleNode("SDT").InnerText);
                    // A variable with empty SDT text is skipped and left unchanged by the loop.
                    if (String.Empty.Equals(sdtName))
                    {
                        continue;
                    }
                    // Both lookups run up front; the unqualified SDT takes precedence over the
                    // GeneXus.Common one when both exist.
                    object standardSDT = this.currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName(sdtName));
                    KBObject commonSDT = (KBObject)this.currentModel.GetObjectByName(ObjClass.SDT,
                        new QualifiedName("GeneXus.Common", sdtName));
                    if (standardSDT != null)
                    {
                        this.FixAttribute(node, "SDT", ObjClass.SDT);
                        this.FixAttribute(node, "sdt");
                    }
                    else if (commonSDT != null)
                    {
                        // The module is appended to the stored name, so "X" becomes "X,
                        // GeneXus.Common".
                        node.SelectSingleNode("SDT").InnerText = sdtName + ", GeneXus.Common";
                        this.FixAttribute(node, "SDT", ObjClass.SDT);
                        this.FixAttribute(node, "sdt");
                    }
                    else if (this.currentModel.GetObjectByName(ObjClass.Domain, new QualifiedName(sdtName)) != null)
                    {
                        node.SelectSingleNode("basedOn").InnerText = sdtName;
                        this.FixAttribute(node, "basedOn", ObjClass.Domain);
                        this.sdtConvertedToDomain.Add(sdtName);
                    }
                    else
                    {
                        Transaction transaction = (Transaction)(this.currentModel.GetObjectByName(ObjClass.Transaction,
                            new QualifiedName(sdtName)));
                        // Only transactions with the business component property set are
                        // rewritten; any other transaction of that name leaves the node untouched.
                        if (transaction != null)
                        {
                            if (((PropertiesObject)transaction).GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                            {
                                this.FixAttribute(node, "SDT", "transaction");
                                this.FixAttribute(node, "transaction", ObjClass.Transaction);
                                this.FixAttribute(node, "businessComponent");
                            }
                        }
                        else
                        {
                            // The text before the first dot names the parent SDT, so "Orders.Item"
                            // looks up "Orders"; a name without a dot looks up itself.
                            string[] tokens = sdtName.Split('.');
                            object standardItemSDT = this.currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName(tokens[0]));
                            SDT commonItemSDT = (SDT)(this.currentModel.GetObjectByName(ObjClass.SDT,
                                new QualifiedName("GeneXus.Common", tokens[0])));
                            if (standardItemSDT != null)
                            {
                                this.FixAttribute(node, "SDT", "sdtItem");
                                this.FixAttribute(node, "sdtItem");
                            }
                            else if (commonItemSDT != null)
                            {
                                // The full text, item part included, gets the module suffix, so
                                // "Orders.Item" becomes "Orders.Item, GeneXus.Common".
                                node.SelectSingleNode("SDT").InnerText = sdtName + ", GeneXus.Common";
                                this.FixAttribute(node, "SDT", "sdtItem");
                                this.FixAttribute(node, "sdtItem");
                            }
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable = e as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // Runs after the loop so that a basedOn already filled by the domain branch is kept,
            // since the called method skips non-empty basedOn values.
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            this.DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            IEnumerator e = documentElement.SelectNodes(xpath).GetEnumerator();
            try
            {
                while (e.MoveNext())
                {
                    XmlElement element = (XmlElement)e.Current;
                    // The loop stops when the child is missing or no longer ends with a space.
                    while (element.SelectSingleNode(property) != null && element.SelectSingleNode(property).InnerText.EndsWith(" "))
                    {
                        // Replace removes every space, not just trailing ones, so "My Var "
                        // becomes "MyVar" and the loop ends after one pass.
                        element.SelectSingleNode(property).InnerText = element.SelectSingleNode(property).InnerText.Replace(" ", string.Empty);
                    }
                }
            }
            finally
            {
                IDisposable disposable = e as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            IEnumerator e = rootElement.SelectNodes(xpath).GetEnumerator();
            try
            {
                while (e.MoveNext())
                {
                    XmlElement element = (XmlElement)e.Current;
                    // Elements without a domain child or with empty domain text are not validated.
                    if (element.SelectSingleNode("domain") == null)
                    {
                        continue;
                    }
                    if (String.IsNullOrEmpty(element.SelectSingleNode("domain").InnerText))
                    {
                        continue;
                    }
                    if (this.currentModel.GetObjectByName(ObjClass.Domain, new QualifiedName((string)this.ToDomain(element.SelectSingleNode("domain").InnerText))) != null)
                    {
                        continue;
                    }
                    // The first missing domain aborts the whole walk; the finally block still
                    // disposes the enumerator.
                    throw new System.ApplicationException("domain " + element.SelectSingleNode("domain").InnerText + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
            finally
            {
                IDisposable disposable = e as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            IEnumerator e = rootElement.SelectNodes(xpath).GetEnumerator();
            try
            {
                while (e.MoveNext())
                {
                    XmlElement element = (XmlElement)e.Current;
                    // Both the name and basedOn children must exist, and basedOn must still be
                    // empty, before anything is written.
                    if (element.SelectSingleNode(nameAttribute) == null)
                    {
                        continue;
                    }
                    if (element.SelectSingleNode(basedOnAttribute) == null)
                    {
                        continue;
                    }
                    if (!String.IsNullOrEmpty(element.SelectSingleNode(basedOnAttribute).InnerText))
                    {
                        continue;
                    }
                    // The attribute name is derived from the variable name. If no such attribute
                    // exists, basedOn stays empty.
                    if (this.currentModel.
                        GetObjectByName(ObjClass.Attribute,
                        new QualifiedName(this.FixVariableDomainName(element.SelectSingleNode(nameAttribute).InnerText))) == null)
                    {
                        continue;
                    }
                    // The same derived name found in the model is written into basedOn before the
                    // attribute call.
                    element.SelectSingleNode(basedOnAttribute).InnerText =
                        this.FixVariableDomainName(element.SelectSingleNode(nameAttribute).InnerText);
                    this.FixAttribute(element, "basedOn", ObjClass.Attribute);
                }
            }
            finally
            {
                IDisposable disposable = e as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections are always converted with the flag false.
            IEnumerator e = instanceFile.SelectNodes("/instance/level/selection").GetEnumerator();
            try
            {
                while (e.MoveNext())
                {
                    XmlNode node = (XmlNode)e.Current;
                    {
                        this.ConvertStandardActionPrintAndExcelToModes(node, false);
                    }
                }
            }
            finally
            {
                IDisposable disposable = e as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The enumerator variable is reused for the second walk over the tabs, after the first
            // one has been disposed.
            e = instanceFile.SelectNodes("/instance/level/view/tabs/tab").GetEnumerator();
            try
            {
                while (e.MoveNext())
                {
                    XmlNode node = (XmlNode)e.Current;
                    // The comparison is exact and case-sensitive, so only type text "Tabular"
                    // passes true; a tab without a type child throws.
                    if ("Tabular".Equals(node.SelectSingleNode("type").InnerText))
                    {
                        this.ConvertStandardActionPrintAndExcelToModes(node, true);
                    }
                    else
                    {
                        this.ConvertStandardActionPrintAndExcelToModes(node, false);
                    }
                }
            }
            finally
            {
                IDisposable disposable = e as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

    }
}
