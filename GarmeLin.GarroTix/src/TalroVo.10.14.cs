/*
 * Converts tab definitions from an older instance XML format in place, handling three kinds of
 * tab: grid tabs bound to a related transaction, default grid tabs whose attribute list is loaded
 * from a separate base instance file, and user-defined tabs that point at a web panel. Each
 * converter rewrites the tab element's attributes and children, logs a warning or instance error
 * when a referenced object cannot be resolved, and the grid and user-defined converters finish by
 * handing the tab to ConvertTab with a tab-kind string. They share class state such as
 * currentModel, mainTransactionName, oldSettingsFile, instanceBasePath and the dummy web panel.
 * Names that are not found in the model are retried with a "T" prefix for transactions, while web
 * panels are looked up with an "H" prefix.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Log;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Conditions;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Helper;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.UI.SlotDesigner;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Helper;
using GarmeLin.GarroTix.Entities;
using GENUDM = Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix.Properties;
using GarmeLin.GarroTix.SlotDesigner;
using GarmeLin.GarroTix.Entities.Helpers;
using Artech.Common.Framework.Commands;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Converts a grid tab bound to a related transaction into a "subWorkWith" tab. The order
        /// of steps matters: the transaction is resolved first, the modes node is completed next,
        /// and the description is copied from name before name is overwritten.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string relatedTransactionName;
            XmlNode modesNode;

            String relatedTransactionNameInKB;
            XmlNode tabModesNode;
            String message, webComponentName, objectName;

            XmlAttribute deleteAttribute, displayAttribute, updateAttribute, insertAttribute;

            // An empty result means the tab has no transaction node; that path falls back to the
            // main transaction and switches every mode off.
            relatedTransactionName = this.GetTabTransactionName(entityManagerTab);
            if ((relatedTransactionName != ""))
            {
                // Resolves the name against the model, falling back to a "T"-prefixed name when
                // the plain one is missing.
                relatedTransactionNameInKB = this.GetTransactionNameInKB(relatedTransactionName);
            }
            else
            {
                message = string.Concat(new string[] { "View  ", entityManagerNode.Attributes["name"].Value, " Tab Code: ", entityManagerTab.Attributes["name"].Value, " ObjectName: ", entityManagerTab.Attributes["wcname"].Value, ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct." });
                this.LogInstanceWarning(entityManagerTab, message);
                relatedTransactionNameInKB = this.mainTransactionInKBName;

                // On this path the existing modes node is read directly, and each of the four
                // flags is forced to "False", creating the attribute first when it is absent.
                tabModesNode = entityManagerTab.SelectSingleNode("modes");
                if ((tabModesNode.Attributes["Insert"] == null))
                {
                    insertAttribute = tabModesNode.OwnerDocument.CreateAttribute("Insert");
                    tabModesNode.Attributes.Append(insertAttribute);
                }

                tabModesNode.Attributes["Insert"].Value = "False";

                if ((tabModesNode.Attributes["Update"] == null))
                {
                    updateAttribute = tabModesNode.OwnerDocument.CreateAttribute("Update");
                    tabModesNode.Attributes.Append(updateAttribute);
                }

                tabModesNode.Attributes["Update"].Value = "False";

                if ((tabModesNode.Attributes["Delete"] == null))
                {
                    deleteAttribute = tabModesNode.OwnerDocument.CreateAttribute("Delete");
                    tabModesNode.Attributes.Append(deleteAttribute);
                }

                tabModesNode.Attributes["Delete"].Value = "False";

                if ((tabModesNode.Attributes["Display"] == null))
                {
                    displayAttribute = tabModesNode.OwnerDocument.CreateAttribute("Display");
                    tabModesNode.Attributes.Append(displayAttribute);
                }

                tabModesNode.Attributes["Display"].Value = "False";
            }

            // Stores the resolved name in the tab before the modes node is checked again below.
            this.SetRelatedTransactionInTab(entityManagerTab, relatedTransactionNameInKB);

            // After the tab has been updated, a modes node and its four flags are guaranteed to
            // exist. Missing flags default to "False", while flags that are already present keep
            // their values.
            modesNode = entityManagerTab.SelectSingleNode("modes");
            if ((modesNode == null))
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }

            if ((modesNode.Attributes["Insert"] == null))
            {
                insertAttribute = modesNode.OwnerDocument.CreateAttribute("Insert");
                insertAttribute.Value = "False";
                modesNode.Attributes.Append(insertAttribute);
            }

            if ((modesNode.Attributes["Update"] == null))
            {
                updateAttribute = modesNode.OwnerDocument.CreateAttribute("Update");
                updateAttribute.Value = "False";
                modesNode.Attributes.Append(updateAttribute);
            }

            if ((modesNode.Attributes["Delete"] == null))
            {
                deleteAttribute = modesNode.OwnerDocument.CreateAttribute("Delete");
                deleteAttribute.Value = "False";
                modesNode.Attributes.Append(deleteAttribute);
            }

            if ((modesNode.Attributes["Display"] == null))
            {
                displayAttribute = modesNode.OwnerDocument.CreateAttribute("Display");
                displayAttribute.Value = "False";
                modesNode.Attributes.Append(displayAttribute);
            }

            // Copying the old name into description must happen before name is replaced below, or
            // the original tab name would be lost.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // The settings file gives the web component name expected for this main/related
            // transaction pair; a tab whose wcname matches it is treated as the default one.
            webComponentName = this.oldSettingsFile.GetGridWebComponentName(this.mainTransactionName, relatedTransactionNameInKB);
            objectName = entityManagerTab.Attributes["wcname"].Value;
            if ((objectName == webComponentName))
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                // Other tabs get the wcname prefixed with "H", so a wcname of "Orders" becomes the
                // name "HOrders".
                entityManagerTab.Attributes["name"].Value = ("H" + objectName);
            }

            this.ConvertTab(entityManagerTab, "subWorkWith");
        }

        /// <summary>
        /// Returns the name unchanged when a transaction with that name exists in currentModel;
        /// otherwise returns it with a "T" prefix without checking that name, so "Customer" becomes
        /// "TCustomer" when no "Customer" transaction exists.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        String GetTransactionNameInKB(String relatedTransactionName)
        {
            // Verify if transaction exists in KB
            if ((Transaction.Get(this.currentModel, new QualifiedName("", relatedTransactionName)) == null))
            {
                // If not search default transaction
                relatedTransactionName = ("T" + relatedTransactionName);
            }

            return relatedTransactionName;
        }

        /// <summary>
        /// Replaces the tab's attribute list with the selection attributes of the base instance
        /// file named by the tab's baseinstance attribute. The tab's own transaction node is kept
        /// when it exists; otherwise it is taken from the file.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument selectionDoc;
            String selectionFileName;
            XmlNode attributesNode, selection, transactionNode;
            selectionDoc = new XmlDocument();
            // The base instance file is looked up as instanceBasePath + baseinstance +
            // ".GarroTix". A missing file stops the conversion with an exception.
            selectionFileName = (instanceBasePath + entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
            // The file name is built by plain concatenation, so instanceBasePath must already end
            // with a path separator.
            if (!System.IO.File.Exists(selectionFileName))
            {
                throw new System.ApplicationException("Default Grid instance " + selectionFileName + "not found");
            }

            // With no resolver set, XmlDocument does not fetch external DTDs or entities while
            // loading the file.
            selectionDoc.XmlResolver = null;
            selectionDoc.Load(selectionFileName);
            // Converts the attributes and variables of the loaded document before its selection
            // nodes are read, so the imported nodes are already in the converted form.
            this.ConvertAttributesAndVariables(selectionDoc);
            // Only the first match anywhere in the document is used; a file with no selection
            // attributes aborts the conversion.
            selection = ((XmlNode)(selectionDoc.SelectSingleNode("//selection/attributes")));
            if ((selection == null))
            {
                throw new ApplicationException(("Default Grid instance " + (selectionFileName + " doesn´t have selection node")));
            }

            // The nodes are reordered inside the loaded document before the import, so the tab
            // receives them already in the final order.
            this.FixDefaultGridAttributes(((XmlNode)(levelElement.SelectSingleNode("view/fixedData"))), selection);
            // ImportNode makes a deep copy owned by the tab's document, which AppendChild and
            // ReplaceChild require.
            attributesNode = entityManagerTab.OwnerDocument.ImportNode(selection, true);
            if ((entityManagerTab.SelectSingleNode("attributes") == null))
            {
                entityManagerTab.AppendChild(attributesNode);
            }
            else
            {
                entityManagerTab.ReplaceChild(attributesNode, entityManagerTab.SelectSingleNode("attributes"));
            }

            // A transaction node that the tab already has takes precedence, and the file's node is
            // imported only when one exists.
            if ((entityManagerTab.SelectSingleNode("transaction") == null))
            {
                transactionNode = ((XmlNode)(selectionDoc.SelectSingleNode("Pattern/instance/transaction")));
                if ((transactionNode != null))
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
                }
            }
        }

        /// <summary>
        /// Moves the matching nodes of referencedAttributesNode to its front. The fixed-data
        /// attributes are moved first and the primary key attributes of the main transaction after
        /// them.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Jalnora.Genexus.Common.Objects.Transaction transaction;
            String attName;
            XmlNode attNode;
            XmlNode element;
            System.Collections.IEnumerator enumerator;
            System.Collections.Generic.IEnumerator<TransactionAttribute> attEnumerator;
            // Looks up the main transaction by its plain name first and then with a "T" prefix;
            // the primary key loop below reads it without a null check.
            transaction = Transaction.Get(this.currentModel, new QualifiedName(this.mainTransactionName));
            if ((transaction == null))
            {
                transaction = Transaction.Get(this.currentModel, new QualifiedName(("T" + this.mainTransactionName)));
            }
        
            // Fixed-data matching compares the element's "attribute" value directly, with no
            // prefix or name transformation.
            if ((fixedData != null))
            {
                enumerator = fixedData.SelectNodes("attributes/attribute").GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        element = ((XmlNode)(enumerator.Current));
                        attName = element.Attributes["attribute"].Value;
                        attNode = this.MemberXmlNode(attName, referencedAttributesNode);
                        if ((attNode != null))
                        {
                            // PrependChild moves a node that is already a child to the front, so
                            // the nodes reverse their order: fixed data A then B gives B, A,
                            // followed by the rest.
                            referencedAttributesNode.PrependChild(attNode);
                        }
                    }
                }
                finally
                {
                    System.IDisposable disposable = (enumerator as System.IDisposable);
                    if ((disposable != null))
                    {
                        disposable.Dispose();
                    }
                }
            }
        
            // Key attributes are moved after the fixed data, so they end up ahead of it. With
            // fixed data A, B and key K, the result is K, B, A, followed by the rest.
            attEnumerator = transaction.Structure.Root.PrimaryKey.GetEnumerator();
            try
            {
                while (attEnumerator.MoveNext())
                {
                    TransactionAttribute att = attEnumerator.Current;
                    // The lookup key is ObjClass.Attribute's string form, a hyphen, and the key
                    // attribute's name with its prefix removed by RemoveK2BPrefixFromName.
                    attNode = this.MemberXmlNode((ObjClass.Attribute.ToString() + "-" + this.RemoveK2BPrefixFromName(att.Attribute.Name)), referencedAttributesNode);
                    if ((attNode != null))
                    {
                        referencedAttributesNode.PrependChild(attNode);
                    }
                }
            }
            finally
            {
                if ((attEnumerator != null))
                {
                    attEnumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Scans the direct "attribute" children in document order and returns the first one whose
        /// "attribute" value equals attName exactly (case-sensitive); it returns null when nothing
        /// matches.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        XmlNode MemberXmlNode(String attName, XmlNode referencedAttributesNode) {
            XmlNode attNode, response;
            System.Collections.IEnumerator enumerator;
            response = null;
            enumerator = referencedAttributesNode.SelectNodes("attribute").GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    attNode = ((XmlNode)(enumerator.Current));
                    if ((attName == attNode.Attributes["attribute"].Value))
                    {
                        response = attNode;
                        break;
                    }
                }
            }
            finally
            {
                System.IDisposable disposable = (enumerator as System.IDisposable);
                if ((disposable != null))
                {
                    disposable.Dispose();
                }
            }
        
            return response;
        }

        /// <summary>
        /// Converts a user-defined tab whose wcname names a web panel into a "userDefined" tab with
        /// an object reference and an argument list. Arguments that are neither model attributes
        /// nor variables are reported as expressions.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            String objectName;
            String message;
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // After the rename, the web panel name is read from gxobject, and every later step
            // uses that attribute.
            this.RenameAttribute(entityManagerTab, "wcname", "gxobject");
            objectName = this.RemoveK2BPrefixFromName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            // The existence check uses "H" plus the prefix-stripped name. When that web panel is
            // missing, gxobject is pointed at the dummy web panel, so the reference conversion
            // below still has an object to resolve.
            if ((WebPanel.Get(this.currentModel, new QualifiedName(("H" + objectName))) == null))
            {
                message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = this._dummyWebPanelObject.Name;
                LogWarning(message);
                this.LogInstanceError(entityManagerTab, message);
            }

            // The child nodes are renamed before their parent: the "parameters/parameter" path
            // would no longer match once "parameters" had become "arguments".
            this.ConvertToObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
            this.WrapChildNodes(entityManagerTab, "parameters/parameter", "name", "value");
            this.RenameNodes(entityManagerTab, "parameters/parameter", "argument");
            this.RenameNodes(entityManagerTab, "parameters", "arguments");

            // A value is accepted when it names an attribute in the model or contains "&", which
            // marks a variable. Anything else is logged as an expression, but the conversion still
            // continues.
            foreach (XmlNode parameterNode in entityManagerTab.SelectNodes("arguments/argument"))
            {
                String value;
                value = parameterNode.Attributes["value"].Value;
                if ((Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, value) == null))
                {
                    if ((value.Contains("&") == false))
                    {
                        this.LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
                    }
                }
            }
        
            this.ConvertTab(entityManagerTab, "userDefined");
        }

        /// <summary>
        /// Always returns a new empty list, so this converter reports no obsolete objects for any
        /// instance.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile) {
            List<KBObjectNameKey> ret;
            ret = new List<KBObjectNameKey>();
            return ret;
        }
    }
}
