/*
 * Converts tab definitions in an old pattern instance's XML into the current layout, editing the
 * XmlElement nodes in place. Grid tabs get a related transaction, a modes element with Insert,
 * Update, Delete and Display attributes, and a name derived from their web component name. Default
 * grid tabs take the selection attributes from a separate instance file, minus fixed-data and
 * primary key attributes. User-defined tabs are pointed at a web panel, and their parameters are
 * checked as arguments. Model, transaction names, settings file and base path come from base-class
 * members that every method reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        #region  Grid tab

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string relatedTransaction;
            XmlNode modesNode;
            string code, wcName;
            string warningMessage;
            XmlNode tabModes;
            XmlAttribute tabDisplayMode, tabUpdateMode, tabInsertMode, tabDeleteMode;
            XmlAttribute confirmInsert, confirmUpdate, confirmDelete, confirmDisplay;

            // An empty name means the tab has no transaction of its own; the tab then falls back
            // to the main transaction and has every mode switched off.
            relatedTransaction = GetTabTransactionName(entityManagerTab);
            if (relatedTransaction != "")
            {
                relatedTransaction = GetTransactionNameInKB(relatedTransaction);
            }
            else
            {
                warningMessage = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, warningMessage);
                relatedTransaction = mainTransactionInKBName;

                tabModes = entityManagerTab.SelectSingleNode("modes");

                // Each missing mode attribute is created before its value is set, because the
                // indexer returns null for an absent attribute. Existing values are overwritten
                // with "False" too.
                if (tabModes.Attributes["Insert"] == null)
                {
                    tabInsertMode = tabModes.OwnerDocument.CreateAttribute("Insert");
                    tabModes.Attributes.SetNamedItem(tabInsertMode);
                }
                tabModes.Attributes["Insert"].Value = "False";

                if (tabModes.Attributes["Update"] == null)
                {
                    tabUpdateMode = tabModes.OwnerDocument.CreateAttribute("Update");
                    tabModes.Attributes.SetNamedItem(tabUpdateMode);
                }
                tabModes.Attributes["Update"].Value = "False";

                if (tabModes.Attributes["Delete"] == null)
                {
                    tabDeleteMode = tabModes.OwnerDocument.CreateAttribute("Delete");
                    tabModes.Attributes.SetNamedItem(tabDeleteMode);
                }
                tabModes.Attributes["Delete"].Value = "False";

                if (tabModes.Attributes["Display"] == null)
                {
                    tabDisplayMode = tabModes.OwnerDocument.CreateAttribute("Display");
                    tabModes.Attributes.SetNamedItem(tabDisplayMode);
                }
                tabModes.Attributes["Display"].Value = "False";
            }
            SetRelatedTransactionInTab(entityManagerTab, relatedTransaction);

            //modes
            modesNode = entityManagerTab.SelectSingleNode("modes");
            // Mode attributes are only added when absent, so values already present are kept.
            // After the fallback branch all four are already "False" and nothing changes here.
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }

            if (modesNode.Attributes["Insert"] == null)
            {
                confirmInsert = modesNode.OwnerDocument.CreateAttribute("Insert");
                confirmInsert.Value = "False";
                modesNode.Attributes.SetNamedItem(confirmInsert);
            }
            if (modesNode.Attributes["Update"] == null)
            {
                confirmUpdate = modesNode.OwnerDocument.CreateAttribute("Update");
                confirmUpdate.Value = "False";
                modesNode.Attributes.SetNamedItem(confirmUpdate);
            }
            if (modesNode.Attributes["Delete"] == null)
            {
                confirmDelete = modesNode.OwnerDocument.CreateAttribute("Delete");
                confirmDelete.Value = "False";
                modesNode.Attributes.SetNamedItem(confirmDelete);
            }
            if (modesNode.Attributes["Display"] == null)
            {
                confirmDisplay = modesNode.OwnerDocument.CreateAttribute("Display");
                confirmDisplay.Value = "False";
                modesNode.Attributes.SetNamedItem(confirmDisplay);
            }

            // The description copies the name before the name is rewritten below. Swapping these
            // steps would store the new name as the description.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // The settings file is indexed by main and related transaction. Example: wcname
            // "Orders" with code "Orders" gives "<default>"; any other code gives "HOrders".
            code = (string)oldSettingsFile[mainTransactionName, relatedTransaction];
            wcName = entityManagerTab.Attributes["wcname"].Value;
            if (wcName == code)
                entityManagerTab.Attributes["name"].Value = "<default>";
            else
                entityManagerTab.Attributes["name"].Value = "H" + wcName;

            SetUserDefinedParts(entityManagerTab, "subWorkWith");
            return;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTransactionNameInKB(string relatedTransactionName)
        {
            // The lookup uses an empty module name. Example: if "Customer" is not found,
            // "TCustomer" is returned, whether or not that object exists.
            if (currentModel.GetObject(new QualifiedName("", relatedTransactionName)) == null)
                relatedTransactionName = "T" + relatedTransactionName;
            return relatedTransactionName;
        }

        #endregion

        #region Default Grid tab
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument doc = null;
            string context = null;
            XmlNode referenced;
            XmlNode referencedAttributes = null;
            XmlNode importedAttributes = null;

            doc = new XmlDocument();
            // The instance file path is base path, baseinstance and ".GarroTix". Example:
            // baseinstance "Grid1" reads instanceBasePath + "Grid1.GarroTix". A missing file stops
            // the conversion with an exception.
            string baseinstance = entityManagerTab.Attributes["baseinstance"].Value;
            context = instanceBasePath + baseinstance + ".GarroTix";
            if (!File.Exists(context))
                throw new ApplicationException("Default Grid instance " + context + "not found");

            doc.Load(context);
            // This runs on the loaded document before its selection attributes are read and
            // filtered.
            ConvertAttributesAndVariables(doc);
            referencedAttributes = doc.SelectSingleNode("//selection/attributes");
            if (referencedAttributes == null)
                throw new ApplicationException("Default Grid instance " + context + " doesn´t have selection node");

            // Filtering edits the selection node of the loaded file before it is copied, so only
            // the copy placed in the tab reflects the removals. A tab level without view/fixedData
            // skips the fixed-data pass.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributes);
            // ImportNode makes a deep copy owned by the tab's document, since a node from another
            // XmlDocument cannot be inserted directly. An existing attributes child is replaced,
            // so at most one stays.
            importedAttributes = entityManagerTab.OwnerDocument.ImportNode(referencedAttributes, true);
            if (entityManagerTab.SelectSingleNode("attributes") != null)
                entityManagerTab.ReplaceChild(importedAttributes, entityManagerTab.SelectSingleNode("attributes"));
            else
                entityManagerTab.AppendChild(importedAttributes);

            // The transaction is copied from the instance file only when the tab has none. An
            // existing transaction is never overwritten.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                referenced = doc.SelectSingleNode("Pattern/instance/transaction");
                if (referenced != null)
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(referenced, true));
            }
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            IEnumerator fixedAttributes;
            XmlNode currentAttribute = null;
            XmlNode attribute;
            TransactionLevel mainLevel;
            Transaction trn;
            System.Collections.Generic.IEnumerator<TransactionAttribute> trnAttIterator;

            // The main transaction is looked up by its plain name first and then with a "T"
            // prefix, matching GetTransactionNameInKB.
            trn = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
            if (trn == null)
                trn = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));

            if (fixedData != null)
            {
                // For each fixed-data attribute, the first selection entry with the same
                // "attribute" value is removed. An entry with no match is ignored.
                fixedAttributes = fixedData.SelectNodes("attributes/attribute").GetEnumerator();
                while (fixedAttributes.MoveNext())
                {
                    attribute = (XmlNode)fixedAttributes.Current;

                    currentAttribute = MemberXmlNode(attribute.Attributes["attribute"].Value, referencedAttributesNode);
                    if (currentAttribute != null)
                        referencedAttributesNode.RemoveChild(currentAttribute);
                }
            }

            // Only the primary key of the root level is considered, so keys of nested levels stay
            // in the selection.
            mainLevel = (TransactionLevel)trn.Structure.Root;

            using (trnAttIterator = mainLevel.PrimaryKey.GetEnumerator())
            {
                while (trnAttIterator.MoveNext())
                {
                    // Selection entries hold values of the form ObjClass.Attribute, then "-", then
                    // the name. The key is built the same way so that MemberXmlNode's exact string
                    // match finds it.
                    currentAttribute = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + GetAttributeName(trnAttIterator.Current.Id.ToString()), referencedAttributesNode);
                    if (currentAttribute != null)
                        referencedAttributesNode.RemoveChild(currentAttribute);

                }
            }
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            // Linear scan of the direct "attribute" children, with an ordinal, case-sensitive
            // comparison. Returns the first match or null, so a duplicate entry needs a second
            // call to be removed.
            XmlNode attribute, currentAttribute = null;
            IEnumerator attributes;
            attributes = (referencedAttributesNode.SelectNodes("attribute")).GetEnumerator();
            while (attributes.MoveNext())
            {
                attribute = (XmlNode)attributes.Current;
                if (attName == attribute.Attributes["attribute"].Value)
                {
                    currentAttribute = attribute;
                    break;
                }
            }
            return currentAttribute;
        }
        #endregion

        #region UserDefined tab
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            string val;
            string webpanelName;
            string warningMessage;

            // As with grid tabs, the description is taken from the name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            importObjectWithDescription(entityManagerTab, "wcname", "gxobject");

            webpanelName = GetAttributeName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            // If no "H"-prefixed object exists, gxobject is replaced by the dummy web panel. The
            // problem is logged both as a general warning and as an error on the instance, so the
            // import continues.
            if (currentModel.GetObject(new QualifiedName("H" + webpanelName)) == null)
            {
                warningMessage = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
                LogWarning(warningMessage);
                LogInstanceError(entityManagerTab, warningMessage);
            }

            importObject(entityManagerTab, "gxobject", ObjClass.WebPanel);
            // Parameter "name" attributes become "value"; the loop below reads "value" under
            // arguments/argument, the paths passed to the next two calls.
            RenameAttribute(entityManagerTab, "parameters/parameter", "name", "value");

            SetUserDefinedParts(entityManagerTab, "parameters/parameter", "argument");
            SetUserDefinedParts(entityManagerTab, "parameters", "arguments");

            //value
            foreach (XmlNode item in entityManagerTab.SelectNodes("arguments/argument"))
            {
                val = item.Attributes["value"].Value;
                // An argument is flagged only if it is neither a model attribute nor contains "&".
                // Example: "CustomerId" (an attribute) or "&Id" pass, while "CustomerId + 1" logs
                // an error. Only an error is logged; the argument stays as it is.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, val) == null && !val.Contains("&"))
                {
                    LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", val));
                }
            }

            SetUserDefinedParts(entityManagerTab, "userDefined");

            return;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            // A new empty list is returned each time, so no object is reported as obsolete for any
            // instance.
            return new List<KBObjectNameKey>();
        }
    }

}
