/*
 * Converts tab elements of an entity manager instance XML into the tab form this import writes,
 * editing each tab element in place. Grid tabs resolve a transaction, default their four modes to
 * False, get a rewritten name and the subWorkWith type. Default grid tabs take their attribute
 * list from a base instance file, minus fixed-data and primary key attributes of the main
 * transaction. User defined tabs point at an existing web panel, or a dummy one, and their
 * parameters become arguments. The methods share mainTransactionName, currentModel,
 * instanceBasePath and oldSettingsFile from the rest of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Artech.Common.Helpers.XmlHelpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.API;
using System.Runtime.CompilerServices;
using GarmeLin.K2B.Common;
using Artech.Common.Util;
using Artech.Packages.Patterns.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Common;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        #region Grid

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string transactionName, relatedTransactionName, webComponentName, warningMessage;
            XmlNode modesNode, tabModesNode;
            XmlAttribute modeAttribute;

            transactionName = GetTabTransactionName(entityManagerTab);
            // An empty name means the tab lacks a transaction node; the tab then falls back to the
            // instance main transaction with all four modes forced off.
            if (transactionName == "")
            {
                warningMessage = $"View  {entityManagerNode.Attributes["name"].Value} Tab Code: {entityManagerTab.Attributes["name"].Value} ObjectName: {entityManagerTab.Attributes["wcname"].Value},  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, warningMessage);
                transactionName = mainTransactionName;

                // The modes element is expected here; each mode attribute is created if absent and
                // set to False even when it already held True.
                tabModesNode = entityManagerTab.SelectSingleNode("modes");
                if (tabModesNode.Attributes["Insert"] == null)
                {
                    modeAttribute = tabModesNode.OwnerDocument.CreateAttribute("Insert");
                    tabModesNode.Attributes.Append(modeAttribute);
                }
                tabModesNode.Attributes["Insert"].Value = "False";
                if (tabModesNode.Attributes["Update"] == null)
                {
                    modeAttribute = tabModesNode.OwnerDocument.CreateAttribute("Update");
                    tabModesNode.Attributes.Append(modeAttribute);
                }
                tabModesNode.Attributes["Update"].Value = "False";
                if (tabModesNode.Attributes["Delete"] == null)
                {
                    modeAttribute = tabModesNode.OwnerDocument.CreateAttribute("Delete");
                    tabModesNode.Attributes.Append(modeAttribute);
                }
                tabModesNode.Attributes["Delete"].Value = "False";
                if (tabModesNode.Attributes["Display"] == null)
                {
                    modeAttribute = tabModesNode.OwnerDocument.CreateAttribute("Display");
                    tabModesNode.Attributes.Append(modeAttribute);
                }
                tabModesNode.Attributes["Display"].Value = "False";
            }

            // Receives the resolved name, which is either the tab's own transaction or the main
            // transaction from the fallback above.
            SetRelatedTransactionInTab(entityManagerTab, transactionName);

            // Unlike the fallback, this pass keeps existing values and only adds missing
            // attributes as False, creating modes if absent; a tab with Insert=True and no Delete
            // ends with Insert=True, Delete=False.
            modesNode = entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }
            if (modesNode.Attributes["Insert"] == null)
            {
                modeAttribute = modesNode.OwnerDocument.CreateAttribute("Insert");
                modeAttribute.Value = "False";
                modesNode.Attributes.Append(modeAttribute);
            }
            if (modesNode.Attributes["Update"] == null)
            {
                modeAttribute = modesNode.OwnerDocument.CreateAttribute("Update");
                modeAttribute.Value = "False";
                modesNode.Attributes.Append(modeAttribute);
            }
            if (modesNode.Attributes["Delete"] == null)
            {
                modeAttribute = modesNode.OwnerDocument.CreateAttribute("Delete");
                modeAttribute.Value = "False";
                modesNode.Attributes.Append(modeAttribute);
            }
            if (modesNode.Attributes["Display"] == null)
            {
                modeAttribute = modesNode.OwnerDocument.CreateAttribute("Display");
                modeAttribute.Value = "False";
                modesNode.Attributes.Append(modeAttribute);
            }

            // Copied before name is rewritten below, so description keeps the tab's original name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // If the related transaction read from oldSettingsFile is X and wcname is X, the tab
            // becomes <default>; if wcname is Y, its name becomes HY.
            relatedTransactionName = GetRelatedTransactionInTab(oldSettingsFile, mainTransactionName, transactionName);
            webComponentName = entityManagerTab.Attributes["wcname"].Value;
            if (webComponentName == relatedTransactionName)
                entityManagerTab.Attributes["name"].Value = "<default>";
            else
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;

            // Set last, after the name and modes are settled.
            SetTabType(entityManagerTab, "subWorkWith");
        }

        /// <summary>
        /// Copies the selection attribute list of the referenced base instance into the tab,
        /// replacing any attribute list the tab already has. The reference file is
        /// "&lt;baseinstance&gt;.GarroTix" under instanceBasePath. A missing file, or a
        /// file without a selection/attributes node, aborts with ApplicationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument instanceReferenceDocument;
            XmlNode attributesNode, importedAttributesNode, instanceMainTransactionNode;
            string instanceFile;

            instanceReferenceDocument = new XmlDocument();
            // The tab must carry a baseinstance attribute; the .GarroTix extension is appended
            // after Path.Combine joins it under instanceBasePath.
            instanceFile = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
            if (!File.Exists(instanceFile))
                throw new ApplicationException($"Default Grid instance {instanceFile}not found");

            instanceReferenceDocument.Load(instanceFile);
            // Runs on the whole loaded document before the lookup, so the attribute list read next
            // is already converted.
            ConvertAttributesAndVariables(instanceReferenceDocument);
            attributesNode = instanceReferenceDocument.SelectSingleNode("//selection/attributes");
            if (attributesNode == null)
                throw new ApplicationException($"Default Grid instance {instanceFile} doesn´t have selection node");

            // Trims the reference list before it is imported; when the level has no
            // view/fixedData, only primary key entries are removed.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), attributesNode);
            // ImportNode makes a deep copy owned by the tab's document, which is needed before it
            // can be appended there; the loaded file on disk is not changed.
            importedAttributesNode = entityManagerTab.OwnerDocument.ImportNode(attributesNode, true);
            if (entityManagerTab.SelectSingleNode("attributes") == null)
                entityManagerTab.AppendChild(importedAttributesNode);
            else
                entityManagerTab.ReplaceChild(importedAttributesNode, entityManagerTab.SelectSingleNode("attributes"));

            // A transaction already on the tab wins; the base instance's transaction is copied
            // only when the tab has none and the file has one.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                instanceMainTransactionNode = instanceReferenceDocument.SelectSingleNode("Pattern/instance/transaction");
                if (instanceMainTransactionNode != null)
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceMainTransactionNode, true));
            }
        }

        /// <summary>
        /// Linear search over the direct attribute children, comparing each one's attribute value
        /// exactly; returns the first match, or null when none matches.
        /// </summary>
        private XmlNode MemberXmlNode(string attributeName, XmlNode referencedAttributesNode)
        {
            XmlNode result = null;
            foreach (XmlNode attribute in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attributeName == attribute.Attributes["attribute"].Value)
                {
                    result = attribute;
                    break;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Transaction mainTransaction;
            XmlNode attributeReference;

            // Looks the name up as given, then with a T prefix, so MainTx falls back to TMainTx;
            // the loop over the primary key below needs one of them to resolve.
            mainTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
                mainTransaction = Transaction.Get(currentModel, new QualifiedName($"T{mainTransactionName}"));
            // Each fixed-data attribute removes at most its first exact match from the reference
            // list; names not found are ignored.
            if (fixedData != null)
                foreach (XmlNode attribute in fixedData.SelectNodes("attributes/attribute"))
                {
                    attributeReference = MemberXmlNode(attribute.Attributes["attribute"].Value, referencedAttributesNode);
                    if (attributeReference != null)
                        referencedAttributesNode.RemoveChild(attributeReference);
                }
            // Primary key entries are matched by the ObjClass.Attribute text, a hyphen and the
            // short attribute name, so only entries stored in that form are removed.
            foreach (TransactionAttribute attribute in mainTransaction.Structure.Root.PrimaryKey)
            {
                attributeReference = MemberXmlNode($"{ObjClass.Attribute.ToString()}-{GetShortAttributeName(attribute.Name.ToString())}", referencedAttributesNode);
                if (attributeReference != null)
                    referencedAttributesNode.RemoveChild(attributeReference);
            }
        }

        #endregion

        #region User Defined

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            string webComponentObjectName;
            string errorMessage;
            string argumentValue;

            // Copied before gxobject handling so description holds the tab name as given.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // The web component reference moves from wcname to gxobject; later steps read only
            // gxobject.
            ReplaceAttribute(entityManagerTab, "wcname", "gxobject");

            webComponentObjectName = GetShortAttributeName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            // The panel is looked up with an H prefix on the short name, so gxobject Orders is
            // checked as HOrders.
            if (WebPanel.Get(currentModel, new QualifiedName($"H{webComponentObjectName}")) == null)
            {
                errorMessage = $"User defined webpanel {entityManagerTab.Attributes["gxobject"].Value} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property";
                // A missing panel is replaced by the dummy object, and both a warning and an
                // instance error are logged so the tab still converts.
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
                LogWarning(errorMessage);
                LogInstanceError(entityManagerTab, errorMessage);
            }
            // Runs on gxobject after it may have been replaced by the dummy object.
            SetWebComponentNameValue(entityManagerTab, "gxobject", ObjClass.WebPanel);

            // Each parameter's name attribute becomes value, which the argument loop below reads.
            ReplaceAttribute(entityManagerTab, "parameters/parameter", "name", "value");
            SetArgumentsType(entityManagerTab, "parameters/parameter", "argument");
            // The child path is handled first, while its parent is still parameters; the loop
            // below reads arguments/argument.
            SetArgumentsType(entityManagerTab, "parameters", "arguments");

            // Each argument must have a value attribute; values that resolve to a model attribute
            // need no check.
            foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
            {
                argumentValue = argument.Attributes["value"].Value;
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argumentValue) == null)
                {
                    // A value containing & is taken as a variable and not logged; any other
                    // unresolved value is logged as an expression.
                    if (!argumentValue.Contains("&"))
                        LogInstanceError(entityManagerTab, $"Argument {argumentValue} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table");
                }
            }

            // Set last, after gxobject and the arguments are converted.
            SetTabType(entityManagerTab, "userDefined");
        }

        #endregion

        /// <summary>
        /// Returns an empty list, so the import reports no obsolete objects for any instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            return new List<KBObjectNameKey>();
        }

    }
}
