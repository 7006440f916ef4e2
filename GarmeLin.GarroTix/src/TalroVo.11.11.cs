/*
 * Converts the tab definitions of an XML pattern instance in place: grid tabs tied to a
 * transaction, default grid tabs whose attribute list comes from a separate instance file, and
 * user-defined tabs that point at a web panel. Each conversion renames and fills attributes and
 * elements on the tab, resolves names against currentModel, and ends by calling AddTransactionTab
 * with the tab kind. Missing data is mostly logged against the instance and replaced by a
 * fallback, such as the main transaction or a dummy web panel. A missing referenced file or
 * selection node throws ApplicationException. The shared state (currentModel, mainTransactionName,
 * instanceBasePath and others) is inherited, not declared here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using System.Linq;
using System.Collections;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Groups the tab conversions that the pattern import runs on each entity manager tab; it holds
    /// no state of its own beyond what the base class provides.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Resolves the tab's transaction, sets its mode flags, copies the name into the
        /// description, then renames the tab to "&lt;default&gt;" or an "H"-prefixed web component
        /// name before registering it as a "subWorkWith" tab; levelElement is not read.
        /// </summary>
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string workWithTransactionName;
            XmlNode modes;
            string defaultWebComponentName;
            string webComponentName;
            string message;
            XmlNode transactionNode;

            XmlAttribute insert;
            XmlAttribute update;
            XmlAttribute delete;
            XmlAttribute display;

            // An empty result means the tab carried no transaction reference, which takes the
            // fallback branch below.
            workWithTransactionName = GetTabTransactionName(entityManagerTab);

            if (workWithTransactionName == "")
            {
                message = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, message);
                // The main transaction's KB name is used as-is, so it skips the "T"-prefix lookup
                // in the else branch.
                workWithTransactionName = mainTransactionInKBName;

                transactionNode = entityManagerTab.SelectSingleNode("modes");
                if (transactionNode.Attributes["Insert"] == null)
                {
                    insert = transactionNode.OwnerDocument.CreateAttribute("Insert");
                    transactionNode.Attributes.Append(insert);
                }
                // In this fallback branch all four flags are forced to "False", overwriting any
                // value already present; the later block only fills in flags that are missing.
                transactionNode.Attributes["Insert"].Value = "False";

                if (transactionNode.Attributes["Update"] == null)
                {
                    update = transactionNode.OwnerDocument.CreateAttribute("Update");
                    transactionNode.Attributes.Append(update);
                }
                transactionNode.Attributes["Update"].Value = "False";

                if (transactionNode.Attributes["Delete"] == null)
                {
                    delete = transactionNode.OwnerDocument.CreateAttribute("Delete");
                    transactionNode.Attributes.Append(delete);
                }
                transactionNode.Attributes["Delete"].Value = "False";

                if (transactionNode.Attributes["Display"] == null)
                {
                    display = transactionNode.OwnerDocument.CreateAttribute("Display");
                    transactionNode.Attributes.Append(display);
                }
                transactionNode.Attributes["Display"].Value = "False";
            }
            else
            {
                // Maps the imported name onto an existing KB transaction, prefixing "T" when the
                // plain name is not found.
                workWithTransactionName = GetTransactionNameInKB(workWithTransactionName);
            }

            SetRelatedTransactionInTab(entityManagerTab, workWithTransactionName);

            modes = entityManagerTab.SelectSingleNode("modes");
            if (modes == null)
            {
                modes = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modes);
            }
            // Existing Insert, Update, Delete and Display values are kept; only absent flags are
            // added, each defaulting to "False".
            if (modes.Attributes["Insert"] == null)
            {
                insert = modes.OwnerDocument.CreateAttribute("Insert");
                insert.Value = "False";
                modes.Attributes.Append(insert);
            }
            if (modes.Attributes["Update"] == null)
            {
                update = modes.OwnerDocument.CreateAttribute("Update");
                update.Value = "False";
                modes.Attributes.Append(update);
            }
            if (modes.Attributes["Delete"] == null)
            {
                delete = modes.OwnerDocument.CreateAttribute("Delete");
                delete.Value = "False";
                modes.Attributes.Append(delete);
            }
            if (modes.Attributes["Display"] == null)
            {
                display = modes.OwnerDocument.CreateAttribute("Display");
                display.Value = "False";
                modes.Attributes.Append(display);
            }

            // Must run before the name is overwritten below, otherwise the description would
            // receive "<default>" or the "H"-prefixed name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            defaultWebComponentName = oldSettingsFile.GetSubWorkWithName(mainTransactionName, workWithTransactionName);
            webComponentName = entityManagerTab.Attributes["wcname"].Value;
            // For example, with wcname "Orders" and a different default name, the tab name becomes
            // "HOrders"; if wcname equals the default sub work with name it becomes "<default>".
            if (webComponentName == defaultWebComponentName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            }

            AddTransactionTab(entityManagerTab, "subWorkWith");
        }

        /// <summary>
        /// Returns the name unchanged when currentModel has a transaction by that name, otherwise
        /// returns it with a "T" prefix without checking that the prefixed name exists; for
        /// example, "Customer" becomes "TCustomer" when no "Customer" transaction is found.
        /// </summary>
        private string GetTransactionNameInKB(string relatedTransactionName)
        {
            if (Transaction.Get(currentModel, new QualifiedName("", relatedTransactionName)) == null)
            {
                relatedTransactionName = "T" + relatedTransactionName;
            }
            return relatedTransactionName;
        }

        /// <summary>
        /// Loads the instance named by the tab's baseinstance attribute, takes its selection
        /// attributes minus fixed and key attributes, and copies them into the tab, together with
        /// its transaction when the tab lacks one.
        /// </summary>
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument doc;
            string referencedInstance;
            XmlNode referencedAttributesNode;
            XmlNode importedAttributesNode;
            XmlNode transactionNode;

            doc = new XmlDocument();
            // For baseinstance "Grid1" the file read is instanceBasePath combined with "Grid1",
            // plus the ".GarroTix" extension.
            referencedInstance = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
            if (!File.Exists(referencedInstance))
            {
                throw new System.ApplicationException("Default Grid instance " + referencedInstance + "not found");
            }
            doc.Load(referencedInstance);

            // Runs on the whole loaded document before the attributes node is read, so the nodes
            // copied below come from the converted document.
            ConvertAttributesAndVariables(doc);

            referencedAttributesNode = doc.SelectSingleNode("//selection/attributes");

            if (referencedAttributesNode == null)
            {
                throw new System.ApplicationException("Default Grid instance " + referencedInstance + " doesn´t have selection node");
            }

            // fixedData is null when the level has no view/fixedData; FixDefaultGridAttributes
            // then removes only primary key attributes.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);

            // ImportNode makes a deep copy owned by the tab's document; the node from the loaded
            // file cannot be appended directly.
            importedAttributesNode = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);
            if (entityManagerTab.SelectSingleNode("attributes") == null)
            {
                entityManagerTab.AppendChild(importedAttributesNode);
            }
            else
            {
                // Any existing attributes child is replaced, not merged.
                entityManagerTab.ReplaceChild(importedAttributesNode, entityManagerTab.SelectSingleNode("attributes"));
            }

            // An existing transaction child on the tab takes precedence over the one in the
            // referenced instance.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                transactionNode = doc.SelectSingleNode("Pattern/instance/transaction");
                if (transactionNode != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
                }
            }
        }

        /// <summary>
        /// Removes from referencedAttributesNode the entries for the level's fixed attributes and
        /// for the main transaction's primary key attributes, changing that node in place.
        /// </summary>
        public void FixDefaultGridAttributes(System.Xml.XmlNode fixedData, System.Xml.XmlNode referencedAttributesNode)
        {
            Transaction mainTransaction;
            XmlNode memberNode;

            // Looks up the main transaction by its plain name first, then with a "T" prefix.
            mainTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
            {
                mainTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            if (fixedData != null)
            {
                foreach (XmlNode fixedAtt in fixedData.SelectNodes("attributes/attribute"))
                {
                    // The fixed attribute's value is compared exactly as stored, with no prefix or
                    // name conversion.
                    memberNode = MemberXmlNode(fixedAtt.Attributes["attribute"].Value, referencedAttributesNode);

                    if (memberNode != null)
                    {
                        referencedAttributesNode.RemoveChild(memberNode);
                    }
                }
            }

            XmlNode attNode;
            foreach (TransactionAttribute att in mainTransaction.Structure.Root.PrimaryKey)
            {
                // Key attributes are matched by the ObjClass.Attribute text, a hyphen and the
                // converted attribute name, the form the attribute entries carry.
                attNode = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + ConvertName(att.Attribute.Name), referencedAttributesNode);
                if (attNode != null)
                {
                    referencedAttributesNode.RemoveChild(attNode);
                }
            }
        }

        /// <summary>
        /// Scans the direct "attribute" children in document order and returns the first whose
        /// "attribute" value equals attName exactly (case-sensitive), or null when none matches; so
        /// each call to a caller removes at most one duplicate.
        /// </summary>
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            foreach (XmlNode attNode in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == attNode.Attributes["attribute"].Value)
                {
                    return attNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns the tab into a reference to a web panel, converts its parameters into arguments,
        /// and registers it as a "userDefined" tab; levelElement is not read.
        /// </summary>
        public void ConvertUserDefinedTab(XmlElement levelElement,
                                          XmlElement entityManagerTab)
        {
            string ObjectDescription;
            string message;

            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // Must precede the next line, which reads the renamed gxobject attribute.
            RenameAttribute(entityManagerTab, "wcname", "gxobject");

            ObjectDescription = ConvertName(entityManagerTab.Attributes["gxobject"].Value.ToString());

            // The web panel is looked up under "H" plus the converted name; when absent, gxobject
            // is switched to the dummy web panel's name and the problem is logged both as a
            // warning and as an instance error.
            if (WebPanel.Get(currentModel, new QualifiedName("H" + ObjectDescription)) == null)
            {
                message = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(message);
                LogInstanceError(entityManagerTab, message);
            }

            ConvertObjectReference(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);
            // The renames go inside-out: renaming "parameters" first would leave the path
            // "parameters/parameter" matching nothing.
            RenameAttribute(entityManagerTab, "parameters/parameter", "name", "value");
            RenameElements(entityManagerTab, "parameters/parameter", "argument");
            RenameElements(entityManagerTab, "parameters", "arguments");

            // An argument that is neither a model attribute nor a variable starting with "&" is
            // treated as an expression; it is kept, and only an instance error is logged.
            foreach (XmlNode arg in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string argumentValue = arg.Attributes["value"].Value;
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argumentValue) == null && !argumentValue.StartsWith("&"))
                {
                    LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
                }
            }

            AddTransactionTab(entityManagerTab, "userDefined");
        }

        /// <summary>
        /// Reports no obsolete objects for any instance, returning a new empty list on each call.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            return new List<KBObjectNameKey>();
        }
    }
}
