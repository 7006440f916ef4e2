/*
 * Rewrites the XML element for a single tab into a new form, by one of three routes. Grid tabs get
 * a related transaction, a complete set of mode flags and a new name. Default-grid tabs load a
 * separate instance file and copy its selection attributes into the tab. User-defined tabs have
 * their web component checked and their parameters renamed to arguments. All three rely on shared
 * helper state such as mainTransactionName, currentModel, instanceBasePath and oldSettingsFile,
 * and they report problems through the instance logging helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Utilities;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.WorkWith;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.LanguageProperties;
using Artech.Common;
using LanviRa.Logging;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty name means the tab gave no transaction. In that case the tab falls back to
            // the main transaction, and every mode is forced off so the fallback grid allows no
            // insert, update, delete or display.
            string relatedTransactionName = GetTabTransactionName(entityManagerTab);

            if (relatedTransactionName == "")
            {
                string message = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, message);
                relatedTransactionName = (string)mainTransactionName;

                XmlNode gridNode = entityManagerTab.SelectSingleNode("modes");

                if (gridNode.Attributes["Insert"] == null)
                {
                    XmlAttribute insertGrid = gridNode.OwnerDocument.CreateAttribute("Insert");
                    gridNode.Attributes.Append(insertGrid);
                }
                // Unlike the checks further down, this branch overwrites any existing value, so
                // all four modes end up "False" whatever the tab said before.
                gridNode.Attributes["Insert"].Value = "False";

                if (gridNode.Attributes["Update"] == null)
                {
                    XmlAttribute updateGrid = gridNode.OwnerDocument.CreateAttribute("Update");
                    gridNode.Attributes.Append(updateGrid);
                }
                gridNode.Attributes["Update"].Value = "False";

                if (gridNode.Attributes["Delete"] == null)
                {
                    XmlAttribute deleteGrid = gridNode.OwnerDocument.CreateAttribute("Delete");
                    gridNode.Attributes.Append(deleteGrid);
                }
                gridNode.Attributes["Delete"].Value = "False";

                if (gridNode.Attributes["Display"] == null)
                {
                    XmlAttribute displayGrid = gridNode.OwnerDocument.CreateAttribute("Display");
                    gridNode.Attributes.Append(displayGrid);
                }
                gridNode.Attributes["Display"].Value = "False";
            }

            // The related transaction is written into the tab before the modes are completed. It
            // is written whether it came from the tab or from the fallback.
            SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);

            // A tab with no modes element gets an empty one here, so the checks below always have
            // a node to fill.
            XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }

            // These four checks look for attributes of the modes node named after each mode, and
            // add the ones that are missing.
            if (modesNode.Attributes["Insert"] == null)
            {
                XmlAttribute insertMode = modesNode.OwnerDocument.CreateAttribute("Insert");
                insertMode.Value = "False";
                modesNode.Attributes.Append(insertMode);
            }

            if (modesNode.Attributes["Update"] == null)
            {
                XmlAttribute updateMode = modesNode.OwnerDocument.CreateAttribute("Update");
                updateMode.Value = "False";
                modesNode.Attributes.Append(updateMode);
            }

            if (modesNode.Attributes["Delete"] == null)
            {
                XmlAttribute deleteMode = modesNode.OwnerDocument.CreateAttribute("Delete");
                deleteMode.Value = "False";
                modesNode.Attributes.Append(deleteMode);
            }

            if (modesNode.Attributes["Display"] == null)
            {
                XmlAttribute displayMode = modesNode.OwnerDocument.CreateAttribute("Display");
                displayMode.Value = "False";
                modesNode.Attributes.Append(displayMode);
            }

            // The original name is kept in description before name is overwritten below.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // The default grid name for this main/related transaction pair decides the new name.
            // For example, if wcname is "Orders" and the default is also "Orders", the name
            // becomes "<default>". If the default differs, the name becomes "HOrders".
            string defaultGridName = oldSettingsFile.GetGridObjectName(mainTransactionName, relatedTransactionName);
            string webComponentName = entityManagerTab.Attributes["wcname"].Value;

            if (webComponentName == defaultGridName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            }

            ProcessInstancePartProperties(entityManagerTab, "subWorkWith");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument instance = new XmlDocument();
            // The referenced instance file is built as base path + baseinstance +
            // ".GarroTix". A missing file or a missing selection node stops the import
            // with an ApplicationException rather than leaving a half-converted tab.
            string instanceName = instanceBasePath + entityManagerTab.Attributes["baseinstance"].Value + ".GarroTix";

            if (!File.Exists(instanceName))
            {
                throw new ApplicationException("Default Grid instance " + instanceName + "not found");
            }

            instance.Load(instanceName);
            ConvertAttributesAndVariables(instance);

            // The XPath searches the whole loaded document and uses the first selection/attributes
            // element it finds.
            XmlNode selectionNode = instance.SelectSingleNode("//selection/attributes");

            if (selectionNode == null)
            {
                throw new ApplicationException("Default Grid instance " + instanceName + " doesn´t have selection node");
            }

            // The reordering is done in the loaded instance before the copy, so the tab receives
            // attributes that are already reordered.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionNode);
            // The node belongs to another XmlDocument, so it is deep-copied into the tab's
            // document before it can be inserted.
            XmlNode importedSelectionNode = entityManagerTab.OwnerDocument.ImportNode(selectionNode, true);

            XmlNode tabSelectionNode = entityManagerTab.SelectSingleNode("attributes");

            // Any existing attributes child is replaced, so the tab ends up with exactly one copy.
            if (tabSelectionNode == null)
            {
                entityManagerTab.AppendChild(importedSelectionNode);
            }
            else
            {
                entityManagerTab.ReplaceChild(importedSelectionNode, tabSelectionNode);
            }

            // A transaction is copied from the instance only when the tab has none of its own; a
            // transaction the tab already has is never overwritten.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                XmlNode instanceWorkWith = instance.SelectSingleNode("Pattern/instance/transaction");
                if (instanceWorkWith != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceWorkWith, true));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            // The main transaction name is tried first and then with a "T" prefix; the second
            // result is used as it is.
            Transaction transaction = Transaction.Get(currentModel, new QualifiedName((string)mainTransactionName));

            if (transaction == null)
            {
                transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            if (fixedData != null)
            {
                // AppendChild on a node that is already a child moves it to the end. Matched
                // fixed-data attributes are therefore moved behind the rest, in fixed-data order,
                // and unmatched ones are skipped.
                foreach (XmlNode attNode in fixedData.SelectNodes("attributes/attribute"))
                {
                    XmlNode memberAttNode = MemberXmlNode(attNode.Attributes["attribute"].Value, referencedAttributesNode);

                    if (memberAttNode == null)
                    {
                        continue;
                    }

                    referencedAttributesNode.AppendChild(memberAttNode);
                }
            }

            // The primary key attributes are moved after that, so they end up last. The key is
            // matched by the same "attribute" value form built from ObjClass.Attribute and the
            // object name.
            foreach (TransactionAttribute transactionAttribute in transaction.Structure.Root.PrimaryKey)
            {
                XmlNode memberAttNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + GetKBObjectName(transactionAttribute.Attribute.Name), referencedAttributesNode);

                if (memberAttNode == null)
                {
                    continue;
                }

                referencedAttributesNode.AppendChild(memberAttNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            // Only direct "attribute" children are searched, with an exact, case-sensitive
            // comparison. The first match is returned, or null if nothing matches.
            foreach (XmlNode attNode in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == attNode.Attributes["attribute"].Value)
                {
                    return attNode;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // The steps below read gxobject, so this rename has to happen first.
            RenameAttribute(entityManagerTab, "wcname", "gxobject");

            string gxobject = GetKBObjectName(entityManagerTab.Attributes["gxobject"].Value);

            // The web panel is looked up under an "H" prefix. If it is missing, the tab is pointed
            // at the dummy web panel, and the problem is logged both as a warning and as an
            // instance error.
            if (WebPanel.Get(currentModel, new QualifiedName("H" + gxobject)) == null)
            {
                string message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value);
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(message);
                LogInstanceError(entityManagerTab, message);
            }

            ConvertObjectAttribute(entityManagerTab, "gxobject", ObjClass.WebPanel);
            // The order matters here. The attribute and the parameter elements are renamed while
            // the path still reads parameters/parameter, and the parent is renamed last; doing the
            // parent first would leave the path unmatched.
            RenameChildAttribute(entityManagerTab, "parameters/parameter", "name", "value");
            RenameChildNodes(entityManagerTab, "parameters/parameter", "argument");
            RenameChildNodes(entityManagerTab, "parameters", "arguments");

            foreach (XmlNode param in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string value = param.Attributes["value"].Value;

                // A value that matches no attribute in the model and contains no "&" is reported
                // as an expression. Values containing "&" are passed over without a message.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, value) == null)
                {
                    if (!value.Contains("&"))
                    {
                        LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
                    }
                }
            }

            ProcessInstancePartProperties(entityManagerTab, "userDefined");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            return (new List<KBObjectNameKey>());

        }

    }

}
