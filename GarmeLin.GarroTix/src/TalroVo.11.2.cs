/*
 * Rewrites the tab elements of an entity-manager instance XML into the work-with tab forms: grid
 * tabs, default-grid tabs and user-defined tabs. It relies on inherited state that the caller must
 * set first: the current model, the main transaction names, the instance base path, the old
 * settings file and a dummy web panel. Grid tabs get a transaction, a full set of mode flags and a
 * new name. Default-grid tabs import their attribute selection from a separate instance file,
 * after pruning fixed-data attributes and the main transaction's key. User-defined tabs become web
 * panel references with their parameters turned into arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Converts one tab at a time, editing the tab element in place inside its owning document.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Binds a grid tab to a transaction, fills in missing mode flags, renames the tab from its
        /// web component name, and then changes the element's kind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty name sends the tab to the fallback branch, which logs a warning naming the
            // view, the tab and its web component.
            string relatedTransactionName = GetTabTransactionName(entityManagerTab);
            if (relatedTransactionName == "")
            {
                string warningMessage = string.Concat(new string[] { "View  ", entityManagerNode.Attributes["name"].Value, " Tab Code: ", entityManagerTab.Attributes["name"].Value, " ObjectName: ", entityManagerTab.Attributes["wcname"].Value, ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct." });
                LogInstanceWarning(entityManagerTab, warningMessage);
                relatedTransactionName = mainTransactionInKBName;

                // Because the tab is now bound to the main transaction, all four modes are forced
                // to "False", creating each attribute where it is absent.
                XmlNode fixedDataModesNode = entityManagerTab.SelectSingleNode("modes");
                if (fixedDataModesNode.Attributes["Insert"] == null)
                {
                    XmlAttribute insertAttr = entityManagerTab.OwnerDocument.CreateAttribute("Insert");
                    fixedDataModesNode.Attributes.Append(insertAttr);
                }
                fixedDataModesNode.Attributes["Insert"].Value = "False";

                if (fixedDataModesNode.Attributes["Update"] == null)
                {
                    XmlAttribute updateAttr = entityManagerTab.OwnerDocument.CreateAttribute("Update");
                    fixedDataModesNode.Attributes.Append(updateAttr);
                }
                fixedDataModesNode.Attributes["Update"].Value = "False";

                if (fixedDataModesNode.Attributes["Delete"] == null)
                {
                    XmlAttribute deleteAttr = entityManagerTab.OwnerDocument.CreateAttribute("Delete");
                    fixedDataModesNode.Attributes.Append(deleteAttr);
                }
                fixedDataModesNode.Attributes["Delete"].Value = "False";

                if (fixedDataModesNode.Attributes["Display"] == null)
                {
                    XmlAttribute displayAttr = entityManagerTab.OwnerDocument.CreateAttribute("Display");
                    fixedDataModesNode.Attributes.Append(displayAttr);
                }
                fixedDataModesNode.Attributes["Display"].Value = "False";
            }
            else
            {
                // A transaction name read from the tab may need the "T" prefix to match an object
                // in the model.
                relatedTransactionName = GetTransactionNameInKB(relatedTransactionName);
            }

            SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);

            // Here only missing flags are added with "False" and existing values are kept, so this
            // mostly affects tabs that came through the else branch.
            XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }

            if (modesNode.Attributes["Insert"] == null)
            {
                XmlAttribute insertAttr = entityManagerTab.OwnerDocument.CreateAttribute("Insert");
                insertAttr.Value = "False";
                modesNode.Attributes.Append(insertAttr);
            }

            if (modesNode.Attributes["Update"] == null)
            {
                XmlAttribute updateAttr = entityManagerTab.OwnerDocument.CreateAttribute("Update");
                updateAttr.Value = "False";
                modesNode.Attributes.Append(updateAttr);
            }

            if (modesNode.Attributes["Delete"] == null)
            {
                XmlAttribute deleteAttr = entityManagerTab.OwnerDocument.CreateAttribute("Delete");
                deleteAttr.Value = "False";
                modesNode.Attributes.Append(deleteAttr);
            }

            if (modesNode.Attributes["Display"] == null)
            {
                XmlAttribute displayAttr = entityManagerTab.OwnerDocument.CreateAttribute("Display");
                displayAttr.Value = "False";
                modesNode.Attributes.Append(displayAttr);
            }

            // The description must copy the old name before the lines below overwrite that name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // If the tab's web component matches the one recorded in the old settings for this
            // main and related transaction pair, the tab becomes the default; otherwise, for
            // example with wcname "Orders", it is named "HOrders".
            string oldRelatedName = oldSettingsFile.GetTabWebComponentName(mainTransactionName, relatedTransactionName);
            string webComponentName = entityManagerTab.Attributes["wcname"].Value;
            if (webComponentName == oldRelatedName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            }

            //Fix WebComponent
            RenameElement(entityManagerTab, "subWorkWith");

        }

        /// <summary>
        /// Returns the name unchanged if a transaction with that name exists in the model, or else
        /// the name with "T" prepended ("Customer" becomes "TCustomer"); the prefixed name is not
        /// looked up.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetTransactionNameInKB(string relatedTransactionName)
        {
            if (Transaction.Get(currentModel, new QualifiedName(relatedTransactionName)) == null)
            {
                relatedTransactionName = "T" + relatedTransactionName;
            }
            return relatedTransactionName;
        }

        /// <summary>
        /// Fills a default-grid tab with the attribute selection of a referenced instance file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument definition = new XmlDocument();
            XmlNode attributesNode;
            XmlNode selectionNode;


            // The referenced default grid is a separate instance file under instanceBasePath with
            // a ".GarroTix" extension; a missing file stops the conversion with an exception.
            string defaultGridName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
            if (File.Exists(defaultGridName))
            {
                definition.Load(defaultGridName);
            }
            else throw new ApplicationException("Default Grid instance " + defaultGridName + "not found");

            // Attributes and variables in the loaded definition are converted before its selection
            // node is read and copied.
            ConvertAttributesAndVariables(definition);
            // The "//" path takes the first selection/attributes found at any depth; a definition
            // without one ends the conversion with an exception.
            selectionNode = definition.SelectSingleNode("//selection/attributes");
            if (selectionNode == null) throw new ApplicationException("Default Grid instance " + defaultGridName + " doesn´t have selection node");

            // Pruning happens in the loaded definition before import, so the removed attributes
            // never reach the tab.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionNode);

            // A deep import is needed because a node from another XmlDocument cannot be appended
            // directly.
            XmlNode coreNode = entityManagerTab.OwnerDocument.ImportNode(selectionNode, true);

            // An existing attributes child is replaced, not merged, so any attributes the tab
            // already had are lost.
            if (entityManagerTab.SelectSingleNode("attributes") == null)
            {
                entityManagerTab.AppendChild(coreNode);
            }
            else
            {
                entityManagerTab.ReplaceChild(coreNode, entityManagerTab.SelectSingleNode("attributes"));
            }

            // A transaction element is copied from the definition only when the tab has none and
            // the definition has one at Pattern/instance/transaction.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                attributesNode = definition.SelectSingleNode("Pattern/instance/transaction");
                if (attributesNode != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(attributesNode, true));
                }
            }

        }

        /// <summary>
        /// Removes from the referenced selection every attribute listed in the level's fixed data
        /// and every primary key attribute of the main transaction's root level.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            // The main transaction is looked up first by its own name and then with a "T" prefix,
            // as in GetTransactionNameInKB.
            Transaction baseTran = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (baseTran == null)
            {
                baseTran = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            // A null fixedData, for a level with no view/fixedData, skips this step and only key
            // attributes are removed.
            if (fixedData != null)
            {
                IEnumerator xmlAttributes = fixedData.SelectNodes("attributes/attribute").GetEnumerator();

                while (xmlAttributes.MoveNext())
                {
                    XmlNode fixedOrVariableAttr = (XmlNode)xmlAttributes.Current;

                    XmlNode attFromAttributes;

                    // The fixed-data entry's attribute value is matched as it stands, and only the
                    // first matching entry is removed for each one.
                    attFromAttributes = MemberXmlNode(fixedOrVariableAttr.Attributes["attribute"].Value, referencedAttributesNode);
                    if ((attFromAttributes != null))
                    {
                        referencedAttributesNode.RemoveChild(attFromAttributes);
                    }
                }
            }

            foreach (TransactionAttribute transactionAttribute in ((TransactionLevel)baseTran.Structure.Root).PrimaryKey)
            {
                string attributeName;
                XmlNode attributeNode;

                attributeName = MemberITF(transactionAttribute.Attribute.Name);

                // Key attributes are looked up as the string form of ObjClass.Attribute, a hyphen
                // and the name, which differs from the raw values matched in the fixed-data loop.
                attributeNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + attributeName, referencedAttributesNode);
                if (attributeNode != null)
                {
                    referencedAttributesNode.RemoveChild(attributeNode);
                }
            }

        }

        /// <summary>
        /// Scans only the direct "attribute" children and returns the first whose "attribute" value
        /// equals attName exactly (case-sensitive), or null when none match or the list is empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            IEnumerator referencedAttributes = referencedAttributesNode.SelectNodes("attribute").GetEnumerator();

            while (referencedAttributes.MoveNext())
            {
                XmlNode referencedAttribute = (XmlNode)referencedAttributes.Current;

                if (attName == referencedAttribute.Attributes["attribute"].Value)
                {
                    return referencedAttribute;
                }
            }

            return null;
        }

        /// <summary>
        /// Turns a user-defined tab into a web panel reference with arguments, checking that the
        /// panel exists and that each argument is a plain attribute or variable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // From here on the web component name is read as gxobject.
            RenameAttribute(entityManagerTab, "wcname", "gxobject");

            string gxObject = MemberITF(entityManagerTab.Attributes["gxobject"].Value.ToString());

            // The panel is looked up with the same "H" prefix used when naming grid tabs.
            if (WebPanel.Get(currentModel, new QualifiedName("H" + gxObject)) == null)
            {
                string warningMessage;

                warningMessage = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());

                // A missing panel is replaced by the dummy web panel's name, and the problem is
                // logged both as a general warning and as an instance error.
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;

                LogWarning(warningMessage);

                LogInstanceError(entityManagerTab, warningMessage);
            }

            // The reference is converted after any dummy substitution, so it always points at the
            // value now in gxobject.
            ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);

            // The order matters: parameter attributes are renamed first, then the parameter
            // elements, then their container, and the loop below reads the resulting
            // arguments/argument/@value form.
            RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
            RenameElements(entityManagerTab, "parameters/parameter", "argument");
            RenameElements(entityManagerTab, "parameters", "arguments");

            // fix explicit passing paremeters
            IEnumerator xmlArguments = entityManagerTab.SelectNodes("arguments/argument").GetEnumerator();
            // An argument is passed silently if it names an attribute in the model or starts with
            // "&"; anything else is kept but reported as an expression error.
            while (xmlArguments.MoveNext())
            {
                XmlNode tabArgument = (XmlNode)xmlArguments.Current;

                string argument = tabArgument.Attributes["value"].Value;

                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argument) != null)
                {
                    continue;
                }

                if (argument.StartsWith("&"))
                {
                    continue;
                }

                LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argument));
            }


            // The element kind is changed only after all lookups that use the arguments path have
            // run.
            RenameElement(entityManagerTab, "userDefined");
        }

        /// <summary>
        /// Reports no obsolete objects for any instance, always returning a new empty list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            var obsolete = new List<KBObjectNameKey>();
            return obsolete;

        }

    }


}
