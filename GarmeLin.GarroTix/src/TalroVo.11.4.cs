/*
 * Converts the tab definitions of an imported pattern instance XML into the form the new pattern
 * expects, editing the tab elements in place. Grid tabs get a resolved related transaction, a
 * modes element and a name derived from the stored web component name. Default grid tabs take
 * their attribute list from a separate stored instance file, pruned of fixed-data and primary-key
 * attributes. User-defined tabs are pointed at a web panel object and their parameters become
 * arguments. Transaction names missing from the current model get a "T" prefix, and web panels are
 * looked up with an "H" prefix. Most problems go to the instance log; a missing default grid
 * instance file or selection node throws instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Import helper for tab conversions; it reads inherited state such as currentModel,
    /// mainTransactionName, mainTransactionInKBName and oldSettingsFile, so that state must be
    /// ready before any conversion here runs.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string tabTransactionName;
            XmlNode newTab;
            string oldInstancePath, newWCName, oldMessage;
            XmlNode oldModeNode;
            XmlAttribute insertMode, updateMode, deleteMode, displayMode;
            XmlAttribute insertModeNew, updateModeNew, deleteModeNew, displayModeNew;
            // An empty name means the tab has no transaction node, and the else branch then falls
            // back to the main transaction.
            tabTransactionName = GetTabTransactionName(entityManagerTab);
            if (tabTransactionName != "")
            {
                tabTransactionName = GetTransactionNameInKB(tabTransactionName);
            }
            else
            {
                // The message uses the tab's original name and wcname attributes, before the name
                // attribute is rewritten further down.
                oldMessage = $"View  {entityManagerNode.Attributes["name"].Value} Tab Code: {entityManagerTab.Attributes["name"].Value} ObjectName: {entityManagerTab.Attributes["wcname"].Value},  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, oldMessage);
                tabTransactionName = mainTransactionInKBName;

                // Reset modes of the tab
                oldModeNode = entityManagerTab.SelectSingleNode("modes");
                // Each of the four modes is created if absent and then forced to "False", so a tab
                // that falls back to the main transaction starts with every mode off.
                if (oldModeNode.Attributes["Insert"] == null)
                {
                    insertMode = oldModeNode.OwnerDocument.CreateAttribute("Insert");
                    oldModeNode.Attributes.Append(insertMode);
                }
                oldModeNode.Attributes["Insert"].Value = "False";
                if (oldModeNode.Attributes["Update"] == null)
                {
                    updateMode = oldModeNode.OwnerDocument.CreateAttribute("Update");
                    oldModeNode.Attributes.Append(updateMode);
                }
                oldModeNode.Attributes["Update"].Value = "False";
                if (oldModeNode.Attributes["Delete"] == null)
                {
                    deleteMode = oldModeNode.OwnerDocument.CreateAttribute("Delete");
                    oldModeNode.Attributes.Append(deleteMode);
                }
                oldModeNode.Attributes["Delete"].Value = "False";
                if (oldModeNode.Attributes["Display"] == null)
                {
                    displayMode = oldModeNode.OwnerDocument.CreateAttribute("Display");
                    oldModeNode.Attributes.Append(displayMode);
                }
                oldModeNode.Attributes["Display"].Value = "False";
            }
            SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

            // Create modes node
            newTab = entityManagerTab.SelectSingleNode("modes");
            // When the tab has no modes element, an empty one is appended so the following steps
            // have a node to work on.
            if (newTab == null)
            {
                newTab = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(newTab);
            }
            if (newTab.SelectNodes("Insert") == null)
            {
                insertModeNew = newTab.OwnerDocument.CreateAttribute("Insert");
                insertModeNew.Value = "False";
                newTab.Attributes.Append(insertModeNew);
            }
            if (newTab.SelectNodes("Update") == null)
            {
                updateModeNew = newTab.OwnerDocument.CreateAttribute("Update");
                updateModeNew.Value = "False";
                newTab.Attributes.Append(updateModeNew);
            }
            if (newTab.SelectNodes("Delete") == null)
            {
                deleteModeNew = newTab.OwnerDocument.CreateAttribute("Delete");
                deleteModeNew.Value = "False";
                newTab.Attributes.Append(deleteModeNew);
            }
            if (newTab.SelectNodes("Display") == null)
            {
                displayModeNew = newTab.OwnerDocument.CreateAttribute("Display");
                displayModeNew.Value = "False";
                newTab.Attributes.Append(displayModeNew);
            }
            // Description takes the tab's name before name is overwritten below, so the original
            // tab code survives in description.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // If the stored web component for this transaction is "OrderTab" and wcname is
            // "OrderGrid", name becomes "HOrderGrid"; if both are equal, name becomes "<default>".
            oldInstancePath = oldSettingsFile.GetTabWebComponentName(mainTransactionName, tabTransactionName);
            newWCName = entityManagerTab.Attributes["wcname"].Value;
            if (newWCName != oldInstancePath)
                entityManagerTab.Attributes["name"].Value = "H" + newWCName;
            else
                entityManagerTab.Attributes["name"].Value = "<default>";

            // Convert the subWorkWith
            ConvertChildNodes(entityManagerTab, "subWorkWith");
        }

        /// <summary>
        /// Returns the name unchanged when a transaction with it exists in currentModel, otherwise
        /// the name with a "T" prefix, so "Customer" becomes "TCustomer"; the prefixed name is not
        /// looked up itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTransactionNameInKB(string relatedTransactionName)
        {
            if (Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(relatedTransactionName)) == null)
            {
                relatedTransactionName = "T" + relatedTransactionName;
            }
            return relatedTransactionName;
        }

        /// <summary>
        /// Replaces the tab's attributes element with the selection attributes of the stored
        /// default grid instance, and copies that instance's transaction when the tab has none;
        /// levelElement supplies only the view's fixed data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {

            // Convert Attributes
            XmlDocument tmpDoc;
            string instanceName;
            XmlNode newAttNode, oldAttNode, definitionNode;
            tmpDoc = new XmlDocument();
            // The stored instance file is located as base path + baseinstance +
            // ".GarroTix"; a missing file stops the import with an exception.
            instanceName = instanceBasePath + entityManagerTab.Attributes["baseinstance"].Value + ".GarroTix";
            if (!File.Exists(instanceName))
            {
                throw new ApplicationException("Default Grid instance " + instanceName + " not found");
            }
            tmpDoc.Load(instanceName);
            // The loaded file goes through ConvertAttributesAndVariables before any node is read
            // or copied from it.
            ConvertAttributesAndVariables(tmpDoc);
            oldAttNode = tmpDoc.SelectSingleNode("//selection/attributes");
            if (oldAttNode == null)
            {
                throw new ApplicationException("Default Grid instance " + instanceName + " doesn´t have selection node");
            }
            // Fixed values
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), oldAttNode);
            // ImportNode makes a deep copy owned by the tab's document; a node belonging to tmpDoc
            // cannot be appended there directly.
            newAttNode = entityManagerTab.OwnerDocument.ImportNode(oldAttNode, true);
            // Referenced attributes
            if (entityManagerTab.SelectSingleNode("attributes") == null)
                entityManagerTab.AppendChild(newAttNode);
            else
                entityManagerTab.ReplaceChild(newAttNode, entityManagerTab.SelectSingleNode("attributes"));
            // Take transaction from instance file
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                // The path is absolute from the Pattern root; if the instance file has no such
                // node, the tab stays without a transaction element.
                definitionNode = tmpDoc.SelectSingleNode("Pattern/instance/transaction");
                if (definitionNode != null)
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(definitionNode, true));
            }


        }

        /// <summary>
        /// Removes from the referenced attributes each entry that is fixed data or part of the main
        /// transaction's primary key. With fixed attribute "CountryId" and key attribute
        /// CustomerId, entries whose attribute value is "CountryId", or the attribute class name
        /// plus "-" plus CustomerId's short name, are dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Transaction trn;
            // The main transaction is looked up as named, then with a "T" prefix, the same rule
            // GetTransactionNameInKB uses.
            trn = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
            if (trn == null)
            {
                trn = Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));
            }
            
            XmlNode tmpReferencedAtt;
            XmlNode tmpAtt;
            // Without fixed data, only the primary key entries are removed.
            if (fixedData != null)
            {
                foreach (XmlNode tmpAttNode in fixedData.SelectNodes("attributes/attribute"))
                {
                    // Only the first matching entry per name is removed, since MemberXmlNode stops
                    // at the first match.
                    tmpReferencedAtt = MemberXmlNode(tmpAttNode.Attributes["attribute"].Value, referencedAttributesNode);
                    if (tmpReferencedAtt != null)
                    {
                        referencedAttributesNode.RemoveChild(tmpReferencedAtt);
                    }
                }
            }

            // Key entries are matched by object-class name, a hyphen and the short attribute name,
            // a different form from the plain fixed-data names above.
            foreach (TransactionAttribute tmpTrnKeyAtt in trn.Structure.Root.PrimaryKey)
            {
                tmpAtt = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + GetShortName(tmpTrnKeyAtt.Attribute.Name), referencedAttributesNode);
                if (tmpAtt != null)
                {
                    referencedAttributesNode.RemoveChild(tmpAtt);
                }
            }

        }

        /// <summary>
        /// Scans only direct attribute children in document order and returns the first whose
        /// attribute value equals attName exactly, case included, or null when none match; each
        /// child is expected to carry an attribute attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            XmlNode retValue = null;

            foreach (XmlNode tmpAtt in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == tmpAtt.Attributes["attribute"].Value)
                {
                    retValue = tmpAtt;
                    break;
                };
            }
            return retValue;
        }

        /// <summary>
        /// Turns a user-defined tab into one that points at a web panel object and passes arguments
        /// to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            ConvertProperty(entityManagerTab, "wcname", "gxobject");
            // In this case the user defined WebComponent is set to dummyWebPanelObject
            string wcName = null;
            wcName = GetShortName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            // The lookup adds "H" to the short name, so gxobject "Orders" passes only if web panel
            // "HOrders" exists.
            if ((WebPanel.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("H" + wcName)) == null))
            {
                string message;
                // The message is formatted before gxobject is overwritten, so it names the missing
                // panel rather than the dummy object.
                message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(message);
                LogInstanceError(entityManagerTab, message);
            }
            ConvertObjectProperty(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);
            ConvertChildNodes(entityManagerTab, "parameters/parameter", "name", "value");
            // Children are renamed before their parent; once the parent is named arguments, the
            // path parameters/parameter would match nothing.
            RenameNode(entityManagerTab, "parameters/parameter", "argument");
            RenameNode(entityManagerTab, "parameters", "arguments");

            // Validate parameters exist and are attributes

            foreach (XmlNode tmpParm in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string tmpArgument = tmpParm.Attributes["value"].Value;
                // A value that is not a known attribute and contains no "&" is reported as an
                // expression; values containing "&" pass without a message.
                if ((Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, tmpArgument) == null))
                {
                    if (!tmpArgument.Contains("&"))
                    {
                        LogInstanceError(entityManagerTab, $"Argument {tmpArgument} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table");
                    }
                }
            }
            ConvertChildNodes(entityManagerTab, "userDefined");
        }

        /// <summary>
        /// Always returns a new empty list, so no objects are reported obsolete for any instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Collections.Generic.IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            return new System.Collections.Generic.List<KBObjectNameKey>();
        }
    }
}
