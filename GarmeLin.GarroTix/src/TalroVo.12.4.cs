/*
 * Converts tab definitions from an older instance XML into entity-manager tab XML, editing the
 * given XmlElement nodes in place. Grid tabs get a related transaction, default mode attributes, a
 * description copied from the name and a new name that is either "<default>" or "H" plus the web
 * component name. Default-grid tabs instead pull selection attributes and, if absent, a
 * transaction from a separate base instance file. User-defined tabs resolve a web panel, fall back
 * to a dummy object when it is missing, and convert their parameters. State such as currentModel,
 * mainTransactionName, instanceBasePath and the logging methods comes from the PatternImportHelper
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Implements the import for TabType gridAttributes
        /// </summary>
        /// <param name="levelElement"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty string here means the tab has no transaction of its own, which selects the
            // fallback branch below.
            string mainTransactionNameInKB = GetTabTransactionName(entityManagerTab);
            XmlNode entityManagerTabSubsts = null;

            // Fallback: the tab is tied to the instance's main transaction, a warning is logged,
            // and the tab's existing modes child is forced read-only.
            if (mainTransactionNameInKB == "")
            {
                string warning = "View  " + entityManagerNode.Attributes["name"].Value
                    + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value
                    + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, warning);
                mainTransactionNameInKB = mainTransactionInKBName;

                // Each of the four mode attributes is created if missing and then overwritten with
                // "False", so earlier values are discarded in this branch.
                XmlNode instanceModes = entityManagerTab.SelectSingleNode("modes");

                if (instanceModes.Attributes["Insert"] == null)
                {
                    XmlAttribute xmlAttInsert = instanceModes.OwnerDocument.CreateAttribute("Insert");
                    instanceModes.Attributes.Append(xmlAttInsert);
                }
                instanceModes.Attributes["Insert"].Value = "False";

                if (instanceModes.Attributes["Update"] == null)
                {
                    XmlAttribute xmlAttUpdate = instanceModes.OwnerDocument.CreateAttribute("Update");
                    instanceModes.Attributes.Append(xmlAttUpdate);
                }
                instanceModes.Attributes["Update"].Value = "False";

                if (instanceModes.Attributes["Delete"] == null)
                {
                    XmlAttribute xmlAttDelete = instanceModes.OwnerDocument.CreateAttribute("Delete");
                    instanceModes.Attributes.Append(xmlAttDelete);
                }
                instanceModes.Attributes["Delete"].Value = "False";

                if (instanceModes.Attributes["Display"] == null)
                {
                    XmlAttribute xmlAttDisplay = instanceModes.OwnerDocument.CreateAttribute("Display");
                    instanceModes.Attributes.Append(xmlAttDisplay);
                }
                instanceModes.Attributes["Display"].Value = "False";
            }
            else
            {
                // Maps the tab's transaction name to its knowledge base name; for example
                // "Customer" becomes "TCustomer" when no transaction named "Customer" exists.
                mainTransactionNameInKB = GetTransactionNameInKB(mainTransactionNameInKB);
            }

            SetRelatedTransactionInTab(entityManagerTab, mainTransactionNameInKB);

            // Second pass over modes: the element is created if absent, and only missing
            // attributes are added as "False", so values already present are kept; after the
            // fallback branch this pass changes nothing.
            entityManagerTabSubsts = entityManagerTab.SelectSingleNode("modes");

            if (entityManagerTabSubsts == null)
            {
                entityManagerTabSubsts = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(entityManagerTabSubsts);
            }

            if (entityManagerTabSubsts.Attributes["Insert"] == null)
            {
                XmlAttribute xmlAttInsert = entityManagerTabSubsts.OwnerDocument.CreateAttribute("Insert");
                xmlAttInsert.Value = "False";
                entityManagerTabSubsts.Attributes.Append(xmlAttInsert);
            }

            if (entityManagerTabSubsts.Attributes["Update"] == null)
            {
                XmlAttribute xmlAttUpdate = entityManagerTabSubsts.OwnerDocument.CreateAttribute("Update");
                xmlAttUpdate.Value = "False";
                entityManagerTabSubsts.Attributes.Append(xmlAttUpdate);
            }

            if (entityManagerTabSubsts.Attributes["Delete"] == null)
            {
                XmlAttribute xmlAttDelete = entityManagerTabSubsts.OwnerDocument.CreateAttribute("Delete");
                xmlAttDelete.Value = "False";
                entityManagerTabSubsts.Attributes.Append(xmlAttDelete);
            }

            if (entityManagerTabSubsts.Attributes["Display"] == null)
            {
                XmlAttribute xmlAttDisplay = entityManagerTabSubsts.OwnerDocument.CreateAttribute("Display");
                xmlAttDisplay.Value = "False";
                entityManagerTabSubsts.Attributes.Append(xmlAttDisplay);
            }

            // Description takes the original name before the name is overwritten below; swapping
            // these steps would copy the new name instead.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            string defaultTabName = OldDefinition.ExtractTabTransactionName(oldSettingsFile, mainTransactionName, mainTransactionNameInKB);
            string instanceNameInKB = entityManagerTab.Attributes["wcname"].Value;

            // Example: if wcname is "CustomerGeneral" and the old settings give the same default
            // tab name, the name becomes "<default>"; otherwise it becomes "HCustomerGeneral".
            if (instanceNameInKB == defaultTabName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + instanceNameInKB;
            }

            // Finishes with the shared conversion using the "subWorkWith" tab kind.
            Convert(entityManagerTab, "subWorkWith");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        private string GetTransactionNameInKB(string relatedTransactionName)
        {
            // Adds the "T" prefix only when the unprefixed name is not found, and does not check
            // that the prefixed name exists.
            if (this.currentModel.Objects.Get<Transaction>(new QualifiedName(relatedTransactionName)) == null)
                relatedTransactionName = "T" + relatedTransactionName;
            return relatedTransactionName;
        }

        /// <summary>
        /// Process grids referencing a default instance
        /// </summary>
        /// <param name="levelElement"></param>
        /// <param name="entityManagerTab"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument defaultGridDoc = null;
            string defaultGridInstanceFIle = null;
            XmlNode fixedDataAttTemplate = null, selectionNode = null, entityManagerAttrNode = null;

            defaultGridDoc = new XmlDocument();
            // Plain concatenation, so instanceBasePath must already end with a separator; a
            // baseinstance of "Grid1" yields a file named Grid1.GarroTix under that path.
            defaultGridInstanceFIle = this.instanceBasePath + ((XmlElement)entityManagerTab).GetAttribute("baseinstance") + ".GarroTix";

            // A missing base instance file stops the conversion with an ApplicationException.
            if (!System.IO.File.Exists(defaultGridInstanceFIle))
            {
                throw new ApplicationException("Default Grid instance " + defaultGridInstanceFIle + "not found");
            }
            defaultGridDoc.Load(defaultGridInstanceFIle);

            // Attributes and variables in the loaded document are converted before the selection
            // attributes are read, so the copied nodes already carry converted names.
            ConvertAttributesAndVariables(defaultGridDoc);

            // Takes the first selection/attributes element anywhere in the base document; if there
            // is none, an exception is thrown.
            fixedDataAttTemplate = (System.Xml.XmlNode)defaultGridDoc.SelectSingleNode("//selection/attributes");

            if (fixedDataAttTemplate == null)
            {
                throw new ApplicationException("Default Grid instance " + defaultGridInstanceFIle + " doesn´t have selection node");
            }

            // The template is reordered before it is imported, so the copy placed in the tab
            // already has the fixed data and key attributes at its end.
            FixDefaultGridAttributes((XmlNode)levelElement.SelectSingleNode("view/fixedData"), fixedDataAttTemplate);

            // Deep import into the tab's own document, needed because nodes owned by another
            // XmlDocument cannot be inserted directly.
            entityManagerAttrNode = entityManagerTab.OwnerDocument.ImportNode(fixedDataAttTemplate, true);

            XmlNode entityManagerAttrNode1 = ((System.Xml.XmlNode)entityManagerTab.SelectSingleNode("attributes"));

            // When the tab already has an attributes child, both are kept and the imported one
            // comes first.
            if (entityManagerAttrNode1 != null)
            {
                entityManagerTab.InsertBefore(entityManagerAttrNode, entityManagerAttrNode1);
            }
            else
            {
                entityManagerTab.AppendChild(entityManagerAttrNode);
            }

            // The base instance's transaction is copied only when the tab has none of its own.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                selectionNode = (System.Xml.XmlNode)defaultGridDoc.SelectSingleNode("Pattern/instance/transaction");

                if (selectionNode != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(selectionNode, true));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            // Looks up the main transaction by name and then with the "T" prefix, matching the
            // naming rule in GetTransactionNameInKB.
            Transaction relatedTrn = (Transaction)this.currentModel.Objects.Get<Transaction>(new QualifiedName(mainTransactionName));

            if (relatedTrn == null)
            { // Search for substituted name in the KB
                relatedTrn = (Transaction)this.currentModel.Objects.Get<Transaction>(new QualifiedName("T" + mainTransactionName));
            }

            if (fixedData != null)
            {
                // AppendChild on a node that is already a child moves it to the end, so this loop
                // reorders the template: matching attributes go to the end in fixed data order,
                // and the template gains no new nodes.
                foreach (System.Xml.XmlNode attribute in fixedData.SelectNodes("attributes/attribute"))
                {
                    XmlNode node = MemberXmlNode(attribute.Attributes["attribute"].Value, referencedAttributesNode);
                    if (node != null)
                    {
                        referencedAttributesNode.AppendChild(node);
                    }
                }
            }


            // Primary key attributes are then moved after the fixed data ones; a key also listed
            // in fixed data ends up after them.
            foreach (TransactionAttribute key in relatedTrn.Structure.Root.PrimaryKey)
            {
                // Key names are built in the same class-prefix, dash, knowledge base name form
                // used by the template's attribute values.
                XmlNode node = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + MakeItKBName(key.Attribute.ToString()), referencedAttributesNode);

                if (node != null)
                {
                    referencedAttributesNode.AppendChild(node);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            // Returns the first direct attribute child whose "attribute" value equals attName
            // exactly, case-sensitive, or null when none matches.
            XmlNode result = null;

            foreach (XmlNode attributeNode in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == attributeNode.Attributes["attribute"].Value)
                {
                    result = attributeNode;
                    break;
                }
            }
            return result;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.SetAttribute("description", entityManagerTab.GetAttribute("name"));

            // The web component name moves to a gxobject attribute, which the following lookup and
            // WCConversion read.
            RenameAttribute(entityManagerTab, "wcname", "gxobject");

            string gxObjectInKBName = MakeItKBName(entityManagerTab.GetAttribute("gxobject").ToString());
            // The warning is built before any replacement, so it names the object that was asked
            // for, not the dummy.
            string warning = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.GetAttribute("gxobject").ToString());
            // User-defined web panels are looked up under their knowledge base name with an "H"
            // prefix.
            WebPanel webPanel = currentModel.Objects.Get<WebPanel>(new QualifiedName("H" + gxObjectInKBName));

            // When the panel is missing, gxobject points to the dummy web panel and the problem is
            // logged both as a general warning and as an error on the instance.
            if (webPanel == null)
            {
                entityManagerTab.SetAttribute("gxobject", _dummyWebPanelObject.ToString());
                LogWarning(warning);
                LogInstanceError(entityManagerTab, warning);
            }

            WCConversion(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);

            // Parameters are converted in three steps that each target a different node path or
            // attribute set; they are applied in this order before the arguments are checked.
            ConvertParameters(entityManagerTab, "parameters/parameter", "name", "value");

            ConvertParameters(entityManagerTab, "parameters/parameter", "argument");

            ConvertParameters(entityManagerTab, "parameters", "arguments");

            XmlNodeList xmlNodeList = entityManagerTab.SelectNodes("arguments/argument");

            // Each argument that is a model attribute or contains "&" (a variable) is accepted;
            // any other value is reported as an expression on the instance, though conversion
            // continues.
            foreach (XmlNode argument in xmlNodeList)
            {
                string argValue = argument.Attributes["value"].Value;
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argValue) != null)
                {
                    continue;
                }
                if (argValue.Contains("&"))
                {
                    continue;
                }
                LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argValue));
            }

            // Finishes with the shared conversion using the "userDefined" tab kind.
            Convert(entityManagerTab, "userDefined");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Collections.Generic.IEnumerable<Jalnora.Architecture.Common.Objects.KBObjectNameKey> GetObsoleteObjects(Jalnora.Packages.Patterns.Objects.PatternInstance instance, Jalnora.Packages.Patterns.Custom.OldInstanceFile instanceFile)
        {
            // This helper reports no obsolete objects: it always returns a new empty list.
            return new List<KBObjectNameKey>();
        }
    }
}
