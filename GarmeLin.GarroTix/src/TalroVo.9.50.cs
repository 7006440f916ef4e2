/*
 * Rewrites tab elements of a pattern instance XML document in place while importing, handling
 * three kinds of tab: grid tabs, default grid tabs loaded from a separate instance file, and
 * user-defined web panel tabs. All three read fields inherited from PatternImportHelper: the main
 * transaction name, the current model, the instance base path and the old settings file. The
 * default grid path reorders the grid's attribute nodes through FixDefaultGridAttributes, which
 * finds each node with MemberXmlNode. The grid and user-defined paths end by calling SetTabType,
 * and GetObsoleteObjects reports no objects.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper whose conversion methods each take a tab element and change its attributes and
	/// children directly, so callers see the results in the same document.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Turns a grid tab into a "subWorkWith" tab. It settles the tab's transaction and its mode
		/// flags, then renames the tab according to whether its web component is the default one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            string mainTransactionName2;
            XmlNode modesNode;
            string webComponentName;
            string defaultWebComponentName;
            string warning;
            XmlNode modesgridNode;
            XmlAttribute insertAttribute;
            XmlAttribute updateAttribute;
            XmlAttribute deleteAttribute;
            XmlAttribute displayAttribute;
            mainTransactionName2 = GetTabTransactionName(entityManagerTab);
            // With no transaction of its own, the tab falls back to the instance's main
            // transaction. In that case all four mode flags are forced to "False", overwriting any
            // existing values.
            if (mainTransactionName2.Equals(""))
            {
                warning = "View  " + entityManagerNode.Attributes["name"].Value +
                          " Tab Code: " + entityManagerTab.Attributes["name"].Value +
                          " ObjectName: " + entityManagerTab.Attributes["wcname"].Value +
                          ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, warning);
                mainTransactionName2 = mainTransactionName;
                modesgridNode = entityManagerTab.SelectSingleNode("modes");

                /// INSERT
                if (modesgridNode.Attributes["Insert"] == null)
                {
                    insertAttribute = modesgridNode.OwnerDocument.CreateAttribute("Insert");
                    modesgridNode.Attributes.Append(insertAttribute);
                }
                modesgridNode.Attributes["Insert"].Value = "False";
                ///END INSERT

                /// UPDATE
                if (modesgridNode.Attributes["Update"] == null)
                {
                    updateAttribute = modesgridNode.OwnerDocument.CreateAttribute("Update");
                    modesgridNode.Attributes.Append(updateAttribute);
                }
                modesgridNode.Attributes["Update"].Value = "False";
                /// END UPDATE

                /// DELETE
                if (modesgridNode.Attributes["Delete"] == null)
                {
                    deleteAttribute = modesgridNode.OwnerDocument.CreateAttribute("Delete");
                    modesgridNode.Attributes.Append(deleteAttribute);
                }
                modesgridNode.Attributes["Delete"].Value = "False";
                /// END DELETE

                /// DISPLAY
                if (modesgridNode.Attributes["Display"] == null)
                {
                    displayAttribute = modesgridNode.OwnerDocument.CreateAttribute("Display");
                    modesgridNode.Attributes.Append(displayAttribute);
                }
                modesgridNode.Attributes["Display"].Value = "False";
                /// END DISPLAY
            }

            // From here the mode flags only get defaults: an attribute that already exists keeps
            // its value, and a missing one is created as "False".
            SetRelatedTransactionInTab(entityManagerTab, mainTransactionName2);
            modesNode = entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }

            /// INSERT
            if (modesNode.Attributes["Insert"] == null)
            {
                insertAttribute = modesNode.OwnerDocument.CreateAttribute("Insert");
                insertAttribute.Value = "False";
                modesNode.Attributes.Append(insertAttribute);
            }
            ///END INSERT

            /// UPDATE
            if (modesNode.Attributes["Update"] == null)
            {
                updateAttribute = modesNode.OwnerDocument.CreateAttribute("Update");
                updateAttribute.Value = "False";
                modesNode.Attributes.Append(updateAttribute);
            }
            /// END UPDATE

            /// DELETE
            if (modesNode.Attributes["Delete"] == null)
            {
                deleteAttribute = modesNode.OwnerDocument.CreateAttribute("Delete");
                deleteAttribute.Value = "False";
                modesNode.Attributes.Append(deleteAttribute);
            }
            /// END DELETE

            /// DISPLAY
            if (modesNode.Attributes["Display"] == null)
            {
                displayAttribute = modesNode.OwnerDocument.CreateAttribute("Display");
                displayAttribute.Value = "False";
                modesNode.Attributes.Append(displayAttribute);
            }
            /// END DISPLAY

            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // The default component name comes from the old settings for the pair of main
            // transaction and tab transaction. When the tab fell back above, both arguments are
            // the main transaction name.
            defaultWebComponentName = oldSettingsFile.GetTabWebComponentName(mainTransactionName, mainTransactionName2);
            webComponentName = entityManagerTab.Attributes["wcname"].Value;
            // For example, a wcname of "Orders" that is not the default gives the name "HOrders".
            // A wcname equal to the default gives "<default>".
            if (webComponentName.Equals(defaultWebComponentName))
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            }
            SetTabType(entityManagerTab, "subWorkWith");
        }

        /// <summary>
        /// Method executed when the tab provides the default grid data
        /// </summary>
        /// <param name="levelElement">XMlElement whose name is level </param>
        /// <param name="entityManagerTab">XMlElement whose name is tab</param>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument gridInstanceXmlDefinition = null;
            string gridInstanceDefinitionPath;
            XmlNode settingsGridNode, selectionGridNode, transactionGridNode;
            gridInstanceXmlDefinition = new XmlDocument();
            // The grid definition is read from a separate instance file named after the tab's
            // "baseinstance" value plus the ".GarroTix" extension; a missing file or a
            // file without "selection/attributes" aborts the import with an exception.
            gridInstanceDefinitionPath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
            if (!File.Exists(gridInstanceDefinitionPath))
            {
                throw new ApplicationException("Default Grid instance " + gridInstanceDefinitionPath + "not found");
            }
            gridInstanceXmlDefinition.Load(gridInstanceDefinitionPath);
            // Attributes and variables are converted across the whole loaded grid document before
            // its selection node is read. The reordering and copying below therefore work on
            // converted values.
            ConvertAttributesAndVariables(gridInstanceXmlDefinition);
            // The "//" path takes the first selection/attributes element found anywhere in the
            // file.
            selectionGridNode = gridInstanceXmlDefinition.SelectSingleNode("//selection/attributes");
            if (selectionGridNode == null)
            {
                throw new ApplicationException("Default Grid instance " + gridInstanceDefinitionPath + " doesn´t have selection node");
            }
            // Reordering happens in the loaded grid document before ImportNode. The deep copy made
            // next then carries the new order into the tab's document.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionGridNode);
            settingsGridNode = entityManagerTab.OwnerDocument.ImportNode(selectionGridNode, true);
            // The tab ends up with exactly one imported attributes child: an existing one is
            // replaced and a missing one is appended.
            if (entityManagerTab.SelectSingleNode("attributes") == null)
            {
                entityManagerTab.AppendChild(settingsGridNode);
            }
            else
            {
                entityManagerTab.ReplaceChild(settingsGridNode, entityManagerTab.SelectSingleNode("attributes"));
            }
            // A transaction already on the tab is kept. Only a tab without one takes the grid
            // file's Pattern/instance/transaction, and only if that node exists.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                transactionGridNode = gridInstanceXmlDefinition.SelectSingleNode("Pattern/instance/transaction");
                if (transactionGridNode != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionGridNode, true));
                }
            }
        }

		/// <summary>
		/// Moves selected attribute nodes to the end of referencedAttributesNode. Fixed-data
		/// attributes go first, in fixedData order, then the main transaction's primary key
		/// attributes. Nodes that match neither keep their original relative order at the front.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Guid attributeClass = ObjClass.Attribute;
            Transaction mainTransactionObject = null;
            XmlNode attReferenceNode;
            // If no transaction has the main name, the name with a "T" prefix is tried, e.g.
            // "Customer" then "TCustomer".
            mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTransactionObject == null)
            {
                mainTransactionObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }
            if (fixedData != null)
            {
                // The fixed-data values are compared as they are, without mapping or prefixing.
                foreach (System.Xml.XmlNode attribute in fixedData.SelectNodes("attributes/attribute"))
                {
                    attReferenceNode = MemberXmlNode(attribute.Attributes["attribute"].Value, referencedAttributesNode);
                    if (attReferenceNode != null)
                    {
                        // AppendChild on a node that is already a child of this parent removes it
                        // from its old position first, so the node is moved, not duplicated.
                        referencedAttributesNode.AppendChild(attReferenceNode);
                    }
                }
            }
            // Key attributes are matched by the attribute class Guid in its default string form,
            // then "-", then the mapped attribute name. An attribute that is both fixed and a key
            // ends up in its key position, since this loop runs last.
            foreach (TransactionAttribute transactionAttribute in mainTransactionObject.Structure.Root.PrimaryKey)
            {
                attReferenceNode = MemberXmlNode(attributeClass.ToString() + "-" + GetMappedName(transactionAttribute.Attribute.Name), referencedAttributesNode);
                if (attReferenceNode != null)
                {
                    referencedAttributesNode.AppendChild(attReferenceNode);
                }
            }
        }

		/// <summary>
		/// Linear search over the direct "attribute" children. It returns the first whose
		/// "attribute" value equals attName exactly (case-sensitive), or null when none matches.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            XmlNode attReferenceNode;
            foreach (XmlNode attNode in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName.Equals(attNode.Attributes["attribute"].Value))
                {
                    attReferenceNode = attNode;
                    return attReferenceNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Method executed when the tab is User Defined web panel
        /// </summary>
        /// <param name="levelElement">XmlElement whose name is level</param>
        /// <param name="entityManagerTab">XmlElement whose name is tab</param>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            string panelName;
            string warning;
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // The wcname value is mapped onto gxobject before that attribute is read on the next
            // line.
            MapTagValueValue(entityManagerTab, "wcname", "gxobject");
            panelName = GetMappedName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            // The lookup uses the "H" prefix plus the mapped name. When no such web panel exists,
            // gxobject is pointed at the dummy web panel so the conversion below still has an
            // object to reference, and the problem is logged both as a warning and as an instance
            // error.
            if (WebPanel.Get(currentModel, new QualifiedName("H" + panelName)) == null)
            {
                warning = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(warning);
                LogInstanceError(entityManagerTab, warning);
            }
            ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
            // These three mappings run in order. The parameter names and values are mapped first,
            // then parameter elements become argument elements, then the parameters container
            // becomes arguments, which is the path the loop below reads.
            MapTagAttributeValue(entityManagerTab, "parameters/parameter", "name", "value");
            MapInTabLevel(entityManagerTab, "parameters/parameter", "argument");
            MapInTabLevel(entityManagerTab, "parameters", "arguments");
            // Each argument value is looked up as an attribute name in the model. A value that is
            // not an attribute and contains no "&" is reported as an expression. A value
            // containing "&" is not reported.
            foreach (XmlNode param in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string argument = param.Attributes["value"].Value;
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argument) == null)
                {
                    if (!argument.Contains("&"))
                    {
                        LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argument));
                    }
                }
            }
            SetTabType(entityManagerTab, "userDefined");
        }

		/// <summary>
		/// Returns a new empty list on every call, so no object is reported as obsolete for any
		/// instance.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            List<KBObjectNameKey> obsoleteObjects = new List<KBObjectNameKey>();
            return obsoleteObjects;
        }
	}
}
