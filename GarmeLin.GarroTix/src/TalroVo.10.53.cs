/*
 * Converts tab elements of an XML pattern instance in place, using state inherited from
 * PatternImportHelper such as the main transaction name, the model, the old settings file and the
 * instance base path. Grid tabs get a related transaction, a complete set of mode flags, and a new
 * name chosen by comparing their web component with the default grid object name. Default grid
 * tabs load a separate instance file, remove its fixed-data and primary-key attributes, and copy
 * the rest in as the tab's attributes. User-defined tabs are pointed at a web panel, their
 * parameters become arguments, and expression arguments are logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        #region baseclass
        [MethodImpl( MethodImplOptions.NoInlining )]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty transaction name triggers a fallback: the main transaction is used and a
            // warning is logged on the instance.
            string actualTransaction = GetTabTransactionName(entityManagerTab);
            if (actualTransaction == "")
            {
                string warningMessage = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value +
                ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, warningMessage);
                actualTransaction = mainTransactionName;

                XmlNode tabModes = entityManagerTab.SelectSingleNode("modes");
                if (tabModes.Attributes["Insert"] == null)
                {
                    XmlAttribute insert = tabModes.OwnerDocument.CreateAttribute("Insert");
                    tabModes.Attributes.Append(insert);
                }
                // In this fallback branch all four mode flags are overwritten with "False" even if
                // they already held values, unlike the block below, which only fills in missing
                // flags.
                tabModes.Attributes["Insert"].Value = "False";

                if (tabModes.Attributes["Update"] == null)
                {
                    XmlAttribute update = tabModes.OwnerDocument.CreateAttribute("Update");
                    tabModes.Attributes.Append(update);
                }
                tabModes.Attributes["Update"].Value = "False";

                if (tabModes.Attributes["Delete"] == null)
                {
                    XmlAttribute delete = tabModes.OwnerDocument.CreateAttribute("Delete");
                    tabModes.Attributes.Append(delete);
                }
                tabModes.Attributes["Delete"].Value = "False";

                if (tabModes.Attributes["Display"] == null)
                {
                    XmlAttribute display = tabModes.OwnerDocument.CreateAttribute("Display");
                    tabModes.Attributes.Append(display);
                }
                tabModes.Attributes["Display"].Value = "False";
            }

            SetRelatedTransactionInTab(entityManagerTab, actualTransaction);

            // Makes sure a modes element exists and carries all four flags; values already present
            // are kept and only absent flags default to "False".
            XmlNode modes = entityManagerTab.SelectSingleNode("modes");
            if (modes == null)
            {
                modes = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modes);
            }

            if (modes.Attributes["Insert"] == null)
            {
                XmlAttribute insert = modes.OwnerDocument.CreateAttribute("Insert");
                insert.Value = "False";
                modes.Attributes.Append(insert);
            }

            if (modes.Attributes["Update"] == null)
            {
                XmlAttribute update = modes.OwnerDocument.CreateAttribute("Update");
                update.Value = "False";
                modes.Attributes.Append(update);
            }

            if (modes.Attributes["Delete"] == null)
            {
                XmlAttribute delete = modes.OwnerDocument.CreateAttribute("Delete");
                delete.Value = "False";
                modes.Attributes.Append(delete);
            }

            if (modes.Attributes["Display"] == null)
            {
                XmlAttribute display = modes.OwnerDocument.CreateAttribute("Display");
                display.Value = "False";
                modes.Attributes.Append(display);
            }

            // The description takes the original name here, before the name attribute is
            // overwritten below, so this step must stay ahead of the renaming.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // Example: if wcname is "OrderLines" and the settings file gives "OrderLines" for this
            // transaction pair, the name becomes "<default>"; if the settings give anything else,
            // it becomes "HOrderLines".
            string defaultObjectName = oldSettingsFile.GetGridTabObjectName(mainTransactionName, actualTransaction);
            string webComponentName = entityManagerTab.Attributes["wcname"].Value;
            if (webComponentName != defaultObjectName)
            {
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }

            SetTabType(entityManagerTab, "subWorkWith");
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument defaultGridTabXmlDocument = new XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities referenced by the
            // instance file.
            defaultGridTabXmlDocument.XmlResolver = null;
            // The instance file is looked up under instanceBasePath by the tab's "baseinstance"
            // value plus the ".GarroTix" extension; a missing file aborts the whole
            // conversion rather than logging a warning.
            string entityGridTabInstanceName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
            // A missing instance file aborts the conversion with an exception instead of logging a
            // warning.
            if (!File.Exists(entityGridTabInstanceName))
            {
                throw new ApplicationException("Default Grid instance " + entityGridTabInstanceName + "not found");
            }
            defaultGridTabXmlDocument.Load(entityGridTabInstanceName);

            // Attributes and variables in the loaded document are converted before the selection
            // is read, so the nodes copied into the tab are already in converted form.
            ConvertAttributesAndVariables(defaultGridTabXmlDocument);
            XmlNode selectNode = defaultGridTabXmlDocument.SelectSingleNode("//selection/attributes");
            if (selectNode == null)
            {
                throw new ApplicationException("Default Grid instance " + entityGridTabInstanceName + " doesn´t have selection node");
            }
            // The level may have no view/fixedData node; FixDefaultGridAttributes accepts null and
            // then only strips primary-key attributes.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectNode);

            // ImportNode makes a deep copy owned by the tab's document, which the selection node
            // needs before it can be appended or used as a replacement. An existing attributes
            // child is replaced and not merged.
            XmlNode tabAttributesNode = entityManagerTab.OwnerDocument.ImportNode(selectNode, true);
            if (entityManagerTab.SelectSingleNode("attributes") == null)
            {
                entityManagerTab.AppendChild(tabAttributesNode);
            }
            else
            {
                entityManagerTab.ReplaceChild(tabAttributesNode, entityManagerTab.SelectSingleNode("attributes"));
            }

            // A transaction element is copied from the instance file only when the tab has none,
            // so an existing one is kept.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                XmlNode transactionNode = defaultGridTabXmlDocument.SelectSingleNode("Pattern/instance/transaction");
                if (transactionNode != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
                }
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            // The transaction is looked up by the main transaction name first, then with a "T"
            // prefix, e.g. "Customer" and then "TCustomer".
            Transaction transaction_ = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (transaction_ == null)
            {
                transaction_ = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            if (fixedData != null)
            {
                // Each fixed-data attribute is removed from the selection. Nodes are removed from
                // referencedAttributesNode, not from the list being enumerated, so the loop is
                // unaffected by the removals.
                IEnumerator enumerator = fixedData.SelectNodes("attributes/attribute").GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        XmlNode attributeNode_ = (XmlNode)enumerator.Current;
                        XmlNode findNodeExp_ = MemberXmlNode(attributeNode_.Attributes["attribute"].Value, referencedAttributesNode);
                        if (findNodeExp_ != null)
                        {
                            referencedAttributesNode.RemoveChild(findNodeExp_);
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null) disposable.Dispose();
                }
            }

            // Primary-key attributes of the root level are also removed; the search key is the
            // ObjClass.Attribute name, a hyphen, and the converted attribute name.
            foreach (TransactionAttribute pkAttribute_ in transaction_.Structure.Root.PrimaryKey)
            {
                XmlNode pkKeyNode_ = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + ConvertObjectName(pkAttribute_.Attribute.Name), referencedAttributesNode);
                if (pkKeyNode_ != null)
                {
                    referencedAttributesNode.RemoveChild(pkKeyNode_);
                }
            }
        }

        /// <summary>
        /// Searches inside a collection of nodes with name "attribute" child of the node passed in "XmlNode referencedAttributesNode"
        /// for the attribute passed in "string attName".
        /// </summary>
        /// <param name="attName">Name of the attribute to find.</param>
        /// <param name="referencedAttributesNode">Collection of "attribute" nodes.</param>
        /// <returns></returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            // Only direct "attribute" children are scanned, in document order. The compare is an
            // exact, case-sensitive string match, the first match wins, and null means no match.
            XmlNode _findAttrNode = null;
            IEnumerator enumerator = referencedAttributesNode.SelectNodes("attribute").GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode attrNode = (XmlNode)enumerator.Current;
                    if (attName == attrNode.Attributes["attribute"].Value)
                    {
                        _findAttrNode = attrNode;
                        break;
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            return _findAttrNode;

        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            // As with grid tabs, the description takes the name attribute before anything else
            // changes.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // Later steps read "gxobject", so the rename from "wcname" must come first.
            RenameAttribute(entityManagerTab, "wcname", "gxobject");

            // Existence is checked with an "H" prefix on the converted name. A missing web panel
            // replaces gxobject with the dummy object's name and is logged both as a general
            // warning and as an instance error.
            string tabWebpanel_ = ConvertObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            if (WebPanel.Get(currentModel, new QualifiedName("H" + tabWebpanel_)) == null)
            {
                string warningMessage = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(warningMessage);
                LogInstanceError(entityManagerTab, warningMessage);
            }

            ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
            // Parameter child elements are turned into name and value attributes before the
            // renames, because the "parameters/parameter" path no longer matches once the elements
            // are renamed.
            ConvertChildElementsToAttributes(entityManagerTab, "parameters/parameter", "name", "value");
            RenameElement(entityManagerTab, "parameters/parameter", "argument");
            RenameElement(entityManagerTab, "parameters", "arguments");

            IEnumerator arguments = entityManagerTab.SelectNodes("arguments/argument").GetEnumerator();

            try
            {
                while (arguments.MoveNext())
                {
                    // An argument is reported when it is neither a known attribute nor a value
                    // starting with "&". Example: "&CustomerId" passes, and "CustomerId + 1" is
                    // reported unless an attribute has that exact name.
                    string argumentValue = ((XmlNode)arguments.Current).Attributes["value"].Value;
                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argumentValue) == null && !argumentValue.StartsWith("&"))
                    {
                        LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
                    }
                }
            }
            finally
            {
                IDisposable disposable = arguments as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            
            // The tab type is set last, after the web panel reference and arguments have been
            // rewritten.
            SetTabType(entityManagerTab, "userDefined");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            // A new empty list is returned on each call, so this helper reports no obsolete
            // objects for any instance.
            return new List<KBObjectNameKey>();
        }
        #endregion
    }
}
