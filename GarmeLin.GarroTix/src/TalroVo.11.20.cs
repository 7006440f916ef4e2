/*
 * Converts the tab elements of an old pattern instance XML into the new form, editing the
 * XmlElement nodes in place. Grid tabs get a related transaction, a complete modes node and a new
 * name. Default grid tabs take their attribute list from a separate instance file read from disk,
 * pruned of fixed-data and primary-key attributes. User-defined tabs get a checked web panel
 * reference and argument checks. The methods share inherited state such as mainTransactionName,
 * currentModel, instanceBasePath and oldSettingsFile, and they report problems through the
 * inherited logging calls; ConvertDefaultGridTab also throws ApplicationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Documentation;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Utils;
using GarmeLin.GarroTix.New.TabsNodes;
using GarmeLin.K2B.Common;
using GarmeLin.GarroTix.Utils.ConversionXML;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Reports no obsolete objects: the result is a new empty list whatever instance or
        /// instanceFile is passed.
        /// </summary>
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            return (new List<KBObjectNameKey>());
        }

        /// <summary>
        /// Converts a grid tab in place. When the tab names no transaction, the main transaction is
        /// used instead, a warning is logged and all four modes are forced to False. Otherwise
        /// existing mode values are kept, and only missing ones default to False.
        /// </summary>
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string tabTransactionName = GetTabTransactionName(entityManagerTab);

            if (tabTransactionName == "")
            {
                // The warning names the view, the tab and the web component, so the fallback can
                // be found and checked after import.
                string viewCode = "View  " + (entityManagerNode.Attributes["name"].Value + " Tab Code: " + (entityManagerTab.Attributes["name"].Value + " ObjectName: " + (entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.")));
                LogInstanceWarning(entityManagerTab, viewCode);
                tabTransactionName = mainTransactionName;

                XmlNode instanceModesNode = entityManagerTab.SelectSingleNode("modes");
                if (instanceModesNode.Attributes["Insert"] == null)
                {
                    XmlAttribute insertAttr = instanceModesNode.OwnerDocument.CreateAttribute("Insert");
                    instanceModesNode.Attributes.Append(insertAttr);
                }
                // Unlike the defaults set further down, these assignments overwrite any existing
                // value, so a tab without its own transaction ends up with every mode off.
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

            // Runs after the fallback, so a tab without a transaction is linked to the main
            // transaction.
            SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

            XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }

            // Only absent modes are added, each with False; a value already set, including those
            // forced above, is left unchanged. Example: a modes node with only Insert="True" keeps
            // Insert and gains Update, Delete and Display as False.
            if (modesNode.Attributes["Insert"] == null)
            {
                XmlAttribute insertOptionAttr = modesNode.OwnerDocument.CreateAttribute("Insert");
                insertOptionAttr.Value = "False";
                modesNode.Attributes.Append(insertOptionAttr);
            }

            if (modesNode.Attributes["Update"] == null)
            {
                XmlAttribute updateOptionAttr = modesNode.OwnerDocument.CreateAttribute("Update");
                updateOptionAttr.Value = "False";
                modesNode.Attributes.Append(updateOptionAttr);
            }

            if (modesNode.Attributes["Delete"] == null)
            {
                XmlAttribute deleteOptionAttr = modesNode.OwnerDocument.CreateAttribute("Delete");
                deleteOptionAttr.Value = "False";
                modesNode.Attributes.Append(deleteOptionAttr);
            }

            if (modesNode.Attributes["Display"] == null)
            {
                XmlAttribute displayOptionAttr = modesNode.OwnerDocument.CreateAttribute("Display");
                displayOptionAttr.Value = "False";
                modesNode.Attributes.Append(displayOptionAttr);
            }

            // The description is copied before name is overwritten below, so it keeps the tab's
            // original name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // Compares the tab's wcname with the name oldSettingsFile derives from the main and
            // tab transaction names. Example: wcname "OrdersWC" differing from that default gives
            // name "HOrdersWC"; a match gives "<default>".
            string defaultGridName = oldSettingsFile.GetSubWorkWithWebComponentName(mainTransactionName, tabTransactionName);
            string gridName = entityManagerTab.Attributes["wcname"].Value;
            if (gridName != defaultGridName)
            {
                entityManagerTab.Attributes["name"].Value = "H" + gridName;
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }

            RemoveRecursivesLinksUsingDoubleAmpersand(entityManagerTab, "subWorkWith");
        }

        /// <summary>
        /// Fills a default grid tab's attribute list from the referenced instance file. The
        /// selection attributes are converted and pruned by FixDefaultGridAttributes, then copied
        /// into the tab's own document in place of any existing "attributes" child.
        /// </summary>
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument gridKBXml = new XmlDocument();
            // The referenced default grid instance is read from
            // "<instanceBasePath>/<baseinstance>.GarroTix". A missing file or one without
            // "//selection/attributes" throws ApplicationException and stops the conversion.
            String gridSelectionXmlPath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

            if (File.Exists(gridSelectionXmlPath))
            {
                gridKBXml.Load(gridSelectionXmlPath);


                // Conversion runs on the whole loaded document before the selection node is looked
                // up, so the nodes read below come from the converted document.
                ConvertAttributesAndVariables(gridKBXml);

                XmlNode gridSelectionNode = gridKBXml.SelectSingleNode("//selection/attributes");
                if (gridSelectionNode == null)
                {
                    throw new System.ApplicationException("Default Grid instance " + gridSelectionXmlPath + " doesn´t have selection node");
                }

                // Pruning edits gridSelectionNode inside the loaded document before the copy is
                // made, so removed entries never reach the tab; the document is never saved, so
                // the file on disk stays as it was.
                FixDefaultGridAttributes((XmlNode)levelElement.SelectSingleNode("view/fixedData"), gridSelectionNode);
                // ImportNode is needed because a node owned by gridKBXml cannot be inserted into
                // the tab's document directly; the deep copy brings every child entry along.
                XmlNode importedSelectionNode = entityManagerTab.OwnerDocument.ImportNode(gridSelectionNode, true);

                XmlNode attributesNode = entityManagerTab.SelectSingleNode("attributes");
                if (attributesNode != null)
                {
                    entityManagerTab.ReplaceChild(importedSelectionNode, attributesNode);
                }
                else
                {
                    entityManagerTab.AppendChild(importedSelectionNode);
                }

                // A transaction child already on the tab wins. Otherwise the referenced instance's
                // transaction is copied, and if that file has none, the tab is left without one.
                if (entityManagerTab.SelectSingleNode("transaction") == null)
                {
                    XmlNode transactionElement = gridKBXml.SelectSingleNode("Pattern/instance/transaction");
                    if (transactionElement != null)
                    {
                        entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionElement, true));
                    }
                }
            }
            else
            {
                throw new System.ApplicationException("Default Grid instance " + gridSelectionXmlPath + "not found");
            }
        }
        
         /// <summary>
         /// Removes from referencedAttributesNode each entry matching a fixed-data attribute of the
         /// level or a primary-key attribute of the main transaction. The transaction is looked up
         /// by mainTransactionName and, if not found, by that name prefixed with "T". With no
         /// fixedData, only the primary-key pass runs.
         /// </summary>
         public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
         {
            Jalnora.Genexus.Common.Objects.Transaction t = Jalnora.Genexus.Common.Objects.Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (t == null)
            {
                t = Jalnora.Genexus.Common.Objects.Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            if(fixedData != null){
                
                foreach (XmlNode fixedAttribute in fixedData.SelectNodes("attributes/attribute"))
                {
                    // Only the first matching entry is removed for each fixed attribute, so an
                    // entry duplicated in the referenced list keeps its later copies.
                    XmlNode reference = MemberXmlNode(fixedAttribute.Attributes["attribute"].Value, referencedAttributesNode);                
                    if(reference != null) { 
                        referencedAttributesNode.RemoveChild(reference);
                    }
                }
            }

            foreach (TransactionAttribute ta in t.Structure.Root.PrimaryKey)
            {
                // Primary-key entries are matched on the attribute object class name, a hyphen and
                // the encoded attribute name; an entry stored in any other form is not removed.
                XmlNode reference = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() +"-"+ EncodeName(ta.Name), referencedAttributesNode);
                if(reference != null)
                {
                referencedAttributesNode.RemoveChild(reference);
                }
            }

         }

         /// <summary>
         /// Linear search over the direct "attribute" children, comparing each one's "attribute"
         /// value with attName by exact, case-sensitive equality; returns the first match or null.
         /// </summary>
         XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
         {
            foreach (XmlNode attribute in referencedAttributesNode.SelectNodes("attribute"))
            {
                if ((attName == attribute.Attributes["attribute"].Value))
                {
                    return attribute;
                }
            }
             return null;
         }
        /// <summary>
        /// Converts a user-defined tab in place: copies name to description, adjusts wcname and
        /// gxobject, checks that the web panel exists, converts the object reference and
        /// parameters, and flags arguments that neither name an attribute nor contain "&amp;".
        /// </summary>
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            ModifyWcNameIfUserDefinedTabIsWebpanelOrProcedure(entityManagerTab, "wcname", "gxobject");

            string webPanelName = EncodeName(entityManagerTab.Attributes["gxobject"].Value);

            // The lookup uses "H" plus the encoded gxobject. On failure the message is formatted
            // first, so it quotes the original value before gxobject is replaced by the dummy web
            // panel; the problem is logged both as a warning and as an instance error.
            if (WebPanel.Get(currentModel, new QualifiedName("H" + webPanelName)) == null)
            {
                string viewCode = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value);
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
                LogWarning(viewCode);
                LogInstanceError(entityManagerTab, viewCode);
            }

            // Runs after the fallback, so a missing panel is converted as a reference to the dummy
            // object.
            ConvertObjectReference(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);
            ConvertParameterAttributes(entityManagerTab, "parameters/parameter", "name", "value");

            RenameParametersInWorkWithAsUserDefInXmlValue(entityManagerTab, "parameters/parameter", "argument");
            RenameParametersInWorkWithAsUserDefInXmlValue(entityManagerTab, "parameters", "arguments");

            // An argument value naming an existing attribute is accepted. Of the rest, a value
            // without "&" is logged as an error, and a value containing "&" passes silently.
            // Example: an existing attribute "CustomerId" passes, "&Id" passes, and "CustomerId+1"
            // is logged.
            foreach (XmlNode param in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string expresion = param.Attributes["value"].Value;

                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, expresion) != null)
                {
                    continue;
                }

                if (!expresion.Contains("&"))
                {
                    LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", expresion));
                }
            }
            RemoveRecursivesLinksUsingDoubleAmpersand(entityManagerTab, "userDefined");
        }
    }
}
