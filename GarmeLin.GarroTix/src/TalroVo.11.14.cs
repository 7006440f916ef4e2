/*
 * Converts the tab elements of an imported entity-manager level into the pattern's XML form,
 * editing each tab XmlElement in place. ConvertGridTab works out the tab's transaction, falls back
 * to the main transaction with every mode switched off, fills in missing mode attributes and
 * renames the tab. ConvertDefaultGridTab loads a separate default-grid instance file, uses
 * FixDefaultGridAttributes and MemberXmlNode to strip fixed-data and primary-key attributes from
 * its selection, and then copies that selection into the tab. ConvertUserDefinedTab maps a
 * web-panel reference and its parameters. Model lookups retry names with an "H" or "T" prefix, and
 * most problems are logged instead of stopping the import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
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
    /// Reads fields it doesn't declare, such as currentModel, mainTransactionName,
    /// mainTransactionInKBName, oldSettingsFile and instanceBasePath, alongside the helpers of
    /// PatternImportHelper.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty result means the tab has no transaction of its own, and that case takes the
            // fallback branch below.
            string transactionName = GetTabTransactionName(entityManagerTab);

            if (transactionName != "")
            {
                // Resolves the name against the model, so "Customer" becomes "TCustomer" when no
                // object named "Customer" exists.
                transactionName = GetTransactionNameInKB(transactionName);
            }
            else
            {
                LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.SelectSingleNode("@name").InnerText + " Tab Code: " + entityManagerTab.SelectSingleNode("@name").InnerText + " ObjectName: " + entityManagerTab.SelectSingleNode("@wcname").InnerText + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
                // In the fallback the tab uses the main transaction's knowledge-base name, and all
                // four modes are then forced to "False", overwriting any values already present.
                transactionName = mainTransactionInKBName;

                XmlNode tabModesNode = entityManagerTab.SelectSingleNode("modes");
                if (tabModesNode.Attributes["Insert"] == null)
                {
                    tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute("Insert"));
                }
                tabModesNode.Attributes["Insert"].InnerText = "False";
                if (tabModesNode.Attributes["Update"] == null)
                {
                    tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute("Update"));
                }
                tabModesNode.Attributes["Update"].InnerText = "False";
                if (tabModesNode.Attributes["Delete"] == null)
                {
                    tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute("Delete"));
                }
                tabModesNode.Attributes["Delete"].InnerText = "False";
                if (tabModesNode.Attributes["Display"] == null)
                {
                    tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute("Display"));
                }
                tabModesNode.Attributes["Display"].InnerText = "False";
            }

            // Writes the resolved name, which may be the main transaction, into the tab before the
            // mode defaults below are applied.
            SetRelatedTransactionInTab(entityManagerTab, transactionName);

            // Here a missing mode attribute gets "False" but an existing value is kept, unlike the
            // fallback branch, so a tab with its own transaction and Insert="True" keeps that
            // value.
            XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }
            if (modesNode.Attributes["Insert"] == null)
            {
                XmlAttribute insertAtt = modesNode.OwnerDocument.CreateAttribute("Insert");
                insertAtt.InnerText = "False";
                modesNode.Attributes.Append(insertAtt);
            }
            if (modesNode.Attributes["Update"] == null)
            {
                XmlAttribute updateAtt = modesNode.OwnerDocument.CreateAttribute("Update");
                updateAtt.InnerText = "False";
                modesNode.Attributes.Append(updateAtt);
            }
            if (modesNode.Attributes["Delete"] == null)
            {
                XmlAttribute deleteAtt = modesNode.OwnerDocument.CreateAttribute("Delete");
                deleteAtt.InnerText = "False";
                modesNode.Attributes.Append(deleteAtt);
            }
            if (modesNode.Attributes["Display"] == null)
            {
                XmlAttribute displayAtt = modesNode.OwnerDocument.CreateAttribute("Display");
                displayAtt.InnerText = "False";
                modesNode.Attributes.Append(displayAtt);
            }

            // The description takes the original name before @name is overwritten below; reversing
            // these two steps would copy the new name instead.
            entityManagerTab.SelectSingleNode("@description").InnerText = entityManagerTab.SelectSingleNode("@name").InnerText;

            // A web component matching the default name that the old settings give for this
            // transaction pair becomes "<default>"; any other becomes "H" plus its name, for
            // example wcname "CustomerTab" gives "HCustomerTab".
            string defaultTabObjectName = oldSettingsFile.GetTabObjectName(mainTransactionName, transactionName);
            string objName = entityManagerTab.SelectSingleNode("@wcname").InnerText;

            if (string.Equals(objName, defaultTabObjectName))
            {
                entityManagerTab.SelectSingleNode("@name").InnerText = "<default>";
            }
            else
            {
                entityManagerTab.SelectSingleNode("@name").InnerText = "H" + objName;
            }

            // Property conversion with the "subWorkWith" set runs last, after the tab's name and
            // modes are final.
            ConvertProperties(entityManagerTab, "subWorkWith");
        }

        /// <summary>
        /// Update the related transaction name 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTransactionNameInKB(string relatedTransactionName)
        {
            // A name found in the model is returned as is; otherwise the "T"-prefixed name is
            // returned without checking that it exists.
            if (currentModel.GetObject(new QualifiedName("", relatedTransactionName)) == null){
                relatedTransactionName = "T" + relatedTransactionName;
            }

            return relatedTransactionName;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlNode importedSelection;
            XmlNode importedNode;
            string defaultGridObjectName;
            XmlDocument defaultObjXml;
            XmlNode instanceTransaction;

            // find selection node of linked default grid master instance
            defaultObjXml = new XmlDocument();
            // The default grid instance is read from
            // "<instanceBasePath>/<baseinstance>.GarroTix"; a missing file or one without
            // a selection node stops the import with an ApplicationException.
            defaultGridObjectName = Path.Combine(instanceBasePath, entityManagerTab.SelectSingleNode("@baseinstance").InnerText) + ".GarroTix";
            if (!File.Exists(defaultGridObjectName))
            {
                throw new ApplicationException("Default Grid instance " + defaultGridObjectName + "not found");
            }
            defaultObjXml.Load(defaultGridObjectName);
            // convert variables and attributes
            ConvertAttributesAndVariables(defaultObjXml);
            // find selection
            importedSelection = defaultObjXml.SelectSingleNode("//selection/attributes");
            if (importedSelection == null)
            {
                throw new ApplicationException("Default Grid instance " + defaultGridObjectName + " doesn´t have selection node");
            }

            // Filtering runs on the loaded document before the import, so the tab receives the
            // selection with fixed-data and key attributes already removed.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), importedSelection);

            // A deep ImportNode is needed because the selection belongs to another XmlDocument; an
            // existing attributes child is replaced whole, not merged.
            importedNode = entityManagerTab.OwnerDocument.ImportNode(importedSelection, true);
            if (entityManagerTab.SelectSingleNode("attributes") == null)
            {
                entityManagerTab.AppendChild(importedNode);
            }
            else
            {
                entityManagerTab.ReplaceChild(importedNode, entityManagerTab.SelectSingleNode("attributes"));
            }

            // Adding selection level transaction
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                // The instance's transaction is copied only when the tab lacks one, and nothing is
                // added when the instance has none either.
                instanceTransaction = defaultObjXml.SelectSingleNode("Pattern/instance/transaction");
                if (instanceTransaction != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceTransaction, true));
                }
            }
        }

        /// <summary>
        /// Removes from the selection every attribute listed in the fixed data and every
        /// primary-key attribute of the main transaction, which is looked up first by its name and
        /// then with a "T" prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Transaction transaction;

            transaction = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
            if (transaction == null)
            {
                transaction = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
            }
            if (fixedData != null)
            {
                foreach (XmlNode xmlNode in fixedData.SelectNodes("attributes/attribute"))
                {
                    // Fixed-data entries are matched by the exact text of their @attribute value.
                    XmlNode att = MemberXmlNode(xmlNode.SelectSingleNode("@attribute").InnerText, referencedAttributesNode);
                    if (att != null)
                    {
                        referencedAttributesNode.RemoveChild(att);
                    }
                }
            }
            foreach (TransactionAttribute att in transaction.Structure.Root.PrimaryKey)
            {
                // add transaction key attribute
                XmlNode actualAtt = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + GetMappedValue(att.Attribute.ToString()), referencedAttributesNode);
                if (actualAtt != null)
                {
                    referencedAttributesNode.RemoveChild(actualAtt);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            foreach (XmlNode att in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == att.SelectSingleNode("@attribute").InnerText)
                {
                    return att;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the name into the description, renames the wcname property to gxobject, then
        /// checks the panel in the model under an "H" prefix; an unknown panel is replaced by
        /// _dummyWebPanelObject and reported both as a warning and as an instance error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            string webPanelName;
            string warningMessage;

            entityManagerTab.SelectSingleNode("@description").InnerText = entityManagerTab.SelectSingleNode("@name").InnerText;

            ConvertProperty(entityManagerTab, "wcname", "gxobject");

            webPanelName = GetMappedValue(entityManagerTab.SelectSingleNode("@gxobject").InnerText.ToString());
            if (currentModel.GetObject(new QualifiedName("H" + webPanelName)) == null)
            {
                warningMessage = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.SelectSingleNode("@gxobject").InnerText.ToString());
                entityManagerTab.SelectSingleNode("@gxobject").InnerText = _dummyWebPanelObject.ToString();
                LogWarning(warningMessage);
                LogInstanceError(entityManagerTab, warningMessage);
            }
            // Runs after any dummy substitution, so it receives either the mapped original name or
            // the dummy object.
            SetGxObject(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);

            // Parameter values are converted first, then the argument of each parameter, then the
            // parameters node into arguments, the form the check below reads.
            ConvertParameterValues(entityManagerTab, "parameters/parameter", "name", "value");

            //Convertes default arguments from condition attributes to just attributes
            ConvertParameters(entityManagerTab, "parameters/parameter", "argument");

            ConvertParameters(entityManagerTab, "parameters", "arguments");

            // Each converted argument value that is neither a model object name nor a variable
            // starting with "&" is treated as an expression and reported, for example "CustomerId
            // + 1".
            foreach (XmlNode arg in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string arguement = arg.SelectSingleNode("@value").InnerText;
                if (currentModel.GetObject(arguement) == null && !arguement.StartsWith("&"))
                {
                    LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", arguement));
                }
            }

            // Property conversion with the "userDefined" set runs after the gxobject and arguments
            // are settled.
            ConvertProperties(entityManagerTab, "userDefined");
        }

        /// <summary>
        /// Returns a new empty list, so no objects are reported as obsolete for any instance or
        /// instance file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            return new List<Jalnora.Architecture.Common.Objects.KBObjectNameKey>();
        }
    }
}
