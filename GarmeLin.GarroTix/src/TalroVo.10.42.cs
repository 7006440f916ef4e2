/*
 * Converts the tab elements of an old instance's XML into the element forms the newer pattern
 * instance expects. Grid tabs get a related transaction, a complete modes element and a new name,
 * and are renamed to subWorkWith. Default-grid tabs take their attribute list from a separate base
 * instance file, after FixDefaultGridAttributes has removed fixed-data and primary-key attributes,
 * which it finds with MemberXmlNode. User-defined tabs map wcname to gxobject, check that the web
 * panel exists, and turn their parameters into arguments. All of these share mainTransactionName
 * and currentModel, which are read here but never set.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Categories;
using Artech.Packages.Patterns.Messages;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Entities;
using System.Linq;
using Artech.Architecture.UI.Framework.Helpers;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;
using Artech.Genexus.Common.Properties;
using Artech.Packages.Patterns.Exceptions;
using Jalnora.SELDAZO.Common.Types;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Each Convert method edits the tab XmlElement in place, and most end by renaming the tab
	/// element to its new form.
	/// </summary>
	class TalroVo : PatternImportHelper
    {
		/// <summary>
		/// Resolves the tab's transaction, makes sure all four mode flags exist, and derives the
		/// new tab name from the web component name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string tabTransactionName = GetTabTransactionName(entityManagerTab);
            // An empty name means the tab had no transaction. It falls back to the main
            // transaction and has every mode turned off.
            if (tabTransactionName == "")
            {
                string message = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value
                                 + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value
                                 + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";

                LogInstanceWarning(entityManagerTab, message);
                tabTransactionName = mainTransactionName;

                // In this branch all four modes are overwritten to "False", even ones already
                // present. The later block only fills in missing ones.
                XmlNode levelModesNode = entityManagerTab.SelectSingleNode("modes");
                if (levelModesNode.Attributes["Insert"] == null)
                {
                    XmlAttribute levelInsertEnabled = entityManagerTab.OwnerDocument.CreateAttribute("Insert");
                    levelModesNode.Attributes.Append(levelInsertEnabled);
                }
                levelModesNode.Attributes["Insert"].Value = "False";

                if (levelModesNode.Attributes["Update"] == null)
                {
                    XmlAttribute levelUpdateEnabled = entityManagerTab.OwnerDocument.CreateAttribute("Update");
                    levelModesNode.Attributes.Append(levelUpdateEnabled);
                }
                levelModesNode.Attributes["Update"].Value = "False";

                if (levelModesNode.Attributes["Delete"] == null)
                {
                    XmlAttribute levelDeleteEnabled = entityManagerTab.OwnerDocument.CreateAttribute("Delete");
                    levelModesNode.Attributes.Append(levelDeleteEnabled);
                }
                levelModesNode.Attributes["Delete"].Value = "False";

                if (levelModesNode.Attributes["Display"] == null)
                {
                    XmlAttribute levelDisplayEnabled = entityManagerTab.OwnerDocument.CreateAttribute("Display");
                    levelModesNode.Attributes.Append(levelDisplayEnabled);
                }
                levelModesNode.Attributes["Display"].Value = "False";
            }

            // The resolved name, or the fallback, is written into the tab before the modes and
            // name are rewritten.
            SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

            // Creates the modes element if it is absent. Existing mode values are left as they
            // are, and only missing attributes are added, set to "False".
            XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }
            if (modesNode.Attributes["Insert"] == null)
            {
                XmlAttribute insertEnabled = entityManagerTab.OwnerDocument.CreateAttribute("Insert");
                insertEnabled.Value = "False";
                modesNode.Attributes.Append(insertEnabled);
            }
            if (modesNode.Attributes["Update"] == null)
            {
                XmlAttribute updateEnabled = entityManagerTab.OwnerDocument.CreateAttribute("Update");
                updateEnabled.Value = "False";
                modesNode.Attributes.Append(updateEnabled);
            }
            if (modesNode.Attributes["Delete"] == null)
            {
                XmlAttribute deleteEnabled = entityManagerTab.OwnerDocument.CreateAttribute("Delete");
                deleteEnabled.Value = "False";
                modesNode.Attributes.Append(deleteEnabled);
            }
            if (modesNode.Attributes["Display"] == null)
            {
                XmlAttribute displayEnabled = entityManagerTab.OwnerDocument.CreateAttribute("Display");
                displayEnabled.Value = "False";
                modesNode.Attributes.Append(displayEnabled);
            }

            // This must run before the name is overwritten below, so the description keeps the
            // tab's original name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // The old settings give the web component name a tab would have by default for this
            // main/tab transaction pair.
            string defaultTabWebComponentName = oldSettingsFile.GetTabWebComponentName(mainTransactionName, tabTransactionName);
            string webComponentName = entityManagerTab.Attributes["wcname"].Value;
            // If the tab uses the default component, its name becomes "<default>". Otherwise "H"
            // is prefixed, so wcname "Orders" gives name "HOrders".
            if (webComponentName == defaultTabWebComponentName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            }

            RenameElement(entityManagerTab, "subWorkWith");
        }



        /// <summary>
        /// Replaces the tab's attribute list with the selection attributes of its base instance
        /// file, and copies that file's transaction when the tab has none.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument xmlInstance = new XmlDocument();
            XmlNode entityManagerTabAttributes;
            XmlNode instanceBaseNode;
            {
                // The base instance path is instanceBasePath combined with the "baseinstance"
                // value plus ".GarroTix". A missing file or a missing
                // selection/attributes node stops the conversion with an ApplicationException.
                string baseInstanceFile = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
                // A missing base file stops the whole conversion with an ApplicationException
                // rather than being logged.
                if (!File.Exists(baseInstanceFile))
                {
                    throw new System.ApplicationException("Default Grid instance " + baseInstanceFile + "not found");
                }
                xmlInstance.Load(baseInstanceFile);
                // The loaded base instance is run through the same attribute and variable
                // conversion before its nodes are read.
                ConvertAttributesAndVariables(xmlInstance);
                XmlNode selectionAttributesNode = xmlInstance.SelectSingleNode("//selection/attributes");
                if (selectionAttributesNode == null)
                {
                    throw new System.ApplicationException("Default Grid instance " +  baseInstanceFile + " doesn´t have selection node");
                }

                // Removes fixed-data and main-key attributes from the loaded node itself, before
                // it is copied. A level without view/fixedData passes null, and then only key
                // attributes are removed.
                FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionAttributesNode);

                // ImportNode is required because the node belongs to another XmlDocument. The deep
                // copy brings along all child attribute elements.
                entityManagerTabAttributes = entityManagerTab.OwnerDocument.ImportNode(selectionAttributesNode, true);
                // Any existing attributes child is replaced, so the result holds exactly one
                // attributes element.
                if (entityManagerTab.SelectSingleNode("attributes") == null)
                {
                    entityManagerTab.AppendChild(entityManagerTabAttributes);
                }
                else
                {
                    entityManagerTab.ReplaceChild(entityManagerTabAttributes, entityManagerTab.SelectSingleNode("attributes"));
                }

                // A transaction already present in the tab takes precedence. The base file's
                // transaction is used only if the tab has none.
                if (entityManagerTab.SelectSingleNode("transaction") == null)
                {
                    instanceBaseNode = xmlInstance.SelectSingleNode("Pattern/instance/transaction");
                    if (instanceBaseNode != null)
                    {
                        entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceBaseNode, true));
                    }
                }

            }
        }

        //Removes from the referenced attributes the ones declared in fixed data and the key attributes of the main transaction
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            // Looks up the transaction by its plain name first and then with a "T" prefix, so
            // "Customer" is retried as "TCustomer".
            Transaction mainTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
            {
                mainTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            if (fixedData != null)
            {
                // Each fixed-data entry's "attribute" value is matched exactly. Entries absent
                // from the list are skipped.
                foreach (XmlNode attributeNode in fixedData.SelectNodes("attributes/attribute"))
                {
                    var attrNode = MemberXmlNode(attributeNode.Attributes["attribute"].Value, referencedAttributesNode);
                    if (attrNode == null)
                        continue;
                    referencedAttributesNode.RemoveChild(attrNode);
                }
            }

            // Key attributes are matched by a name of the form "<ObjClass.Attribute>-<converted
            // name>", the same form the attribute values use. Each one found is removed.
            foreach (TransactionAttribute transAttribute in mainTransaction.Structure.Root.PrimaryKey)
            {
                XmlNode attNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + ConvertName(transAttribute.Attribute.FullyQualifiedName), referencedAttributesNode);
                if (attNode != null)
                {
                    referencedAttributesNode.RemoveChild(attNode);
                }
            }
          
        }

        /// <summary>
        /// Scans only direct "attribute" children and returns the first whose "attribute" value
        /// matches exactly and case-sensitively, or null. With duplicates, only the first is
        /// returned, so a caller removes one per call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            XmlNode attNode = null;
            foreach (XmlNode attributeNode in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == attributeNode.Attributes["attribute"].Value)
                {
                    attNode = attributeNode;
                    break;
                }
            }
            return attNode;
        }
        
        /// <summary>
        /// Converts a tab that embeds a user web panel, turning its wcname into a gxobject
        /// reference and its parameters into arguments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            // The description is taken from the unchanged name, as for grid tabs.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            RenameAndUpdateAttrValue(entityManagerTab, "wcname", "gxobject");

            // The web panel is looked up as "H" plus the converted gxobject value.
            string webPanelName = ConvertName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            if (WebPanel.Get(currentModel, new QualifiedName("H" + webPanelName)) == null)
            {
                string errUserDefinedWebPanel = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                // An unknown panel is replaced with the dummy web panel's name so the conversion
                // can go on. The problem is logged both globally and on the instance.
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.FullyQualifiedName;
                LogWarning(errUserDefinedWebPanel);
                LogInstanceError(entityManagerTab, errUserDefinedWebPanel);
            }
            ConvertGenericObject(entityManagerTab, "gxobject", ObjClass.WebPanel);

            // The parameters are converted first, and then their elements are renamed to argument
            // and arguments.
            ConvertArgumentsToVariables(entityManagerTab, "parameters/parameter", "name", "value");
            ModifiedAttributeValueAdapter(entityManagerTab, "parameters/parameter", "argument");
            ModifiedAttributeValueAdapter(entityManagerTab, "parameters", "arguments");

            // This reads the renamed arguments/argument path, so it depends on the two renaming
            // calls above having run first.
            foreach (XmlNode argNode in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string attArg = argNode.Attributes["value"].Value;
                // A value that is neither a known attribute nor contains "&" is treated as an
                // expression and reported, because the subroutine that loads the tabs has no base
                // table.
                if (Attribute.Get(currentModel, attArg) == null && !attArg.Contains("&"))
                {
                    LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", attArg));
                }
            }

            RenameElement(entityManagerTab, "userDefined");
        }

        /// <summary>
        /// Returns a new empty list, so this conversion reports no knowledge base objects as
        /// obsolete.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            return new List<KBObjectNameKey>();
        }
    }


}
