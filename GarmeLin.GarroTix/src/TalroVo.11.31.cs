/*
 * Converts the tab definitions of an older pattern instance XML into the entity manager tab
 * format, one tab element at a time, editing the XML in place. A grid tab gets its related
 * transaction, a full set of mode flags, a description and a name, and is marked as a subWorkWith
 * tab. A default grid tab copies its selection attributes from a separate base instance file,
 * pruned by FixDefaultGridAttributes. A user defined tab has its web component checked against the
 * knowledge base and its parameters turned into arguments. All of them use state inherited from
 * PatternImportHelper, such as mainTransactionName, currentModel, oldSettingsFile and
 * instanceBasePath.
 */
using System;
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
    /// The fields and helpers used here without a declaration (logging, renaming, name formatting,
    /// the model and settings) come from PatternImportHelper.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // An empty string means the tab names no transaction, which sends it down the fallback
            // path below.
            string transactionName = GetTabTransactionName(entityManagerTab);

            if (transactionName == "")
            {
                string warning = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, warning);
                // The fallback is the instance's main transaction, and the warning above asks the
                // user to check that choice.
                transactionName = (string)mainTransactionName;

                XmlNode legacyTabModes = entityManagerTab.SelectSingleNode("modes");
                // In this fallback branch every mode is forced to "False", overwriting any value
                // already present, so the tab allows no operation on the assumed transaction.
                foreach (string mode in new string[] { "Insert", "Update", "Delete", "Display" })
                {
                    if (legacyTabModes.Attributes[mode] == null)
                    {
                        legacyTabModes.Attributes.Append(legacyTabModes.OwnerDocument.CreateAttribute(mode));
                    }
                    legacyTabModes.Attributes[mode].Value = "False";
                }
            }

            SetRelatedTransactionInTab(entityManagerTab, transactionName);

            // When a transaction was found, the tab may have no modes element at all, so one is
            // created here before the loop fills it.
            XmlNode entityManagerTabModes = entityManagerTab.SelectSingleNode("modes");
            if (entityManagerTabModes == null)
            {
                entityManagerTabModes = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(entityManagerTabModes);
            }

            // Mode values already present are left as they are; only absent ones are added.
            foreach (string mode in new string[] { "Insert", "Update", "Delete", "Display" })
            {
                // Any mode attribute still missing is added with the value "False".
                if (entityManagerTabModes.Attributes[mode] == null)
                {
                    XmlAttribute modeAttribute = entityManagerTabModes.OwnerDocument.CreateAttribute(mode);
                    modeAttribute.Value = "False";
                    entityManagerTabModes.Attributes.Append(modeAttribute);
                }
            }

            // The description must be copied from the name before the name is rewritten below, or
            // the original tab name would be lost.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            // Example: if the settings give "X" as the default web component for this transaction
            // pair and wcname is also "X", the name becomes "<default>"; if wcname is "Y", it
            // becomes "HY".
            string defaultWebComponentName = oldSettingsFile.GetTabWebComponentName(mainTransactionName, transactionName);
            string webComponentName = entityManagerTab.Attributes["wcname"].Value;
            if (webComponentName == defaultWebComponentName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
            }

            SetTabType(entityManagerTab, "subWorkWith");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            string xmlFileName;
            XmlDocument xmlDocument;
            XmlNode xmlSelectionAttributes;
            XmlNode xmlNewNode;
            XmlNode xmlTabTransactionRefNode;

            xmlDocument = new XmlDocument();
            // The base instance is read from its own file beside this one, named after the
            // "baseinstance" value with the ".GarroTix" extension. If the file is
            // missing, the conversion stops with an exception.
            xmlFileName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
            if (!File.Exists(xmlFileName))
            {
                throw new ApplicationException("Default Grid instance " + xmlFileName + "not found");
            }

            xmlDocument.Load(xmlFileName);
            // The loaded document is converted as a whole before any node is read from it.
            ConvertAttributesAndVariables(xmlDocument);

            // The "//" path finds the first selection/attributes element anywhere in the base
            // instance.
            xmlSelectionAttributes = xmlDocument.SelectSingleNode("//selection/attributes");

            if (xmlSelectionAttributes == null)
            {
                throw new ApplicationException("Default Grid instance " + xmlFileName + " doesn´t have selection node");
            }

            // fixedData is null when the level has no view/fixedData; FixDefaultGridAttributes
            // then only strips primary key attributes.
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), xmlSelectionAttributes);

            // ImportNode makes a deep copy owned by the tab's document, which is needed before it
            // can be appended or swapped in.
            xmlNewNode = entityManagerTab.OwnerDocument.ImportNode(xmlSelectionAttributes, true);
            // The tab ends with one attributes child: the imported one is appended, or it takes
            // the place of the existing one.
            if (entityManagerTab.SelectSingleNode("attributes") == null)
            {
                entityManagerTab.AppendChild(xmlNewNode);
            }
            else
            {
                entityManagerTab.ReplaceChild(xmlNewNode, entityManagerTab.SelectSingleNode("attributes"));
            }

            // A transaction reference from the base instance is only copied when the tab has none
            // of its own.
            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                xmlTabTransactionRefNode = xmlDocument.SelectSingleNode("Pattern/instance/transaction");
                if (xmlTabTransactionRefNode != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(xmlTabTransactionRefNode, true));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Transaction trn;

            // The main transaction is looked up by its name first and then with a "T" prefix, e.g.
            // "Customer" and then "TCustomer".
            trn = Transaction.Get(currentModel, new QualifiedName((string)mainTransactionName));
            if (trn == null)
            {
                trn = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            if (fixedData != null)
            {
                // Each attribute listed as fixed data on the level is removed from the copied
                // selection, so it is not shown again in the grid.
                foreach (XmlNode xmlAttribute in fixedData.SelectNodes("attributes/attribute"))
                {
                    XmlNode referencedNode = MemberXmlNode(xmlAttribute.Attributes["attribute"].Value, referencedAttributesNode);
                    if (referencedNode != null)
                    {
                        referencedAttributesNode.RemoveChild(referencedNode);
                    }
                }
            }

            // Attributes of the root level's primary key are removed too; the lookup key is the
            // attribute object class name, a hyphen and the formatted attribute name. Only the
            // first matching node for each key is removed.
            foreach (TransactionAttribute trnAtt in ((TransactionLevel)trn.Structure.Root).PrimaryKey)
            {
                XmlNode mergeNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + FormatName(trnAtt.Attribute.Name), referencedAttributesNode);

                if (mergeNode == null)
                {
                    continue;
                }

                referencedAttributesNode.RemoveChild(mergeNode);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            // Only direct "attribute" children are scanned, comparing their "attribute" value with
            // an exact, case-sensitive match. The first match wins, and null is returned when
            // nothing matches.
            foreach (XmlNode attribute in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == attribute.Attributes["attribute"].Value)
                {
                    return attribute;
                }
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            string wcName, msg;

            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // From here on the web component name is read from "gxobject".
            ConvertXmlAttribute(entityManagerTab, "wcname", "gxobject");
            wcName = FormatName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            // The web panel is looked up with an "H" prefix, the same prefix ConvertGridTab puts
            // before web component names.
            if (WebPanel.Get(currentModel, new QualifiedName("H" + wcName)) == null)
            {
                msg = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                // A missing panel does not stop the conversion: the tab points at the dummy web
                // panel, and the problem is logged both as a warning and as an instance error.
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(msg);
                LogInstanceError(entityManagerTab, msg);
            }
            ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
            // The parameters are converted first and then renamed to arguments/argument. This
            // order matters because the loop below selects "arguments/argument".
            ConvertXmlNodeToNewXmlNode(entityManagerTab, "parameters/parameter", "name", "value");
            RenameXmlNode(entityManagerTab, "parameters/parameter", "argument");
            RenameXmlNode(entityManagerTab, "parameters", "arguments");
            foreach (XmlNode userDefined in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string argument = userDefined.Attributes["value"].Value;
                // A value that is neither a known attribute nor contains "&" is reported as an
                // expression. An error is logged, but the argument is kept.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argument) == null && !argument.Contains("&"))
                {
                    LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argument));
                }
            }
            SetTabType(entityManagerTab, "userDefined");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            // This conversion reports no obsolete objects, so the returned list is always empty.
            return new List<KBObjectNameKey>();
        }
    }
}
