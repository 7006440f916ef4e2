/*
 * Converts the tab elements of an old XML pattern instance into the element shapes this importer
 * writes. Grid tabs become "subWorkWith" elements with a transaction, mode flags and a tab name
 * taken from the web component. Default grid tabs pull their attribute list and transaction from a
 * separate instance file, pruned of fixed-data and primary-key attributes. User-defined tabs
 * become "userDefined" elements that point to a web panel and list arguments. All of this relies
 * on inherited state and helpers: mainTransactionName, currentModel, instanceBasePath,
 * oldSettingsFile, _dummyWebPanelObject, logging, and node and attribute renaming.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
	    public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
	    {
	        // An empty result means the tab names no transaction. The instance's main transaction
	        // is used instead, and the existing modes element has all four mode flags overwritten
	        // with "False".
	        string oldTransactionName = GetTabTransactionName(entityManagerTab);
			if (oldTransactionName == ""){
				String argument = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, argument);
				oldTransactionName = mainTransactionName;

	            XmlNode entityModesNode = entityManagerTab.SelectSingleNode("modes");

	            if (entityModesNode.Attributes["Insert"] == null)
	            {
	                XmlAttribute insertAtt = entityModesNode.OwnerDocument.CreateAttribute("Insert");
	                entityModesNode.Attributes.Append(insertAtt);
	            }
	            entityModesNode.Attributes["Insert"].Value = "False";

	            if (entityModesNode.Attributes["Update"] == null)
	            {
	                XmlAttribute updAtt = entityModesNode.OwnerDocument.CreateAttribute("Update");
	                entityModesNode.Attributes.Append(updAtt);
	            }
	            entityModesNode.Attributes["Update"].Value = "False";

	            if (entityModesNode.Attributes["Delete"] == null)
	            {
	                XmlAttribute deleteAtt = entityModesNode.OwnerDocument.CreateAttribute("Delete");
	                entityModesNode.Attributes.Append(deleteAtt);
	            }
	            entityModesNode.Attributes["Delete"].Value = "False";

	            if (entityModesNode.Attributes["Display"] == null)
	            {
	                XmlAttribute displayAtt = entityModesNode.OwnerDocument.CreateAttribute("Display");
	                entityModesNode.Attributes.Append(displayAtt);
	            }
	            entityModesNode.Attributes["Display"].Value = "False";
			}

	        // The transaction is set before the modes are filled in. Outside the fallback branch
	        // above, a modes element is created if absent, and only missing flags are added as
	        // "False", so flags already present keep their values.
	        SetRelatedTransactionInTab(entityManagerTab, oldTransactionName);

	        XmlNode tabModesNode = entityManagerTab.SelectSingleNode("modes");
	        if (tabModesNode == null)
	        {
	            tabModesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
	            entityManagerTab.AppendChild(tabModesNode);
	        }

	        if (tabModesNode.Attributes["Insert"] == null)
	        {
	            XmlAttribute insertAtt = tabModesNode.OwnerDocument.CreateAttribute("Insert");
	            insertAtt.Value = "False";
	            tabModesNode.Attributes.Append(insertAtt);
	        }

	        if (tabModesNode.Attributes["Update"] == null)
	        {
	            XmlAttribute updAtt = tabModesNode.OwnerDocument.CreateAttribute("Update");
	            updAtt.Value = "False";
	            tabModesNode.Attributes.Append(updAtt);
	        }

	        if (tabModesNode.Attributes["Delete"] == null)
	        {
	            XmlAttribute deleteAtt = tabModesNode.OwnerDocument.CreateAttribute("Delete");
	            deleteAtt.Value = "False";
	            tabModesNode.Attributes.Append(deleteAtt);
	        }

	        if (tabModesNode.Attributes["Display"] == null)
	        {
	            XmlAttribute displayAtt = tabModesNode.OwnerDocument.CreateAttribute("Display");
	            displayAtt.Value = "False";
	            tabModesNode.Attributes.Append(displayAtt);
	        }

	        // The description is copied from the name here because the name is overwritten a few
	        // lines below.
	        entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

	        // The tab is named "<default>" when its web component equals the value returned by
	        // IsInstance. Otherwise it becomes "H" plus the component name, for example wcname
	        // "Orders" gives "HOrders".
	        string baseTabName = (string) oldSettingsFile.IsInstance(mainTransactionName, oldTransactionName);
	        string webComponentName = entityManagerTab.Attributes["wcname"].Value;

            if (webComponentName == baseTabName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            }

            // The element is renamed last, after every attribute this method reads or writes has
            // been handled.
            RenameNode(entityManagerTab, "subWorkWith");
	    }

        /// <summary>
        /// Builds the grid instance path from instanceBasePath and the tab's "baseinstance" value
        /// plus ".GarroTix". It throws ApplicationException if that file is missing or has no
        /// selection/attributes node.
        /// </summary>
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument instanceDocument = new XmlDocument();
            string gridInstancePath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

            if (!File.Exists(gridInstancePath))
                throw new ApplicationException("Default Grid instance " + gridInstancePath + "not found");

            instanceDocument.Load(gridInstancePath);

            // The loaded document is converted before its selection attributes are read, so the
            // copied list is already in converted form.
            ConvertAttributesAndVariables(instanceDocument);

            XmlNode selectionAttributesNode = instanceDocument.SelectSingleNode("//selection/attributes");
            if (selectionAttributesNode == null)
                throw new ApplicationException("Default Grid instance " + gridInstancePath + " doesn´t have selection node");

            // Fixed-data and primary-key attributes are removed from the loaded document before
            // the import. The imported copy therefore carries only the pruned list.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionAttributesNode);
            // ImportNode makes a deep copy owned by the tab's document, because the selection node
            // belongs to a different XmlDocument.
            XmlNode importedAttributesNode = entityManagerTab.OwnerDocument.ImportNode(selectionAttributesNode, true);

            // The first existing "attributes" child is replaced, so the tab does not end up with
            // both the old list and the imported one.
            if (entityManagerTab.SelectSingleNode("attributes") != null)
            {
                entityManagerTab.ReplaceChild(importedAttributesNode, entityManagerTab.SelectSingleNode("attributes"));
            }
            else
            {
                entityManagerTab.AppendChild(importedAttributesNode);
            }

            // A transaction is copied from the grid instance only when the tab has none of its
            // own; an existing transaction is kept.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                XmlNode tabTransaction = instanceDocument.SelectSingleNode("Pattern/instance/transaction");
                if (tabTransaction != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(tabTransaction, true));
                }
            }
        }

        /// <summary>
        /// Referenced attributes should be fixed acording to the fixed data node.
        /// </summary>
        /// <param name="fixedData">Fixed data node from user control</param>
        /// <param name="referencedAttributesNode">Attributes node from the grid instance</param>
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Jalnora.Genexus.Common.Objects.Transaction currTransaction = null;

            // Looks up the main transaction by its plain name first, then retries with a "T"
            // prefix.
            currTransaction = (Jalnora.Genexus.Common.Objects.Transaction)Jalnora.Genexus.Common.Objects.Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (currTransaction == null)
                currTransaction = (Jalnora.Genexus.Common.Objects.Transaction)Jalnora.Genexus.Common.Objects.Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

            if (fixedData != null)
            {
                // Each fixed-data attribute removes at most one matching entry, the first one
                // whose "attribute" value is exactly equal.
                foreach (XmlNode attfixedData in fixedData.SelectNodes("attributes/attribute"))
                {
                    XmlNode refAttNode = MemberXmlNode(attfixedData.Attributes["attribute"].Value, referencedAttributesNode);
                    if (refAttNode != null)
                    {
                        referencedAttributesNode.RemoveChild(refAttNode);
                    }
                }
            }

            // Primary-key attributes of the root level are matched by a key built as the attribute
            // object class text, then "-", then the qualified attribute name.
            foreach (TransactionAttribute currentAtt in currTransaction.Structure.Root.PrimaryKey)
            {
                XmlNode refAttNode = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + AttributeNameFullyQualified(currentAtt.Attribute.Name), referencedAttributesNode);
                if (refAttNode != null)
                {
                    referencedAttributesNode.RemoveChild(refAttNode);
                }
            }
        }

        /// <summary>
        /// Scans only the direct "attribute" children in order and returns the first whose
        /// "attribute" value matches exactly and case-sensitively. Returns null if none match.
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

        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            RenameAttribute(entityManagerTab, "wcname", "gxobject");

            // The web panel lookup below uses "H" plus the qualified gxobject name. If no such
            // panel exists, gxobject is replaced with the dummy web panel's name and the problem
            // is logged both globally and on the instance.
            string webpanelIdentifier = AttributeNameFullyQualified(entityManagerTab.Attributes["gxobject"].Value.ToString());

            if (WebPanel.Get(currentModel, new QualifiedName("H" + webpanelIdentifier)) == null)
            {
                string warningMessage = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(warningMessage);
                LogInstanceError(entityManagerTab, warningMessage);
            }

            // The object reference is converted after any dummy substitution, so it points to
            // whichever object gxobject names at that point.
            ConvertObjectReference(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);
            // The child attribute is renamed first, while the path still uses
            // "parameters/parameter". Then the parameter nodes are renamed, and finally the
            // container.
            RenameChildAttribute(entityManagerTab, "parameters/parameter", "name", "value");
            RenameChildNode(entityManagerTab, "parameters/parameter", "argument");
            RenameChildNode(entityManagerTab, "parameters", "arguments");

            // Each argument value that is not a known attribute and contains no "&" is treated as
            // an expression and logged as an instance error. Its value is left unchanged.
            foreach (XmlNode argumentNode in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string value = argumentNode.Attributes["value"].Value;
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, value) == null)
                {
                    if (!value.Contains("&"))
                    {
                        LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
                    }
                }
            }

            RenameNode(entityManagerTab, "userDefined");
        }

        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            // Always returns an empty list, so this converter reports no objects as obsolete.
            return new List<KBObjectNameKey>();
        }
    }
}
