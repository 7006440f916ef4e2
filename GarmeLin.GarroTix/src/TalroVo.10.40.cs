/*
 * Converts the tabs of an entity-manager XML instance into a newer tab layout, editing the tab
 * elements in place. Grid tabs get a related transaction, a modes element holding Insert, Update,
 * Delete and Display flags, a description copied from their name, a new name, and the type
 * subWorkWith. Default-grid tabs take their attribute list, pruned of fixed and primary key
 * attributes, from a base instance file on disk. User-defined tabs become web panel references
 * with an arguments list. The methods share the class state currentModel, mainTransactionName,
 * instanceBasePath and oldSettingsFile.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Envelopes;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Helpers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty result means the tab names no transaction, so the branch below falls back
            // to the main transaction.
            string defaultTransaction = GetTabTransactionName(entityManagerTab);
            if (defaultTransaction == "")
            {
                string warningMessage = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, warningMessage);
                defaultTransaction = mainTransactionName;
                // This branch reads the modes element already on the tab and forces all four flags
                // to "False", overwriting any existing values, so a tab without its own
                // transaction allows no mode.
                XmlNode defaultGridModesNode = entityManagerTab.SelectSingleNode("modes");

                //Insert
                if (defaultGridModesNode.Attributes["Insert"] == null)
                {
                    XmlAttribute insertAttribute = defaultGridModesNode.OwnerDocument.CreateAttribute("Insert");
                    defaultGridModesNode.Attributes.Append(insertAttribute);
                }
                // A missing attribute is created first, because setting Value through the indexer
                // needs the attribute to exist.
                defaultGridModesNode.Attributes["Insert"].Value = "False";

                //Update
                if (defaultGridModesNode.Attributes["Update"] == null)
                {
                    XmlAttribute updateAttribute = defaultGridModesNode.OwnerDocument.CreateAttribute("Update");
                    defaultGridModesNode.Attributes.Append(updateAttribute);
                }
                defaultGridModesNode.Attributes["Update"].Value = "False";

                //Delete
                if (defaultGridModesNode.Attributes["Delete"] == null)
                {
                    XmlAttribute deleteAttribute = defaultGridModesNode.OwnerDocument.CreateAttribute("Delete");
                    defaultGridModesNode.Attributes.Append(deleteAttribute);
                }
                defaultGridModesNode.Attributes["Delete"].Value = "False";

                //Display
                if (defaultGridModesNode.Attributes["Display"] == null)
                {
                    XmlAttribute displayAttribute = defaultGridModesNode.OwnerDocument.CreateAttribute("Display");
                    defaultGridModesNode.Attributes.Append(displayAttribute);
                }
                defaultGridModesNode.Attributes["Display"].Value = "False";
            }
            // The transaction is set before the modes are normalized, using either the tab's own
            // name or the fallback.
            SetRelatedTransactionInTab(entityManagerTab, defaultTransaction);

            XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
            // A tab without a modes element gets an empty one, so the flag checks below always
            // have a node to work on.
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }

            //Insert
            if (modesNode.Attributes["Insert"] == null)
            {
                XmlAttribute insertModeAttribute = modesNode.OwnerDocument.CreateAttribute("Insert");
                insertModeAttribute.Value = "False";
                modesNode.Attributes.Append(insertModeAttribute);
            }

            //Update
            if (modesNode.Attributes["Update"] == null)
            {
                XmlAttribute updateModeAttribute = modesNode.OwnerDocument.CreateAttribute("Update");
                updateModeAttribute.Value = "False";
                modesNode.Attributes.Append(updateModeAttribute);
            }

            //Delete
            if (modesNode.Attributes["Delete"] == null)
            {
                XmlAttribute deleteModeAttribute = modesNode.OwnerDocument.CreateAttribute("Delete");
                deleteModeAttribute.Value = "False";
                modesNode.Attributes.Append(deleteModeAttribute);
            }

            //Display
            if (modesNode.Attributes["Display"] == null)
            {
                XmlAttribute displayModeAttribute = modesNode.OwnerDocument.CreateAttribute("Display");
                displayModeAttribute.Value = "False";
                modesNode.Attributes.Append(displayModeAttribute);
            }

            // The description must be copied before the name is rewritten below; otherwise it
            // would receive "<default>" or the "H" name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // The object name from the old settings decides whether this tab is the default grid
            // of its transaction.
            string defaultGridObjectName = TransactionUtility.ObtainTransactionFromDefaultGrid(oldSettingsFile, mainTransactionName, defaultTransaction);
            string wcName = entityManagerTab.Attributes["wcname"].Value;
            if (wcName == defaultGridObjectName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                // Any other tab is named after its web component with an "H" prefix, for example
                // wcname "Orders" gives name "HOrders".
                entityManagerTab.Attributes["name"].Value = "H" + wcName;
            }
            SetTabType(entityManagerTab, "subWorkWith");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument defaultGridInstanceDocument = new XmlDocument();
            // The base instance is loaded from disk as
            // "<instanceBasePath>/<baseinstance>.GarroTix". A missing file or a missing
            // selection node stops the import with an exception.
            string instanceName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

            if (!File.Exists(instanceName))
            {
                throw new ApplicationException("Default Grid instance " + instanceName + "not found");
            }

            defaultGridInstanceDocument.Load(instanceName);
            // The loaded document is converted before the selection lookup, so the attributes
            // copied below are already in converted form.
            ConvertAttributesAndVariables(defaultGridInstanceDocument);
            // The "//" path returns the first selection/attributes element found anywhere in the
            // base instance.
            XmlNode selectionNode = defaultGridInstanceDocument.SelectSingleNode("//selection/attributes");
            if (selectionNode == null)
            {
                throw new ApplicationException("Default Grid instance " + instanceName + " doesn´t have selection node");
            }

            // Fixed and key attributes are removed from the base document's node before it is
            // copied, so the tab receives the pruned list; a level without view/fixedData passes
            // null.
            FixDefaultGridAttributes((XmlNode)levelElement.SelectSingleNode("view/fixedData"), selectionNode);
            // ImportNode makes a deep copy owned by the tab's document, which is required before
            // it can be appended or swapped in.
            XmlNode clonedAttributes = entityManagerTab.OwnerDocument.ImportNode(selectionNode, true);
            if (entityManagerTab.SelectSingleNode("attributes") == null)
            {
                entityManagerTab.AppendChild(clonedAttributes);
            }
            else
            {
                // An existing attributes element is replaced as a whole, not merged with the base
                // list.
                entityManagerTab.ReplaceChild(clonedAttributes, entityManagerTab.SelectSingleNode("attributes"));
            }

            // A transaction already on the tab wins; the base instance's transaction is copied
            // only when the tab has none and the base has one.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                XmlNode defaultTransaction = defaultGridInstanceDocument.SelectSingleNode("Pattern/instance/transaction");
                if (defaultTransaction != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(defaultTransaction, true));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            // The main transaction is looked up by its plain name and then with a "T" prefix; the
            // primary key loop below dereferences tr, so one of these lookups must find it.
            Transaction tr = (Transaction)Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
            if (tr == null)
            {
                tr = (Transaction)Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));
            }
            if (fixedData != null)
            {
                // Each fixed attribute is matched by its attribute value and removed from the
                // selection list; names with no match are skipped.
                foreach (XmlNode n in fixedData.SelectNodes("attributes/attribute"))
                {
                    XmlNode referencedAttribute = MemberXmlNode(n.Attributes["attribute"].Value, referencedAttributesNode);
                    if (referencedAttribute != null)
                    {
                        referencedAttributesNode.RemoveChild(referencedAttribute);
                    }
                }
            }

            foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute a in tr.Structure.Root.PrimaryKey)
            {
                Guid attributeClass = Jalnora.Genexus.Common.ObjClass.Attribute;
                // Key attributes are matched by the key form "<attribute class guid>-<unqualified
                // name>", which is the form the selection list entries must use to be removed.
                XmlNode referencedAttribute = MemberXmlNode(attributeClass.ToString() + "-" + GetUQL(a.Attribute.ToString()), referencedAttributesNode);

                if (referencedAttribute != null)
                {
                    referencedAttributesNode.RemoveChild(referencedAttribute);
                }
            }
        }

        /// <summary>
        /// Searches the attribute node whose attribute value is attName
        /// </summary>
        /// <param name="attName"></param>
        /// <param name="referencedAttributesNode"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            // Only direct children named attribute are searched, and each one must carry an
            // attribute named "attribute"; the first match is returned.
            foreach (XmlNode m in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == m.Attributes["attribute"].Value)
                {
                    return m;
                }
            }
            // No match returns null, which callers check before removing.
            return null;
        }

        /// <summary>
        /// Convert user defined tab of previous version to webpanel reference
        /// </summary>
        /// <param name="levelElement"></param>
        /// <param name="entityManagerTab"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // After the rename, gxobject holds the former web component name, and every later step
            // uses it.
            RenameAttribute(entityManagerTab, "wcname", "gxobject");
            string webPanelName = GetUQL(entityManagerTab.Attributes["gxobject"].Value.ToString());
            // The web panel is looked up with an "H" prefix added to the unqualified name.
            if (WebPanel.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("H" + webPanelName)) == null)
            {
                string warningMessage = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                // When the web panel is missing, the reference is replaced with the dummy object
                // and the problem is reported both to the general log and on the instance.
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
                LogWarning(warningMessage);
                LogInstanceError(entityManagerTab, warningMessage);
            }
            ConvertWebPanelObjectPropertyInV2(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);
            // The parameters must be converted while they still use the old path; the two renames
            // below would change that path.
            ConvertNodesToAttributes(entityManagerTab, "parameters/parameter", "name", "value");
            RenameNodes(entityManagerTab, "parameters/parameter", "argument");
            RenameNodes(entityManagerTab, "parameters", "arguments");
            // Each argument's value attribute must exist here, since it was produced from the
            // parameter's value node.
            foreach (XmlNode arg in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string defaultValue = arg.Attributes["value"].Value;
                // Arguments that name a known attribute are accepted without a message.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, defaultValue) != null)
                {
                    continue;
                }
                // Values containing "&" are also not reported; anything else is logged as an
                // expression that may need an attribute instantiated in the start event.
                if (!defaultValue.Contains("&"))
                {
                    LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", defaultValue));
                }
            }
            SetTabType(entityManagerTab, "userDefined");
        }

        /// <summary>
        /// Always reports no obsolete objects: a new empty list is returned on every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<Jalnora.Architecture.Common.Objects.KBObjectNameKey> GetObsoleteObjects(Jalnora.Packages.Patterns.Objects.PatternInstance instance, Jalnora.Packages.Patterns.Custom.OldInstanceFile instanceFile)
        {
            List<Jalnora.Architecture.Common.Objects.KBObjectNameKey> obsolete = new List<Jalnora.Architecture.Common.Objects.KBObjectNameKey>();
            return obsolete;
        }
    }
}
