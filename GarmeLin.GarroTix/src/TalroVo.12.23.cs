/*
 * Converts entity-manager tab elements of an old pattern instance into the new tab form, with one
 * method per tab kind: grid tabs become subWorkWith tabs, default grid tabs take their attribute
 * list from a separate base instance file, and user-defined tabs become userDefined web panel
 * references. The conversion methods edit the passed tab element in place. They share fields such
 * as mainTransactionName, currentModel, instanceBasePath and oldSettingsFile. Grid and
 * user-defined conversions copy the tab name into description before the name is changed, and no
 * obsolete objects are reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty name makes the tab fall back to the instance's main transaction and
            // switches all four modes off.
            string transactionName = GetTabTransactionName(entityManagerTab);
            if (transactionName == "")
            {
                LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
                transactionName = mainTransactionName;

                // In this fallback the four modes are forced to False, overwriting any values
                // already present, unlike the later block that only fills in missing ones.
                XmlNode instanceModes = entityManagerTab.SelectSingleNode("modes");
                //Insert
                if (instanceModes.Attributes["Insert"] == null)
                    instanceModes.Attributes.Append(instanceModes.OwnerDocument.CreateAttribute("Insert"));
                instanceModes.Attributes["Insert"].Value = "False";
                //Update
                if (instanceModes.Attributes["Update"] == null)
                    instanceModes.Attributes.Append(instanceModes.OwnerDocument.CreateAttribute("Update"));
                instanceModes.Attributes["Update"].Value = "False";
                //Delete
                if (instanceModes.Attributes["Delete"] == null)
                    instanceModes.Attributes.Append(instanceModes.OwnerDocument.CreateAttribute("Delete"));
                instanceModes.Attributes["Delete"].Value = "False";
                //Display
                if (instanceModes.Attributes["Display"] == null)
                    instanceModes.Attributes.Append(instanceModes.OwnerDocument.CreateAttribute("Display"));
                instanceModes.Attributes["Display"].Value = "False";
            }

            // Runs after the fallback, so the tab is always linked to a transaction name, either
            // its own or the main one.
            SetRelatedTransactionInTab(entityManagerTab, transactionName);

            //Permissions Node
            XmlNode permissions = entityManagerTab.SelectSingleNode("modes");
            // A tab without a modes node gets an empty one, so the defaults below always have
            // somewhere to go.
            if (permissions == null)
            {
                permissions = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(permissions);
            }
            //Insert
            if (permissions.Attributes["Insert"] == null)
            {
                // A missing mode defaults to False, while values already present, including those
                // forced above, are kept.
                XmlAttribute insert = permissions.OwnerDocument.CreateAttribute("Insert");
                insert.Value = "False";
                permissions.Attributes.Append(insert);
            }
            //Update
            if (permissions.Attributes["Update"] == null)
            {
                XmlAttribute update = permissions.OwnerDocument.CreateAttribute("Update");
                update.Value = "False";
                permissions.Attributes.Append(update);
            }
            //Delete
            if (permissions.Attributes["Delete"] == null)
            {
                XmlAttribute delete = permissions.OwnerDocument.CreateAttribute("Delete");
                delete.Value = "False";
                permissions.Attributes.Append(delete);
            }
            //Display
            if (permissions.Attributes["Display"] == null)
            {
                XmlAttribute display = permissions.OwnerDocument.CreateAttribute("Display");
                display.Value = "False";
                permissions.Attributes.Append(display);
            }

            // Description must be read from name here, before name is overwritten a few lines
            // below.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            string defaultWebComponentName = oldSettingsFile.GetSubWorkWithWebComponentName(mainTransactionName, transactionName);
            string webComponentName = entityManagerTab.Attributes["wcname"].Value;
            // For example, a wcname equal to the default sub work-with name becomes "<default>",
            // and any other wcname such as "Orders" becomes "HOrders".
            if (webComponentName == defaultWebComponentName)
                entityManagerTab.Attributes["name"].Value = "<default>";
            else
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            SetTabType(entityManagerTab, "subWorkWith");
        }

        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            // The base instance is loaded into its own document, separate from the one that owns
            // the tab.
            var xmlAux = new XmlDocument();
            // For example, baseinstance "Customer" resolves to instanceBasePath +
            // "Customer.GarroTix".
            string defaultTabInstancePath = instanceBasePath + entityManagerTab.Attributes["baseinstance"].Value + ".GarroTix";
            // A missing base instance file stops the conversion with an exception instead of
            // producing a tab without attributes.
            if (File.Exists(defaultTabInstancePath))
                xmlAux.Load(defaultTabInstancePath);
            else
                throw new ApplicationException("Default Grid instance " + defaultTabInstancePath + "not found");
            // Conversion runs on the loaded base instance before its selection attributes are
            // read, reordered and copied.
            ConvertAttributesAndVariables(xmlAux);
            var referencedAttributesNode = xmlAux.SelectSingleNode("//selection/attributes");
            if (referencedAttributesNode == null)
                throw new ApplicationException("Default Grid instance " + defaultTabInstancePath + " doesn´t have selection node");
            // The reordering happens inside the base instance document, so the copy imported below
            // already carries the new order.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);

            // ImportNode is needed because the node belongs to the base instance document, and a
            // node from another document cannot be appended directly.
            XmlNode attributesNode = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);
            // Any existing attributes child is replaced rather than duplicated.
            if (entityManagerTab.SelectSingleNode("attributes") == null)
                entityManagerTab.AppendChild(attributesNode);
            else
                entityManagerTab.ReplaceChild(attributesNode, entityManagerTab.SelectSingleNode("attributes"));

            // A transaction already on the tab is kept, and otherwise one is copied from the base
            // instance when it has one.
            var transactionElement = entityManagerTab.SelectSingleNode("transaction");
            if (transactionElement == null)
            {
                transactionElement = xmlAux.SelectSingleNode("Pattern/instance/transaction");
                if (transactionElement != null)
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionElement, true));
            }
        }

        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            // If the plain name is not found, the lookup is retried with a "T" prefix on the main
            // transaction name.
            Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (transaction == null)
                transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

            if (fixedData != null)
            {
                // AppendChild on a node that is already a child moves it to the end, so matching
                // attributes are moved after the rest, in fixedData order.
                foreach (XmlNode att in fixedData.SelectNodes("attributes/attribute"))
                {
                    XmlNode n = MemberXmlNode(att.Attributes["attribute"].Value, referencedAttributesNode);
                    if (n != null)
                        referencedAttributesNode.AppendChild(n);
                }
            }
            // Primary key attributes are then moved last. An attribute that is both fixed and part
            // of the key ends up in the key position.
            foreach (TransactionAttribute att in ((TransactionLevel)transaction.Structure.Root).PrimaryKey)
            {
                // The lookup key joins the attribute class text, a hyphen and the qualified nested
                // attribute name.
                XmlNode n = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + GetQualifiedNestedName(att.Attribute.ToString()), referencedAttributesNode);
                if (n != null)
                    referencedAttributesNode.AppendChild(n);
            }
        }

        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            // Ordinal, case-sensitive comparison that returns the first match, or null when no
            // attribute child matches.
            foreach (XmlNode n in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (String.Equals(attName, n.Attributes["attribute"].Value))
                {
                    return n;
                }
            }
            return null;
        }

        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            // Same order as for grid tabs: description is copied from name before the tab is
            // converted further.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            CopyAttribute(entityManagerTab, "wcname", "gxobject");
            string webPanelName = GetQualifiedNestedName(entityManagerTab.Attributes["gxobject"].Value);
            // The existence check uses the "H" prefix plus the qualified name, matching the naming
            // used for grid tabs.
            if (WebPanel.Get(currentModel, new QualifiedName("H" + webPanelName)) == null)
            {
                var message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value);
                //set dummy object to avoid import errors
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
                // The problem is reported both as a general warning and as an error on this
                // instance.
                LogWarning(message);
                LogInstanceError(entityManagerTab, message);
            }
            ConvertTypeAndInstanceAttribute(entityManagerTab, "gxobject", ObjClass.WebPanel);
            UpdateMappingsTable(entityManagerTab, "parameters/parameter", "name", "value");
            GuidErrorsMappingAttribute(entityManagerTab, "parameters/parameter", "argument");
            GuidErrorsMappingAttribute(entityManagerTab, "parameters", "arguments");
            // Each argument value that is not a model attribute and contains no "&" is logged as
            // an expression error, while values containing "&" are skipped.
            foreach (XmlNode argumenttToValidate in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string attName = argumenttToValidate.Attributes["value"].Value;
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attName) == null)
                {
                    if (!attName.Contains("&"))//Not Expresions
                        LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", attName));
                }
            }
            SetTabType(entityManagerTab, "userDefined");
        }

        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            // Always returns an empty list, so this conversion marks no objects as obsolete.
            return new List<KBObjectNameKey>();
        }
    }
}
