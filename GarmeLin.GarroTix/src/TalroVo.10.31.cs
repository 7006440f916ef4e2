/*
 * Converts tab elements of an entity-manager pattern instance into the new pattern's XML, editing
 * each tab element in place. ConvertGridTab turns a grid tab into a subWorkWith element: it
 * settles the tab's transaction and mode flags, then names the tab. ConvertDefaultGridTab copies
 * the selection attributes of a referenced base instance file into the tab, and uses
 * FixDefaultGridAttributes and MemberXmlNode to move fixed-data and primary-key attributes to the
 * end of that list. ConvertUserDefinedTab turns a tab into a userDefined element that points at a
 * web panel and has renamed arguments, while GetObsoleteObjects reports nothing obsolete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        #region ConvertMode

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty name means the tab has only the grid mode; that branch falls back to
            // mainTransactionName and switches off every mode.
            string tabTransactionName = GetTabTransactionName(entityManagerTab);

            if (tabTransactionName == "")
            {
                //When instance just have one mode Grid. So transaction name is empty.
                string message = String.Concat(new string[] { "View  ", entityManagerNode.Attributes["name"].Value, " Tab Code: ", entityManagerTab.Attributes["name"].Value, " ObjectName: ", entityManagerTab.Attributes["wcname"].Value, ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct." });
                LogInstanceWarning(entityManagerTab, message);
                tabTransactionName = mainTransactionName;

                // In this branch existing mode attributes are overwritten with "False". The later
                // block, by contrast, only adds attributes that are missing.
                XmlNode instanceModesNode = entityManagerTab.SelectSingleNode("modes");
                if (instanceModesNode.Attributes["Insert"] == null)
                {
                    XmlAttribute insert = instanceModesNode.OwnerDocument.CreateAttribute("Insert");
                    instanceModesNode.Attributes.Append(insert);
                }
                instanceModesNode.Attributes["Insert"].Value = "False";

                if (instanceModesNode.Attributes["Update"] == null)
                {
                    XmlAttribute update = instanceModesNode.OwnerDocument.CreateAttribute("Update");
                    instanceModesNode.Attributes.Append(update);
                }
                instanceModesNode.Attributes["Update"].Value = "False";

                if (instanceModesNode.Attributes["Delete"] == null)
                {
                    XmlAttribute delete = instanceModesNode.OwnerDocument.CreateAttribute("Delete");
                    instanceModesNode.Attributes.Append(delete);
                }
                instanceModesNode.Attributes["Delete"].Value = "False";

                if (instanceModesNode.Attributes["Display"] == null)
                {
                    XmlAttribute display = instanceModesNode.OwnerDocument.CreateAttribute("Display");
                    instanceModesNode.Attributes.Append(display);
                }
                instanceModesNode.Attributes["Display"].Value = "False";
            }

            SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

            // Ensures a modes element exists with all four flags; flags already present keep their
            // values and missing ones default to "False".
            XmlNode newModesNode = entityManagerTab.SelectSingleNode("modes");
            if (newModesNode == null)
            {
                newModesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(newModesNode);
            }

            if (newModesNode.Attributes["Insert"] == null)
            {
                XmlAttribute attInsert = newModesNode.OwnerDocument.CreateAttribute("Insert");
                attInsert.Value = "False";
                newModesNode.Attributes.Append(attInsert);
            }
            if (newModesNode.Attributes["Update"] == null)
            {
                XmlAttribute attUpdate = newModesNode.OwnerDocument.CreateAttribute("Update");
                attUpdate.Value = "False";
                newModesNode.Attributes.Append(attUpdate);
            }
            if (newModesNode.Attributes["Delete"] == null)
            {
                XmlAttribute attDelete = newModesNode.OwnerDocument.CreateAttribute("Delete");
                attDelete.Value = "False";
                newModesNode.Attributes.Append(attDelete);
            }
            if (newModesNode.Attributes["Display"] == null)
            {
                XmlAttribute attDisplay = newModesNode.OwnerDocument.CreateAttribute("Display");
                attDisplay.Value = "False";
                newModesNode.Attributes.Append(attDisplay);
            }

            // The original name is kept as the description before the name is overwritten below.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // The old settings file is looked up with the main transaction as section and the tab
            // transaction as key. The result is compared with the tab's web component name.
            string transactionCallName = (string)oldSettingsFile.GetValue(mainTransactionName, tabTransactionName);
            string wcName = entityManagerTab.Attributes["wcname"].Value;
            // For example, wcname "Orders" matching the looked-up value gives the name
            // "<default>", while a different value gives "HOrders".
            if (wcName == transactionCallName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = String.Concat("H", wcName);
            }
            RenameElement(entityManagerTab, "subWorkWith");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            // The base instance is loaded into its own document, so its nodes must be imported
            // before they can be placed in the tab's document.
            XmlDocument withDoc = new XmlDocument();
            // The referenced base instance is read from the instance folder as
            // "<baseinstance>.GarroTix"; a missing file or one without a selection node
            // stops the import with an exception.
            string instanceFileName = String.Concat(Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value), ".GarroTix");
            if (File.Exists(instanceFileName))
            {
                withDoc.Load(instanceFileName);
                // Attributes and variables in the loaded instance are converted before its
                // selection attributes are read, so the copied list already uses the converted
                // form.
                ConvertAttributesAndVariables(withDoc);

                XmlNode instanceAttributes = withDoc.SelectSingleNode("//selection/attributes");
                if (instanceAttributes != null)
                {
                    // This runs on the base document before the import, so the reordered attribute
                    // list is what gets copied into the tab.
                    FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), instanceAttributes);
                    XmlNode newAttributesNode = entityManagerTab.OwnerDocument.ImportNode(instanceAttributes, true);
                    // The imported attributes replace an existing attributes child or, if there is
                    // none, are appended as a new one.
                    if (entityManagerTab.SelectSingleNode("attributes") == null)
                    {
                        entityManagerTab.AppendChild(newAttributesNode);
                    }
                    else
                    {
                        entityManagerTab.ReplaceChild(newAttributesNode, entityManagerTab.SelectSingleNode("attributes"));
                    }
                }
                else
                {
                    throw new ApplicationException(String.Concat("Default Grid instance ", instanceFileName, " doesn´t have selection node"));
                }

                // A transaction is taken from the base instance only when the tab has none of its
                // own; if neither has one, the tab is left without it.
                if (entityManagerTab.SelectSingleNode("transaction") == null)
                {
                    XmlNode instanceTransaction = withDoc.SelectSingleNode("Pattern/instance/transaction");
                    if (instanceTransaction != null)
                    {
                        entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceTransaction, true));
                    }
                }
            }
            else
            {
                throw new ApplicationException(String.Concat("Default Grid instance ", instanceFileName, "not found"));
            }
        }


        /// <summary>
        /// Moves attributes to the end of referencedAttributesNode in two passes: first those named
        /// in fixedData, in fixedData order, then the main transaction's root-level primary-key
        /// attributes. Only nodes already in the list are moved, because MemberXmlNode returns
        /// existing children and AppendChild on a child of the same parent relocates it. Names that
        /// are not found are skipped, and nothing new is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            // The main transaction is looked up by its plain name first and then with a "T"
            // prefix.
            Transaction mainTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
            {
                mainTransaction = Transaction.Get(currentModel, new QualifiedName(String.Concat("T", mainTransactionName)));
            }

            if (fixedData != null)
            {
                IEnumerator attributes = fixedData.SelectNodes("attributes/attribute").GetEnumerator();
                try
                {
                    while (attributes.MoveNext())
                    {
                        XmlNode att = (XmlNode)attributes.Current;
                        // The value of the fixed-data "attribute" attribute is matched exactly
                        // against the list entries' "attribute" values.
                        XmlNode newAttributeNode = MemberXmlNode(att.Attributes["attribute"].Value, referencedAttributesNode);
                        if (newAttributeNode != null)
                        {
                            referencedAttributesNode.AppendChild(newAttributeNode);
                        }
                    }
                }
                finally
                {
                    if (attributes is IDisposable)
                        ((IDisposable)attributes).Dispose();
                }
            }

            //Add primary key base attributes
            foreach (TransactionAttribute levelPKAttribute in mainTransaction.Structure.Root.PrimaryKey)
            {
                Guid attributeClass = ObjClass.Attribute;
                // Key attributes are matched with the same value format as the list entries: the
                // Attribute object-class GUID, a hyphen, and the converted attribute name.
                XmlNode newAttributeNode = MemberXmlNode(String.Concat(attributeClass.ToString(), "-", ConvertObjectName(levelPKAttribute.Name)), referencedAttributesNode);
                if (newAttributeNode != null)
                {
                    referencedAttributesNode.AppendChild(newAttributeNode);
                }
            }
        }

        /// <summary>
        /// Returns the first "attribute" child whose "attribute" value equals attName (ordinal,
        /// case-sensitive), or null when none matches. It scans the list linearly and does not copy
        /// the node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            IEnumerator refAttributes = referencedAttributesNode.SelectNodes("attribute").GetEnumerator();
            try
            {
                while (refAttributes.MoveNext())
                {
                    XmlNode refAttribute = (XmlNode)refAttributes.Current;
                    if (attName == refAttribute.Attributes["attribute"].Value)
                    {
                        return refAttribute;
                    }
                }
            }
            finally
            {
                if (refAttributes is IDisposable)
                    ((IDisposable)refAttributes).Dispose();
            }

            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            // The description takes the original tab name; the name attribute itself is not
            // changed here.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // wcname must be renamed to gxobject before it is read on the next line. The check
            // below also needs the converted name.
            RenameAttribute(entityManagerTab, "wcname", "gxobject");
            string gxobject = ConvertObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());

            // The web panel is searched for under the converted name with an "H" prefix. If none
            // exists, gxobject is pointed at the dummy web panel and the problem is logged both as
            // a warning and as an instance error.
            if (WebPanel.Get(currentModel, new QualifiedName(String.Concat("H", gxobject))) == null)
            {
                string errorMessage = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
                LogWarning(errorMessage);
                LogInstanceError(entityManagerTab, errorMessage);
            }
            // This runs after the possible swap to the dummy object, so the reference conversion
            // always sees the final gxobject value.
            ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
            // The order of these three renames matters: each XPath uses names that are still valid
            // at that step. First each parameter's name becomes value, then parameter becomes
            // argument, then parameters becomes arguments.
            RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
            RenameNodes(entityManagerTab, "parameters/parameter", "argument");
            RenameNodes(entityManagerTab, "parameters", "arguments");

            IEnumerator arguments = entityManagerTab.SelectNodes("arguments/argument").GetEnumerator();
            try
            {
                while (arguments.MoveNext())
                {
                    // An argument value that is not an attribute in the model and contains no "&"
                    // is reported as an expression. The reported error says the referenced
                    // attribute must be instantiated in the start event because LoadAllTabs has no
                    // base table.
                    string value = ((XmlNode)arguments.Current).Attributes["value"].Value;
                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, value) == null)
                    {
                        if (!value.Contains("&"))
                        {
                            LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
                        }
                    }
                }
            }
            finally
            {
                if ((arguments is IDisposable))
                    ((IDisposable)arguments).Dispose();
            }
            // Renaming to userDefined comes last, after all edits have been made on the existing
            // element.
            RenameElement(entityManagerTab, "userDefined");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            return new List<KBObjectNameKey>();
        }
        #endregion
    }
}
