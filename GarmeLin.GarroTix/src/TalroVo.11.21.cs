using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Converts grid tab intance from GX1 EntityManager to PatternInstance schema
        /// </summary>
        /// <param name="levelElement">element of the related level in schema</param>
        /// <param name="entityManagerTab">grid tab element</param>
        /// <param name="entityManagerNode">node tab element</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string tabTransactionName;
            string defaultTabObjectName;
            string tabObjectName;
            string warningMessage;
            XmlNode newModes;
            XmlNode oldModes;
            XmlAttribute newDisplayModeAttribute, newInsertModeAttribute, newUpdateModeAttribute, newDeleteModeAttribute;
            XmlAttribute oldDisplayModeAttribute, oldInsertModeAttribute, oldUpdateModeAttribute, oldDeleteModeAttribute;

            // An empty name means the tab has no transaction node; the branch below then falls
            // back to the main transaction.
            tabTransactionName = GetTabTransactionName(entityManagerTab);

            //If tab transaction doesn't exist the main transaction is used with every mode disabled.
            if (tabTransactionName == "")
            {
                warningMessage = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " +
                    entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, warningMessage);
                tabTransactionName = mainTransactionName;

                // With the main transaction standing in, every old mode is forced to "False" so
                // the tab allows no operation on that transaction. Each missing attribute is
                // created first so the assignment always has a target.
                oldModes = entityManagerTab.SelectSingleNode("modes");

                if (oldModes.Attributes["Insert"] == null)
                {
                    oldInsertModeAttribute = oldModes.OwnerDocument.CreateAttribute("Insert");
                    oldModes.Attributes.Append(oldInsertModeAttribute);
                }
                oldModes.Attributes["Insert"].Value = "False";

                if (oldModes.Attributes["Update"] == null)
                {
                    oldUpdateModeAttribute = oldModes.OwnerDocument.CreateAttribute("Update");
                    oldModes.Attributes.Append(oldUpdateModeAttribute);
                }
                oldModes.Attributes["Update"].Value = "False";

                if (oldModes.Attributes["Delete"] == null)
                {
                    oldDeleteModeAttribute = oldModes.OwnerDocument.CreateAttribute("Delete");
                    oldModes.Attributes.Append(oldDeleteModeAttribute);
                }
                oldModes.Attributes["Delete"].Value = "False";

                if (oldModes.Attributes["Display"] == null)
                {
                    oldDisplayModeAttribute = oldModes.OwnerDocument.CreateAttribute("Display");
                    oldModes.Attributes.Append(oldDisplayModeAttribute);
                }
                oldModes.Attributes["Display"].Value = "False";
            }

            // This must run after the fallback above so the tab gets the main transaction name
            // when it had none.
            SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

            newModes = entityManagerTab.SelectSingleNode("modes");
            if (newModes == null)
            {
                newModes = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(newModes);
            }

            if (newModes.Attributes["Insert"] == null)
            {
                newInsertModeAttribute = newModes.OwnerDocument.CreateAttribute("Insert");
                newInsertModeAttribute.Value = "False";
                newModes.Attributes.Append(newInsertModeAttribute);
            }

            if (newModes.Attributes["Update"] == null)
            {
                newUpdateModeAttribute = newModes.OwnerDocument.CreateAttribute("Update");
                newUpdateModeAttribute.Value = "False";
                newModes.Attributes.Append(newUpdateModeAttribute);
            }

            if (newModes.Attributes["Delete"] == null)
            {
                newDeleteModeAttribute = newModes.OwnerDocument.CreateAttribute("Delete");
                newDeleteModeAttribute.Value = "False";
                newModes.Attributes.Append(newDeleteModeAttribute);
            }

            if (newModes.Attributes["Display"] == null)
            {
                newDisplayModeAttribute = newModes.OwnerDocument.CreateAttribute("Display");
                newDisplayModeAttribute.Value = "False";
                newModes.Attributes.Append(newDisplayModeAttribute);
            }

            // Copy the description from the name before the name is rewritten below, so the
            // description keeps the original tab code and not the "H" name or "<default>".
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            //Obtain the default tab object name
            defaultTabObjectName = oldSettingsFile.GetDefaultTabObjectName(mainTransactionName, tabTransactionName);
            // wcname is compared with the default tab object name to decide whether the tab is a
            // user tab or the default one.
            tabObjectName = entityManagerTab.Attributes["wcname"].Value;

            //Set New tab names
            if (tabObjectName != defaultTabObjectName)
                entityManagerTab.Attributes["name"].Value = "H" + tabObjectName;
            else
                entityManagerTab.Attributes["name"].Value = "<default>";

            FlagNodeValueIfValueExists(entityManagerTab, "subWorkWith");
        }

        /// <summary>
        /// Converts a Tab that references a Default Grid Tab in GX1 and generates its equivalent in GX2 based on it
        /// </summary>
        /// <param name="levelElement">element of the related level in schema</param>
        /// <param name="entityManagerTab">element of the tab in GX1 EntityManager</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            //In case of a default Grid, we get the selection node from the baseinstance gridxml referenced 
            XmlNode selectionNode;
            //Selection node imported into the tab document
            XmlNode importedSelectionNode;
            //In case of a default Grid, we get the transaction node from the baseinstance gridxml referenced
            XmlNode patchedTransactionNode;
            //Patched Default Grid XML of every model
            XmlDocument patchedDefaultGridXml = new XmlDocument();
            //Path to the gridxml
            string defaultGridxmlPatchedPath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

            if (!File.Exists(defaultGridxmlPatchedPath))
                throw new ApplicationException("Default Grid instance " + defaultGridxmlPatchedPath + "not found");
            patchedDefaultGridXml.Load(defaultGridxmlPatchedPath);
            // Attributes and variables are converted before the selection node is read, so the
            // node copied into the tab holds converted values.
            ConvertAttributesAndVariables(patchedDefaultGridXml);

            selectionNode = patchedDefaultGridXml.SelectSingleNode("//selection/attributes");
            // Without a selection/attributes node there is nothing to copy into the tab, so the
            // conversion stops with an exception.
            if (selectionNode == null)
                throw new ApplicationException("Default Grid instance " + defaultGridxmlPatchedPath + " doesn´t have selection node");
            else
                FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionNode);

            // ImportNode is needed because selectionNode belongs to the base instance document,
            // and XmlNode.AppendChild/ReplaceChild throw when given a node owned by another
            // document.
            importedSelectionNode = entityManagerTab.OwnerDocument.ImportNode(selectionNode, true);
            // When the tab already has an attributes node it is replaced, so the tab never holds
            // two.
            if (entityManagerTab.SelectSingleNode("attributes") == null)
                entityManagerTab.AppendChild(importedSelectionNode);
            else
                //In case of a WwOneToOne Tab level, we import Selection/Attributes in Tab/Attributes
                entityManagerTab.ReplaceChild(importedSelectionNode, entityManagerTab.SelectSingleNode("attributes"));

            //A tab without transaction node takes the one of the default grid instance
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                // The transaction is copied only when the tab has none, so an existing tab
                // transaction is kept.
                patchedTransactionNode = patchedDefaultGridXml.SelectSingleNode("Pattern/instance/transaction");
                if (patchedTransactionNode != null)
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(patchedTransactionNode, true));
            }
        }

        /// <summary>
        /// Fix Grid referenced attributes
        /// Add fixed data attributes
        /// Add keys
        /// </summary>
        /// <param name="fixedData"></param>
        /// <param name="referencedAttributesNode"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            // The main transaction is looked up by its name first, then with a "T" prefix. If
            // neither exists, tran is null and reading its structure below throws.
            Transaction tran = (Transaction)currentModel.Get(new QualifiedName(mainTransactionName));
            if (tran == null)
                tran = (Transaction)currentModel.Get(new QualifiedName("T" + mainTransactionName));

            // A level without view/fixedData adds only the key attributes.
            if (fixedData != null)
            {
                IEnumerator fixedLocationElements = fixedData.SelectNodes("attributes/attribute").GetEnumerator();
                while (fixedLocationElements.MoveNext())
                {
                    XmlNode fixedLocationElement = (XmlNode)fixedLocationElements.Current;

                    // MemberXmlNode returns a child already under referencedAttributesNode, so
                    // AppendChild moves it to the end rather than duplicating it. Fixed data
                    // attributes end up after the other attributes, in fixed data order.
                    XmlNode node = MemberXmlNode(fixedLocationElement.Attributes["attribute"].Value, referencedAttributesNode);
                    if (node != null)
                        referencedAttributesNode.AppendChild(node);
                }
            }

            // Key attributes are moved last, after the fixed data ones. A key that is also in
            // fixed data is moved a second time, so it ends up among the keys.
            foreach (TransactionAttribute key in tran.Structure.Root.PrimaryKey)
            {
                Guid attributeClass = ObjClass.Attribute;
                // The name is built as the attribute class Guid, then "-", then the object name,
                // the same form as the "attribute" values it is compared with.
                XmlNode node = MemberXmlNode(attributeClass.ToString() + "-" + GetObjectNameFromID(key.AttributeId.ToString()), referencedAttributesNode);
                if (node != null)
                    referencedAttributesNode.AppendChild(node);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            // Returns the first matching attribute node, or null when none matches.
            XmlNode xmlnode = null;
            foreach (XmlNode memberNode in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == memberNode.Attributes["attribute"].Value)
                {
                    xmlnode = memberNode;
                    break;
                }
            }
            return xmlnode;
        }

        /// <summary>
        /// Converts user defined webpanel WCB object
        /// </summary>
        /// <param name="levelElement">template element for the WC level</param>
        /// <param name="entityManagerTab">user defined webpanel element</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            string newObjectName;
            string warningMessage;

            // Copied before the attributes are renamed or replaced, so the description keeps the
            // tab name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // The rename must precede the reads of "gxobject" below.
            RenameAttribute(entityManagerTab, "wcname", "gxobject");

            // First, we get the new object name.
            newObjectName = GetObjectNameFromID(entityManagerTab.Attributes["gxobject"].Value.ToString());

            // The web panel is looked up with the "H" prefix added to the resolved object name.
            if (WebPanel.Get(currentModel, new QualifiedName("H" + newObjectName)) == null)
            {
                warningMessage = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                // The reference is replaced with the dummy web panel so the instance still points
                // to an object. The problem is logged both as a general warning and as an error on
                // the instance.
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
                LogWarning(warningMessage);
                LogInstanceError(entityManagerTab, warningMessage);
            }
            //WCWithoutInstanceOjbect -> ChangeID
            RebuildGXObjectNode(entityManagerTab, "gxobject", ObjClass.WebPanel);

            // These three steps run in order. The parameter value is copied first, then the
            // argument and arguments nodes are built from parameter and parameters, and the loop
            // below reads the result.
            CopyNodeAttribute(entityManagerTab, "parameters/parameter", "name", "value");

            //The argument node is a container for each parameter, we need to create a parameter node for each argument node
            UpdateNodes(entityManagerTab, "parameters/parameter", "argument");

            //Make the parameters nodes from the argument node
            UpdateNodes(entityManagerTab, "parameters", "arguments");

            //Get the arguments values of the UserDefined Panel for the instance
            //Make an enumerator for each Argument node value
            IEnumerator userDefinedNodeArgument = entityManagerTab.SelectNodes("arguments/argument").GetEnumerator();
            while (userDefinedNodeArgument.MoveNext())
            {
                string argument = ((XmlNode)userDefinedNodeArgument.Current).Attributes["value"].Value;

                //An argument that is neither an object of the knowledge base nor a variable is an expression
                if (KBObject.Get(currentModel, argument) == null)
                {
                    // A value containing "&" is taken as a variable and produces no error. Only a
                    // value that is neither a knowledge base object nor a variable is reported.
                    if (argument.Contains("&"))
                        continue;

                    LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argument));
                }
            }

            FlagNodeValueIfValueExists(entityManagerTab, "userDefined");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            // Always an empty list, not null, so this import reports no obsolete objects.
            return new List<KBObjectNameKey>();
        }
    }
}
