/*
 * Converts the tab definitions of a pattern instance XML being imported: grid tabs, default grid
 * tabs built from a separate base instance file, and user-defined tabs that point to web panels.
 * Each conversion edits the tab element in place: it fills in modes, sets description and name,
 * and resolves transaction or web panel references. Except for the default grid conversion, each
 * ends by calling ReferenceTabCode with a tab kind. The methods share inherited state such as
 * mainTransactionName, currentModel, oldSettingsFile, instanceBasePath and the dummy web panel.
 * GetObsoleteObjects reports nothing as obsolete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Descriptors;
using Artech.Genexus.Common.Objects;
using System.IO;
using Artech.Packages.Patterns.PatternFiles;
using Artech.Packages.Patterns.GAMATM;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using Artech.Common.Helpers;
using Artech.Architecture.BL.Management.Objects;
using Artech.Packages.Patterns;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Search;
using Artech.Architecture.Common.Collections;
using LanviRa.Utils.Runtime;
using Artech.Architecture.Common.Entities;
using Artech.Common.Helpers.Structure;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {       
	    /// <summary>
	    /// Resolves the tab's transaction and fills in its modes. Description takes the original
	    /// name, and name becomes "&lt;default&gt;" or "H" plus wcname. When no transaction is
	    /// found, it logs a warning, falls back to the instance's main transaction and forces all
	    /// four modes to False.
	    /// </summary>
	    public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string mainTransactionNameTab = GetTabTransactionName(entityManagerTab);

            // An empty name means the tab has no transaction node of its own, as the logged
            // message states.
            if (mainTransactionNameTab == "")
            {
                string logEROptionName = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value +
                                   " ObjectName: " + entityManagerTab.Attributes["wcname"].Value +
                                   ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, logEROptionName);

                mainTransactionNameTab = mainTransactionName;

                XmlNode instanceModesNode = entityManagerTab.SelectSingleNode("modes");
                if (instanceModesNode.Attributes["Insert"] == null)
                {
                    XmlAttribute insertAttr = instanceModesNode.OwnerDocument.CreateAttribute("Insert");
                    instanceModesNode.Attributes.Append(insertAttr);
                }
                // The value is overwritten even if it already exists, so a tab using the guessed
                // transaction ends with every mode disabled.
                instanceModesNode.Attributes["Insert"].Value = "False";

                if (instanceModesNode.Attributes["Update"] == null)
                {
                    XmlAttribute updateAttr = instanceModesNode.OwnerDocument.CreateAttribute("Update");
                    instanceModesNode.Attributes.Append(updateAttr);
                }
                instanceModesNode.Attributes["Update"].Value = "False";

                if (instanceModesNode.Attributes["Delete"] == null)
                {
                    XmlAttribute deleteAttr = instanceModesNode.OwnerDocument.CreateAttribute("Delete");
                    instanceModesNode.Attributes.Append(deleteAttr);
                }
                instanceModesNode.Attributes["Delete"].Value = "False";

                if (instanceModesNode.Attributes["Display"] == null)
                {
                    XmlAttribute displayAttr = instanceModesNode.OwnerDocument.CreateAttribute("Display");
                    instanceModesNode.Attributes.Append(displayAttr);
                }
                instanceModesNode.Attributes["Display"].Value = "False";
            }

            // The modes block below only adds missing attributes, so the False values forced above
            // survive it.
            SetRelatedTransactionInTab(entityManagerTab, mainTransactionNameTab);

            XmlNode modesElement = entityManagerTab.SelectSingleNode("modes");
            if (modesElement == null)
            {
                modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesElement);
            }

            // Existing mode values are kept; only absent ones default to False.
            if (modesElement.Attributes["Insert"] == null)
            {
                XmlAttribute insertAttr = modesElement.OwnerDocument.CreateAttribute("Insert");
                insertAttr.Value = "False";
                modesElement.Attributes.Append(insertAttr);
            }

            if (modesElement.Attributes["Update"] == null)
            {
                XmlAttribute updateAttr = modesElement.OwnerDocument.CreateAttribute("Update");
                updateAttr.Value = "False";
                modesElement.Attributes.Append(updateAttr);
            }

            if (modesElement.Attributes["Delete"] == null)
            {
                XmlAttribute deleteAttr = modesElement.OwnerDocument.CreateAttribute("Delete");
                deleteAttr.Value = "False";
                modesElement.Attributes.Append(deleteAttr);
            }

            if (modesElement.Attributes["Display"] == null)
            {
                XmlAttribute displayAttr = modesElement.OwnerDocument.CreateAttribute("Display");
                displayAttr.Value = "False";
                modesElement.Attributes.Append(displayAttr);
            }

            // Description must be copied here, before name is overwritten just below.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            string defaultWcName = oldSettingsFile.GetTabWebComponentName(mainTransactionName, mainTransactionNameTab);
            string wcNameInstance = entityManagerTab.Attributes["wcname"].Value;
            // The default component name depends on both the main transaction and the tab's
            // transaction; a match means the tab uses the generated name and is stored as
            // "<default>".
            if (wcNameInstance == defaultWcName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                // Any other name gets an "H" prefix, for example wcname "Orders" becomes
                // "HOrders".
                entityManagerTab.Attributes["name"].Value = "H" + wcNameInstance;
            }

            ReferenceTabCode(entityManagerTab, "subWorkWith");

        }
	    /// <summary>
	    /// Builds the tab's attribute list from a base instance file. Fixed-data and primary key
	    /// attributes are moved to the front. The transaction node is copied only when the tab has
	    /// none.
	    /// </summary>
	    public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlNode baseNode;
            string baseName;
            XmlDocument doc = new XmlDocument();

            // The base instance is read from a file named after the "baseinstance" value with the
            // ".GarroTix" extension, so a missing file stops the import.
            baseName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

            if (!File.Exists(baseName))
            {
                throw new ApplicationException("Default Grid instance " + baseName + "not found");
            }
          
            doc.Load(baseName);

            // The base document is converted first so the attributes copied into the tab are
            // already in the converted format.
            ConvertAttributesAndVariables(doc);

            // The leading "//" takes the first selection/attributes element at any depth in the
            // base file.
            XmlNode selectionNode = doc.SelectSingleNode("//selection/attributes");
            if (selectionNode == null)
            {
                throw new ApplicationException("Default Grid instance " + baseName + " doesn´t have selection node");
            }
            // fixedData may be null, in which case only primary key attributes are reordered.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionNode);
            // A deep import is needed because the selection node belongs to a different
            // XmlDocument than the tab.
            XmlNode attributesNode = entityManagerTab.OwnerDocument.ImportNode(selectionNode, true);
            if (entityManagerTab.SelectSingleNode("attributes") == null)
            {
                entityManagerTab.AppendChild(attributesNode);

            }
            else
            {

                // An existing attributes element is replaced whole, not merged.
                entityManagerTab.ReplaceChild(attributesNode, entityManagerTab.SelectSingleNode("attributes"));
            }

            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                // The base file may also lack a transaction node; then the tab is left without
                // one.
                baseNode = doc.SelectSingleNode("Pattern/instance/transaction");
                if (baseNode != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(baseNode, true));
                }
            }

        }
        /// <summary>
        /// Moves attribute nodes to the front of the list. Fixed-data attributes are moved first,
        /// then the primary key attributes of the main transaction. PrependChild on a node already
        /// in the list moves it, so the last one moved ends up first. Example: list A,B,C,D with
        /// fixed C and key B gives C,A,B,D, then B,C,A,D.
        /// </summary>
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            if (fixedData != null)
            {                
                foreach (XmlNode iNode in fixedData.SelectNodes("attributes/attribute"))
                {
                    XmlNode fixedAttributeNode = MemberXmlNode(iNode.Attributes["attribute"].Value, referencedAttributesNode);                    
                    // Names with no matching node are skipped.
                    if (fixedAttributeNode != null) referencedAttributesNode.PrependChild(fixedAttributeNode); 

                }
            }
            Transaction trnUserDefined;
            // The transaction is looked up by the main name, then with a "T" prefix; if both fail,
            // only fixed attributes are moved.
            trnUserDefined = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (trnUserDefined == null)
            {
                trnUserDefined = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }
            if (trnUserDefined != null) 
            {
               
                foreach (TransactionAttribute iKey in trnUserDefined.Structure.Root.PrimaryKey)
                {
                    // Key attributes are matched by a value built as the attribute class name, a
                    // hyphen, and the NameToId of the attribute name.
                    XmlNode fixedPKAttributeNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + NameToId(iKey.Attribute.Name), referencedAttributesNode);
                    if (fixedPKAttributeNode != null) referencedAttributesNode.PrependChild(fixedPKAttributeNode);
                }
            }


        }
        /// <summary>
        /// Returns the first direct "attribute" child whose "attribute" value equals attName
        /// exactly (case-sensitive), or null if none matches.
        /// </summary>
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            XmlNode fixedNode = null;
            foreach (XmlNode iNode in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == iNode.Attributes["attribute"].Value)
                {
                    fixedNode = iNode;
                    break;
                }
            }
            return fixedNode;
        }
	    /// <summary>
	    /// Converts a tab that points at a user-built web panel. wcname becomes gxobject, and the
	    /// panel "H" plus its NameToId is checked in the model. Parameters become arguments, and
	    /// arguments that may be expressions are reported.
	    /// </summary>
	    public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            ChangeAttributeName(entityManagerTab, "wcname", "gxobject");
            string gxObjName = NameToId(entityManagerTab.Attributes["gxobject"].Value.ToString());
            if (WebPanel.Get(currentModel, new QualifiedName("H" + gxObjName)) == null)
            {
                string logEROptionName = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                // A missing panel is swapped for the dummy web panel so the instance still
                // references something, and both a warning and an instance error are logged.
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(logEROptionName);                
                LogInstanceError(entityManagerTab, logEROptionName);
            }
            Get_CreateTabSubWebPanel(entityManagerTab, "gxobject", ObjClass.WebPanel);

            Replace(entityManagerTab, "parameters/parameter", "name", "value");
            // The parameter children are renamed before their parent, because this path only
            // matches while the parent is still named "parameters".
            ChangeElementName(entityManagerTab, "parameters/parameter", "argument");
            ChangeElementName(entityManagerTab, "parameters", "arguments");

            foreach (XmlNode argumentNode in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string argumentValue = argumentNode.Attributes["value"].Value;
                // A value that is not a known attribute is either a variable or an expression.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argumentValue) == null)
                {
                    // Values containing "&" are treated as variables and pass silently; anything
                    // else is reported as a possible expression.
                    if (!argumentValue.Contains("&"))
                    {
                        LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
                    }
                }
            }
            ReferenceTabCode(entityManagerTab, "userDefined");
        }
	    /// <summary>
	    /// Always returns an empty list, so nothing is ever removed as obsolete during import.
	    /// </summary>
	    public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
			// We don´t have to see if there are some objects that might not be longer part of the export, because we keep developing 
			// the pattern towards the newer GeneXus versions. This works for an older version, but not for the newest. 
            List<KBObjectNameKey> obsoleteObjects = new List<KBObjectNameKey>();
            return obsoleteObjects;
            
        }

    }
}
