/*
 * Upgrades pattern instance XML documents in place by rewriting attributes and adding elements.
 * ReplaceUDPCondition scans condition attributes on several node kinds. When a condition is just a
 * udp call, it turns it into an explicit comparison with K2BBoolean.True. AddEntityManager adds an
 * entityManager element with one General component, captioned from the transaction name, unless
 * one already exists. ConverParameters and UpdateTransactionNodeProperties hand most of their work
 * to inherited PatternImportHelper helpers, and the latter also copies normalized instance
 * settings onto the transaction element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;

using System.Windows.Forms;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Inherits the helpers used below (FixVariableBasedOnProperty, FixTransactionName,
    /// MantenerPropiedadUI, EliminarParametrosHidden, LogInstanceWarning) from PatternImportHelper.
    /// </summary>
    class TalroVo:PatternImportHelper
    {
        /// <summary>
        /// A condition matches if its trimmed text is a letter-led dotted call such as
        /// "Customer.udp(&amp;Id)" or a bare "udp(&amp;Id)". The text must end with the closing
        /// parenthesis. A condition that already ends in "= K2BBoolean.True" no longer ends with
        /// ")", so running this twice does not append a second time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            // Reused as scratch for every section; each match test uses only the value just read.
            string formula = string.Empty;

            #region Combo
            //Combo
            foreach (XmlNode node in instanceFile.SelectNodes("//actionInCombo"))
            {
                // Nodes without a condition attribute are skipped rather than throwing.
                if (node.Attributes["condition"] != null)
                {
                    formula = node.Attributes["condition"].Value;
                    formula = formula.Trim();
                    // The first pattern needs a leading ASCII letter, so text starting with "&" or
                    // a digit only matches if it is a bare udp call. The trailing \s* in the
                    // second pattern has no effect because the text is already trimmed.
                    if (Regex.IsMatch(formula, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(formula, @"^udp\(.*\)\s*$"))
                    {
                        // The suffix is appended to the untrimmed attribute value, so any original
                        // surrounding whitespace is kept.
                        node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
            }
            #endregion

            #region Old Grid Actions
            //Action grilla
            foreach (XmlNode node in instanceFile.SelectNodes("//action"))
            {
                if (node.Attributes["condition"] != null)
                {
                    formula = node.Attributes["condition"].Value;
                    formula = formula.Trim();
                    if (Regex.IsMatch(formula, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(formula, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
            }
            #endregion

            #region modes
            formula = string.Empty;
            foreach (XmlNode node in instanceFile.SelectNodes("//modes"))
            {
                if (node.Attributes["condition"] != null)
                {
                    formula = node.Attributes["condition"].Value;
                    formula = formula.Trim();
                    if (Regex.IsMatch(formula, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(formula, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
            }
            #endregion

            #region tabs
            formula = string.Empty;
            foreach (XmlNode node in instanceFile.SelectNodes("//tab"))
            {
                // A tab may lack any of the five condition attributes; reading .Value on a missing
                // one throws NullReferenceException. Each attribute has its own empty catch, so
                // one missing attribute does not stop the others from being processed.
                try
                {
                    formula = node.Attributes["InsertCondition"].Value;
                    formula = formula.Trim();
                    if (Regex.IsMatch(formula, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(formula, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
                try
                {
                    formula = node.Attributes["UpdateCondition"].Value;
                    formula = formula.Trim();
                    if (Regex.IsMatch(formula, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(formula, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
                try
                {
                    formula = node.Attributes["DeleteCondition"].Value;
                    formula = formula.Trim();
                    if (Regex.IsMatch(formula, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(formula, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
                try
                {
                    formula = node.Attributes["DisplayCondition"].Value;
                    formula = formula.Trim();
                    if (Regex.IsMatch(formula, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(formula, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
                try
                {
                    formula = node.Attributes["ReportCondition"].Value;
                    formula = formula.Trim();
                    if (Regex.IsMatch(formula, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(formula, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
            }
            #endregion
        }

        /// <summary>
        /// Does nothing if any entityManager element exists anywhere in the document, so repeated
        /// calls add at most one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            string nameTransaction = string.Empty;
            if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
                return;

            // Requires a transaction element with a name attribute; otherwise this throws
            // NullReferenceException.
            nameTransaction = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
            // Keeps the text after the first ':'. If there is no colon, IndexOf gives -1, so the
            // whole string is kept. For "ab:Name!", this gives "Name!".
            nameTransaction = nameTransaction.Substring(nameTransaction.IndexOf(':') + 1);
            // Drops the last character: "Name!" becomes "Name". If nothing is left after the
            // colon, Remove(-1) throws ArgumentOutOfRangeException.
            nameTransaction = nameTransaction.Remove(nameTransaction.Length - 1);

            // Takes the first instance element in document order; if there is none, the
            // AppendChild at the end throws.
            XmlNode node_instance = instanceFile.DocumentElement.SelectSingleNode("//instance");
            XmlNode general = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            XmlAttribute att_nameGeneral = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            // The value is the plain default marker; on save the angle brackets are escaped
            // and it is written as "&lt;default&gt;".
            att_nameGeneral.Value = "<default>";
            XmlAttribute att_codeGeneral = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
            att_codeGeneral.Value = "General";
            XmlAttribute att_descGeneral = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            att_descGeneral.Value = "General";
            general.Attributes.Append(att_nameGeneral);
            general.Attributes.Append(att_codeGeneral);
            general.Attributes.Append(att_descGeneral);

            // The nesting built here is entityManager > components > general. Attributes appear in
            // the order they are appended.
            XmlNode node_entitymanger = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            XmlNode node_components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
            node_components.AppendChild(general);
            node_entitymanger.AppendChild(node_components);
            XmlAttribute att_nameEM = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            att_nameEM.Value = "<default>";
            XmlAttribute att_backtowork = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
            att_backtowork.Value = bool.TrueString;
            XmlAttribute att_masterpage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
            att_masterpage.Value = "<default>";
            XmlAttribute att_emcaption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
            att_emcaption.Value = nameTransaction;
            XmlAttribute att_emdescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            att_emdescription.Value = nameTransaction;
            node_entitymanger.Attributes.Append(att_nameEM);
            node_entitymanger.Attributes.Append(att_backtowork);
            node_entitymanger.Attributes.Append(att_masterpage);
            node_entitymanger.Attributes.Append(att_emcaption);
            node_entitymanger.Attributes.Append(att_emdescription);

            // The new element goes after all existing children of the instance element.
            node_instance.AppendChild(node_entitymanger);
        }


        /// <summary>
        /// Applies the same inherited fix, with the "name" and "basedOn" attribute names, to
        /// parameters under selection, tab and view elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        /// <summary>
        /// Builds the attribute through the node's owner document so it can be attached.
        /// XmlAttributeCollection.Append replaces any existing attribute with the same name instead
        /// of adding a duplicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute att = currentNode.OwnerDocument.CreateAttribute(attributeName);
            att.Value = attributeValue;
            currentNode.Attributes.Append(att);
        }

        /// <summary>
        /// Compares case-insensitively: "Go To View" maps to "EntityManager" and "continue in
        /// transaction" maps to "Return to Caller". Any other value is returned unchanged with its
        /// original casing. If the attribute is missing, this throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
                return "EntityManager";
            if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
                return "Return to Caller";
            return instanceNode.Attributes[property].Value;
        }

        /// <summary>
        /// Normalizes updateTransaction on the instance node first, because the
        /// AppendAttributeWithValue call for it copies the value already rewritten. The instance
        /// node's updateTransaction, generateSlotsForFK, afterInsert, afterUpdate and afterDelete
        /// attributes must all exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // Both "Apply K2BWW Style" and "Do not update" end up as "Apply ES Style". Only the
            // second logs a warning against the transaction node.
            if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";

            if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }

            FixTransactionName(transactionNode, "name", "transaction");

            MantenerPropiedadUI(transactionNode, "transaction", ObjClass.Transaction);

            // The updateTransaction value copied here is already normalized, and the three
            // navigation values are mapped through AfterNavigationValue.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

            EliminarParametrosHidden(transactionNode, "parameters");
        }
    }
}
