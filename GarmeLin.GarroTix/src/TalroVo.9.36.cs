/*
 * Converts the tab elements of an XML pattern instance into the new format by editing the
 * XmlElement nodes in place. Grid tabs get a related transaction, default "modes" attributes, a
 * description copied from the name, and a new name that depends on the old settings file's default
 * object name. When a grid tab has no transaction, the main transaction is used with all modes set
 * to "False" and a warning is logged. Default grid tabs load a separate base instance file, drop
 * fixed-data and primary-key attributes from its selection, and copy the rest into the tab.
 * User-defined tabs map their web panel reference and parameters to arguments, logging errors for
 * unknown panels and expression arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

using Artech.Common;
using Artech.Architecture.Common.Objects;
using System.Xml;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Packages.Patterns.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;


namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
    {
        #region Grid conversions

        /// <summary>
        /// The order of steps matters here. The transaction is resolved and set before the modes
        /// are filled in. "description" is also copied from "name" before "name" is overwritten, so
        /// the description keeps the original tab name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty string from GetTabTransactionName means the tab has no transaction node.
            string transactionNameTab = GetTabTransactionName(entityManagerTab);
            if (transactionNameTab == "")
            {
                string message = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, message);
                // The fallback to the main transaction comes with all four modes forced to
                // "False", so the substituted tab is left with no mode enabled.
                transactionNameTab = mainTransactionName;
                XmlNode tabModes = entityManagerTab.SelectSingleNode("modes");
                if (tabModes.Attributes["Insert"] == null)
                {
                    tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute("Insert"));
                }
                tabModes.Attributes["Insert"].Value = "False";
                if (tabModes.Attributes["Update"] == null)
                {
                    tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute("Update"));
                }
                tabModes.Attributes["Update"].Value = "False";
                if (tabModes.Attributes["Delete"] == null)
                {
                    tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute("Delete"));
                }
                tabModes.Attributes["Delete"].Value = "False";
                if (tabModes.Attributes["Display"] == null)
                {
                    tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute("Display"));
                }
                tabModes.Attributes["Display"].Value = "False";
            }
            SetRelatedTransactionInTab(entityManagerTab, transactionNameTab);

            XmlNode modes = entityManagerTab.SelectSingleNode("modes");
            // A missing modes element is created. Missing mode attributes default to "False",
            // while existing values, including those forced above, are kept.
            if (modes == null)
            {
                modes = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modes);
            }
            if (modes.Attributes["Insert"] == null)
            {
                XmlAttribute insertAtt = modes.OwnerDocument.CreateAttribute("Insert");
                insertAtt.Value = "False";
                modes.Attributes.Append(insertAtt);
            }
            if (modes.Attributes["Update"] == null)
            {
                XmlAttribute updateAtt = modes.OwnerDocument.CreateAttribute("Update");
                updateAtt.Value = "False";
                modes.Attributes.Append(updateAtt);
            }
            if (modes.Attributes["Delete"] == null)
            {
                XmlAttribute deleteAtt = modes.OwnerDocument.CreateAttribute("Delete");
                deleteAtt.Value = "False";
                modes.Attributes.Append(deleteAtt);
            }
            if (modes.Attributes["Display"] == null)
            {
                XmlAttribute displayAtt = modes.OwnerDocument.CreateAttribute("Display");
                displayAtt.Value = "False";
                modes.Attributes.Append(displayAtt);
            }

            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // The default name is looked up for the pair of main and tab transaction. A matching
            // wcname turns the name into the literal "<default>". Any other value is prefixed with
            // "H", so wcname "OrderLines" becomes "HOrderLines".
            string defaultObjectName = oldSettingsFile.GetDefaultTabObjectName(mainTransactionName, transactionNameTab);
            string gxObjectName = entityManagerTab.Attributes["wcname"].Value;
            if (gxObjectName == defaultObjectName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + gxObjectName;
            }
            // The element is renamed only after all of its attributes have been read and
            // rewritten.
            RenameElement(entityManagerTab, "subWorkWith");

        }

        /// <summary>
        /// Loads the base instance named by the tab's "baseinstance" attribute and removes
        /// fixed-level and primary-key entries from its selection attributes. It then puts the
        /// remaining entries into the tab as its "attributes" child, replacing any existing one. A
        /// missing file or a missing selection node throws ApplicationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument default_grid_instance = new XmlDocument();
            // The base instance file is looked up by name under instanceBasePath with the
            // ".GarroTix" extension, e.g. "Customer" becomes
            // "<base>\Customer.GarroTix".
            string instObjectName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
            if (!File.Exists(instObjectName))
            {
                throw new ApplicationException("Default Grid instance " + instObjectName + "not found");
            }
            default_grid_instance.Load(instObjectName);
            // The loaded document is converted before its selection attributes are read and copied
            // into the tab.
            ConvertAttributesAndVariables(default_grid_instance);

            XmlNode referencedAttributesNode = default_grid_instance.SelectSingleNode("//selection/attributes");
            if (referencedAttributesNode == null)
            {
                throw new ApplicationException("Default Grid instance " + instObjectName + " doesn´t have selection node");
            }
            else
            {
                // When the level has no view/fixedData, null is passed, and only primary-key
                // attributes are then removed.
                FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);
            }

            // ImportNode makes a deep copy owned by the tab's document. A node from another
            // XmlDocument cannot be appended directly.
            XmlNode selectionArguments = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);
            if (entityManagerTab.SelectSingleNode("attributes") == null)
            {
                entityManagerTab.AppendChild(selectionArguments);
            }
            else
            {
                entityManagerTab.ReplaceChild(selectionArguments, entityManagerTab.SelectSingleNode("attributes"));
            }

            // If the tab doesn't contain a transaction node, the default grid instance transaction node is added
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                XmlNode transactionNode = default_grid_instance.SelectSingleNode("Pattern/instance/transaction");
                if (transactionNode != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
                }
            }

        }

        /// <summary>
        /// Removes entries from referencedAttributesNode in place: first every attribute fixed at
        /// this level, then every primary-key attribute of the main transaction's root level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Transaction trn;
            XmlNode referencedAttribute;

            // The transaction is looked up by the main name first, then with a "T" prefix.
            trn = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (trn == null)
            {
                trn = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }
            if (fixedData != null)
            {
                foreach (XmlNode fixedAttribute in fixedData.SelectNodes("attributes/attribute"))
                {
                    // Fixed attributes are matched by their "attribute" value as it stands.
                    // Primary-key attributes are matched by the key built at 182, e.g.
                    // "Attribute-CustomerId" when the normalized name is CustomerId.
                    referencedAttribute = MemberXmlNode(fixedAttribute.Attributes["attribute"].Value, referencedAttributesNode);
                    if (referencedAttribute == null)
                    {
                        continue;
                    }
                    else
                    {
                        // Removing here does not disturb the loop, which walks fixedData's nodes
                        // rather than the children being removed.
                        referencedAttributesNode.RemoveChild(referencedAttribute);
                    }
                }
            }
            foreach (TransactionAttribute att in trn.Structure.Root.PrimaryKey)
            {
                referencedAttribute = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + NormalizeObjectName(att.Attribute.Name), referencedAttributesNode);
                if (referencedAttribute == null)
                {
                    continue;
                }
                else
                {
                    referencedAttributesNode.RemoveChild(referencedAttribute);
                }
            }

        }

        /// <summary>
        /// Scans only the direct "attribute" children and returns the first whose "attribute" value
        /// equals attName exactly (ordinal, case-sensitive), or null if none does. With duplicate
        /// entries, each removal in the caller takes out only the first one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Xml.XmlNode MemberXmlNode(string attName, System.Xml.XmlNode referencedAttributesNode)
        {

            foreach (System.Xml.XmlNode node in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == node.Attributes["attribute"].Value)
                {
                    return node;
                }
            }
            return null;
        }
        #endregion


        #region User defined tab

        /// <summary>
        /// Copies the name into the description and renames wcname to gxobject. It checks that a
        /// web panel named "H" plus the normalized object name exists. If not, gxobject points to
        /// the dummy web panel and the problem is logged both as a warning and as an instance
        /// error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            RenameAttribute(entityManagerTab, "wcname", "gxobject");

            string objectName = NormalizeObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            if (WebPanel.Get(currentModel, new QualifiedName("H" + objectName)) == null)
            {
                string message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(message);
                LogInstanceError(entityManagerTab, message);
            }
            ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
            // The three steps run in this order: parameter children become attributes, then each
            // parameter is renamed to argument, then the container becomes arguments. This is why
            // the loop below selects "arguments/argument".
            ConvertChildElementsToAttributes(entityManagerTab, "parameters/parameter", "name", "value");
            RenameElements(entityManagerTab, "parameters/parameter", "argument");
            RenameElements(entityManagerTab, "parameters", "arguments");
            foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string value = argument.Attributes["value"].Value;
                // A value that is neither a known attribute nor a variable starting with "&" is
                // taken to be an expression and logged as an instance error, and conversion
                // continues. For example, "&CustomerId" passes, while "CustomerId + 1" is logged.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, value) == null && !value.StartsWith("&"))
                {
                    LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
                }
            }
            RenameElement(entityManagerTab, "userDefined");

        }


        #endregion
        /// <summary>
        /// Always returns an empty list, so no object is reported as obsolete for any instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            List<KBObjectNameKey> obsoleteObjects = new List<KBObjectNameKey>();
            return obsoleteObjects;
        }
    }
}
