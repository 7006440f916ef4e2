/*
 * Rewrites pattern instance XML into a newer layout, editing each XmlDocument or node in place.
 * Print and Excel actions become Report and Export settings on a "modes" element, and link
 * parameters become arguments. Domain references become "basedOn", and attribute entries named
 * with a leading "&" become variables. Order and filter attributes are reworked as well. Most
 * steps call inherited helpers with an XPath and attribute names, so within each method the order
 * of calls matters: a later call queries names or paths that an earlier call produced or has not
 * yet renamed. PostConversionConvertLink runs separately and checks every link's web panel against
 * the current model.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using System;
using System.Collections;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        #region Standard functions

        /// <summary>
        /// Scans the "actions/action" children for entries named "Excel" or "Print", then writes
        /// the Report mode from Print and the Export mode from Excel. A condition is kept only when
        /// the action carries one, and if several actions share a name, the last one's condition
        /// wins. Example: a single Print action with condition "x" yields Report="&lt;default&gt;",
        /// ReportCondition="x" and Export="False". Every action is expected to have a "name"
        /// attribute, because it is read without a null check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode node = null;
            // Both branches reuse an existing "modes" child or append a new one, so node is
            // non-null from here on.
            if (isTabular)
            {
                node = objectNode.SelectSingleNode("modes");
                if (node == null)
                {
                    node = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(node);
                }
            }
            else
            {
                node = objectNode.SelectSingleNode("modes");
                if (node == null)
                {
                    node = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(node);
                }
            }

            bool hasExcel = false;
            bool hasPrint = false;
            string printCondition = string.Empty;
            string excelCondition = string.Empty;
            // Enumerates by hand and disposes the enumerator in the finally block, which is the
            // same cleanup a foreach loop would perform.
            IEnumerator actionsEnumerator = objectNode.SelectNodes("actions/action").GetEnumerator();
            try
            {
                while (actionsEnumerator.MoveNext())
                {
                    XmlNode actionNode = (XmlNode)actionsEnumerator.Current;

                    if (actionNode.Attributes["name"].InnerText.Equals("Excel"))
                    {
                        hasExcel = true;
                        if (actionNode.Attributes["condition"] != null)
                            excelCondition = actionNode.Attributes["condition"].InnerText;
                    }
                    if (actionNode.Attributes["name"].InnerText.Equals("Print"))
                    {
                        hasPrint = true;
                        if (actionNode.Attributes["condition"] != null)
                            printCondition = actionNode.Attributes["condition"].InnerText;
                    }
                }
            }
            finally
            {
                IDisposable disposable = actionsEnumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            AddStandardMode(node, "Report", hasPrint, printCondition);
            AddStandardMode(node, "Export", hasExcel, excelCondition);
        }

        /// <summary>
        /// Always appends an attribute named after the mode: "&lt;default&gt;" when the mode is
        /// present and "False" otherwise. A "&lt;mode&gt;Condition" attribute is added only for a
        /// non-empty condition. XmlAttributeCollection.Append replaces an existing attribute of the
        /// same name, so calling this again for a mode overwrites the earlier value instead of
        /// duplicating it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute attr = null;
            XmlAttribute cndAttr = null;

            attr = modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
                attr.InnerText = "<default>";
            else
                attr.InnerText = "False";
            modesNode.Attributes.Append(attr);

            if (condition != string.Empty)
            {
                cndAttr = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                cndAttr.InnerText = condition;
                modesNode.Attributes.Append(cndAttr);
            }
        }
        #endregion

        #region Convert Model Transactions

        /// <summary>
        /// The order of these steps matters. FixVariableName works on "name" before that attribute
        /// is renamed to "value". The parameter elements are renamed before their "parameters"
        /// parent, because the first rename's XPath still needs the parent's old name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            this.FixVariableName(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            this.ReplaceAttributeName(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            this.RenameElements(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            this.RenameElements(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            // For each link, the web panel is looked up under "H" plus ConvertName of its
            // "webpanel" value. If no object is found, a warning is logged and the webpanel is
            // replaced with _dummyWebPanelObject, so the converted instance still refers to
            // something. CheckObjectExists then runs for every link, whether or not it was
            // replaced.
            IEnumerator i = instanceFile.SelectNodes("//link").GetEnumerator();
            try
            {
                while (i.MoveNext())
                {
                    // The cast assumes every "//link" match is an element, which holds for an
                    // element-name XPath.
                    XmlElement link = (XmlElement)i.Current;
                    string webPanelName = null;
                    if (currentModel.GetObjectByName(ObjClass.WebPanel, new QualifiedName("H" + ConvertName(link.Attributes["webpanel"].InnerText.ToString()))) == null)
                    {
                        webPanelName = "Link to web panel " + link.Attributes["webpanel"].InnerText.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                        LogWarning(webPanelName);
                        // The instance error is recorded on the link's third ancestor, not on the
                        // link itself.
                        LogInstanceError(link.ParentNode.ParentNode.ParentNode, webPanelName);
                        link.Attributes["webpanel"].InnerText = _dummyWebPanelObject.ToString();
                    }
                    this.CheckObjectExists(link, "webpanel", ObjClass.WebPanel);
                }
            }
            finally
            {
                IDisposable disposable = i as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        #endregion

        #region Convert Model Objects

        /// <summary>
        /// Repeats the same three steps for selection, view and tab parameters. Renaming "domain"
        /// to "basedOn" must come first, because CheckObjectExists reads "basedOn".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            ReplaceAttributeName(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            CheckObjectExists(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            FixVariableName(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            ReplaceAttributeName(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            CheckObjectExists(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            FixVariableName(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            ReplaceAttributeName(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            CheckObjectExists(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            FixVariableName(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// First, attribute elements whose name starts with "&amp;" are renamed to "variable". Each
        /// variable under "attributes" then has the "&amp;" stripped, and a non-empty "value" is
        /// copied into a new "onLoadValue" attribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            ReplaceAttributeName(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            CheckObjectExists(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            RenameElements(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            IEnumerator attrEnumerator = instanceFile.DocumentElement.SelectNodes("//attributes/variable").GetEnumerator();
            try
            {
                while (attrEnumerator.MoveNext())
                {
                    XmlNode attrNode = (XmlNode)attrEnumerator.Current;

                    XmlAttribute att = null;
                    // The "&" is stripped before the value checks below, so a variable with no
                    // value or an empty value still loses its prefix.
                    if (attrNode.Attributes["name"].InnerText.StartsWith("&"))
                    {
                        attrNode.Attributes["name"].InnerText = attrNode.Attributes["name"].InnerText.Substring(1);
                    }
                    // A missing or empty "value" skips only the onLoadValue copy; the loop moves
                    // on to the next variable.
                    if (attrNode.Attributes["value"] == null)
                        continue;
                    if (String.IsNullOrEmpty(attrNode.Attributes["value"].InnerText))
                        continue;

                    att = attrNode.OwnerDocument.CreateAttribute("onLoadValue");
                    att.InnerText = attrNode.Attributes["value"].InnerText;
                    attrNode.Attributes.Append(att);
                }
            }
            finally
            {
                IDisposable disposable = attrEnumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            // Runs on whatever still matches "//attribute" after the renaming above. Its "name"
            // becomes "attribute" and is checked as a model attribute, while variables get their
            // basedOn fixed separately.
            ReplaceAttributeName(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            CheckObjectExists(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        /// <summary>
        /// CheckObjectExists uses the "//orderAttribute" path, so it must run before the rename to
        /// "attribute" that comes last.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            ReplaceAttributeName(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            CheckObjectExists(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameElements(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Every filterAttribute must carry "saveState", "name" and "Enable", since all three are
        /// read without null checks. A saveState of "&lt;default&gt;" becomes "True", and the name
        /// is passed through ConvertName. A false Enable adds readOnly="True", and any controlInfo
        /// child is converted. After the loop, "domain" becomes "basedOn" and is checked, and the
        /// "filterAttributes" container is renamed last because the earlier XPaths depend on its
        /// old name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            XmlAttribute readOnlyAttr;
            IEnumerator filterEnumerator = instanceFile.DocumentElement.SelectNodes("//filterAttribute").GetEnumerator();
            try
            {
                while (filterEnumerator.MoveNext())
                {
                    XmlNode filterNode = (XmlNode)filterEnumerator.Current;

                    if (filterNode.Attributes["saveState"].InnerText.Equals("<default>"))
                    {
                        filterNode.Attributes["saveState"].InnerText = "True";
                    }
                    if (filterNode.Attributes["saveState"].InnerText.Equals("<defautl>"))
                    {
                        filterNode.Attributes["saveState"].InnerText = "True";
                    }
                    filterNode.Attributes["name"].InnerText = ConvertName(filterNode.Attributes["name"].InnerText);
                    // ToLower makes this check case-insensitive, so "False" and "FALSE" also mark
                    // the filter read-only.
                    if (filterNode.Attributes["Enable"].InnerText.ToLower().Equals("false"))
                    {
                        readOnlyAttr = filterNode.OwnerDocument.CreateAttribute("readOnly");
                        readOnlyAttr.InnerText = "True";
                        filterNode.Attributes.Append(readOnlyAttr);
                    }
                    ConvertFilterControlInfo(filterNode);
                }
            }
            finally
            {
                IDisposable disposable = filterEnumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            ReplaceAttributeName(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            CheckObjectExists(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            RenameElements(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Only the first controlInfo child is handled. There, "itemValues" is renamed to
        /// "itemValue" before both "itemValue" and "itemDescription" are checked as model
        /// attributes. A filter without controlInfo is left unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                XmlElement controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                ReplaceAttributeName(controlInfo, "itemValues", "itemValue");
                CheckObjectExists(controlInfo, "itemValue", ObjClass.Attribute);
                CheckObjectExists(controlInfo, "itemDescription", ObjClass.Attribute);
            }
        }

        #endregion
    }
}
