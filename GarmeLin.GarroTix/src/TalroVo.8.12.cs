/*
 * Rewrites a pattern instance XML document in place during an import, relying on helpers and
 * fields inherited from PatternImportHelper. One pass appends " = K2BBoolean.True" to udp-call
 * conditions on tab, action, actionInCombo and modes elements. Another adds a default
 * entityManager element when the document has none, deriving its caption from the transaction
 * name. Other members move update and after-navigation settings from the instance element onto a
 * transaction element, translating some values and logging a warning when one is forced. Every
 * method changes the nodes it is given except AfterNavigationValue, which only reads and returns a
 * string.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    #region TalroVo
    /// <summary>
    /// Declares no fields of its own; mainTransactionName, mainTransactionInKBName and the Fix,
    /// Rename and Log helpers called below come from the base class.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
    /// <summary>
    /// Visits tab, action, actionInCombo and modes elements in that order and turns each condition
    /// that is a bare udp(...) call or a Name.udp(...) call into an explicit comparison. Matching
    /// uses the trimmed text, but the suffix is added to the untrimmed attribute value, so "
    /// udp(x)" becomes " udp(x) = K2BBoolean.True". A converted value no longer ends in ")", so
    /// running the method again leaves it unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReplaceUDPCondition(XmlDocument instanceFile)
    {
        // Shared by all four loops; holds only the trimmed copy used for matching, never the value
        // written back.
        string condition;
        IEnumerator conditionNodes;

        // Change tab condition.
        conditionNodes = instanceFile.SelectNodes("//tab").GetEnumerator();
        while (conditionNodes.MoveNext())
        {
            XmlNode conditionNode = (XmlNode)conditionNodes.Current;

            // GetAttribute returns an empty string when the attribute is absent, which matches
            // neither pattern, so the Attributes indexer in the branches is only reached when the
            // attribute exists.
            condition = ((XmlElement)conditionNode).GetAttribute("condition");
            // Trimming lets both anchored patterns accept surrounding spaces; without it "
            // udp(x)" would fail the "^udp" anchor.
            condition = condition.Trim();
            // Search the KBObject.udp pattern or udp pattern
            if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
            {
                ((XmlElement)conditionNode).SetAttribute("condition", conditionNode.Attributes["condition"].Value + " = K2BBoolean.True");
            }
            else if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
            {
                ((XmlElement)conditionNode).SetAttribute("condition", conditionNode.Attributes["condition"].Value + " = K2BBoolean.True");
            }
        }

        // Change action condition.
        conditionNodes = instanceFile.SelectNodes("//action").GetEnumerator();
        // Same transformation as the tab loop; the enumerator variable is reassigned for each
        // element kind, so each SelectNodes result is walked once.
        while (conditionNodes.MoveNext())
        {
            XmlNode conditionNode = (XmlNode)conditionNodes.Current;

            condition = ((XmlElement)conditionNode).GetAttribute("condition");
            condition = condition.Trim();
            // Search the KBObject.udp pattern or udp pattern
            if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
            {
                ((XmlElement)conditionNode).SetAttribute("condition", conditionNode.Attributes["condition"].Value + " = K2BBoolean.True");
            }
            else if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
            {
                ((XmlElement)conditionNode).SetAttribute("condition", conditionNode.Attributes["condition"].Value + " = K2BBoolean.True");
            }
        }

        // Change combo condition.
        conditionNodes = instanceFile.SelectNodes("//actionInCombo").GetEnumerator();
        while (conditionNodes.MoveNext())
        {
            XmlNode conditionNode = (XmlNode)conditionNodes.Current;

            condition = ((XmlElement)conditionNode).GetAttribute("condition");
            condition = condition.Trim();
            // The first pattern needs a leading ASCII letter, a run of non-space characters (dots
            // included, so "a.b.udp(1)" matches) and ".udp(" with a closing ")" at the very end.
            // The second needs the text to start with "udp(" and end with ")"; since ".*" spans
            // anything, "udp(a) or udp(b)" matches as a whole.
            if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
            {
                ((XmlElement)conditionNode).SetAttribute("condition", conditionNode.Attributes["condition"].Value + " = K2BBoolean.True");
            }
            else if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
            {
                ((XmlElement)conditionNode).SetAttribute("condition", conditionNode.Attributes["condition"].Value + " = K2BBoolean.True");
            }
        }

        // Change InsertCondition, UpdateCondition, DeleteCondition, DisplayCondition and ReportCondition.
        conditionNodes = instanceFile.SelectNodes("//modes").GetEnumerator();
        // modes elements carry five separate condition attributes rather than one "condition",
        // each handled in its own try block, so an exception on one attribute is swallowed and the
        // remaining attributes are still processed.
        while (conditionNodes.MoveNext())
        {
            XmlNode conditionNode = (XmlNode)conditionNodes.Current;

            try
            {
                // Example: InsertCondition="Customer.udp(1)" becomes "Customer.udp(1) =
                // K2BBoolean.True"; an absent InsertCondition yields "" and nothing is written.
                condition = ((XmlElement)conditionNode).GetAttribute("InsertCondition");
                condition = condition.Trim();
                if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("InsertCondition", conditionNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True");
                }
                else if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("InsertCondition", conditionNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True");
                }
            }
            catch (Exception ex) { }
            try
            {
                condition = ((XmlElement)conditionNode).GetAttribute("UpdateCondition");
                condition = condition.Trim();
                if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("UpdateCondition", conditionNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True");
                }
                else if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("UpdateCondition", conditionNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True");
                }
            }
            catch (Exception ex) { }
            try
            {
                condition = ((XmlElement)conditionNode).GetAttribute("DeleteCondition");
                condition = condition.Trim();
                if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("DeleteCondition", conditionNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True");
                }
                else if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("DeleteCondition", conditionNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True");
                }
            }
            catch (Exception ex) { }
            try
            {
                condition = ((XmlElement)conditionNode).GetAttribute("DisplayCondition");
                condition = condition.Trim();
                if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("DisplayCondition", conditionNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True");
                }
                else if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("DisplayCondition", conditionNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True");
                }
            }
            catch (Exception ex) { }
            try
            {
                condition = ((XmlElement)conditionNode).GetAttribute("ReportCondition");
                condition = condition.Trim();
                if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("ReportCondition", conditionNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True");
                }
                else if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
                {
                    ((XmlElement)conditionNode).SetAttribute("ReportCondition", conditionNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True");
                }
            }
            catch (Exception ex) { }
        }
    }
    /// <summary>
    /// Runs only when no entityManager element exists anywhere in the document, so a second call
    /// adds nothing. Builds entityManager, then components, then general, and appends the result as
    /// the last child of the first instance element. A missing transaction element or name
    /// attribute throws NullReferenceException before anything is attached.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddEntityManager(XmlDocument instanceFile)
    {
        if (instanceFile.SelectSingleNode(String.Format("//{0}", "entityManager")) == null)
        {
            // Get the transaction name and strip its prefix and last character.
            string caption = instanceFile.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
            // Keeps the text after the last ':'; with no ':' LastIndexOf returns -1, so the whole
            // name is kept. Example: "x:Customers" becomes "Customers", and the next line drops
            // the final character to give "Customer".
            caption = caption.Substring(caption.LastIndexOf(':') + 1);
            // An empty remainder, such as a name ending in ':', makes Remove(-1) throw
            // ArgumentOutOfRangeException.
            caption = caption.Remove(caption.Length - 1);

            XmlNode instanceNode = instanceFile.SelectSingleNode("//instance");

            // Create general.
            XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            XmlAttribute nameAtt = instanceFile.CreateAttribute("name");
            // XmlAttribute.Value is stored as given and escaped when written, so '<' and '>' are
            // serialized as "&lt;" and "&gt;".
            nameAtt.Value = "<default>";
            XmlAttribute codeAtt = instanceFile.CreateAttribute("code");
            codeAtt.Value = "General";
            XmlAttribute descriptionAtt = instanceFile.CreateAttribute("description");
            descriptionAtt.Value = "General";
            generalNode.Attributes.Append(nameAtt);
            generalNode.Attributes.Append(codeAtt);
            generalNode.Attributes.Append(descriptionAtt);

            // Create entity manager.
            XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");

            componentsNode.AppendChild(generalNode);
            entityManagerNode.AppendChild(componentsNode);

            // Create entity manager properties.
            XmlAttribute em_nameAtt = instanceFile.CreateAttribute("name");
            em_nameAtt.Value = "<default>";
            XmlAttribute em_backToWorkWithAtt = instanceFile.CreateAttribute("backToWorkWith");
            em_backToWorkWithAtt.Value = "True";
            XmlAttribute em_masterPageAtt = instanceFile.CreateAttribute("masterPage");
            em_masterPageAtt.Value = "<default>";
            XmlAttribute em_captionAtt = instanceFile.CreateAttribute("caption");
            // Caption and description both take the shortened transaction name computed above.
            em_captionAtt.Value = caption;
            XmlAttribute em_descriptionAtt = instanceFile.CreateAttribute("description");
            em_descriptionAtt.Value = caption;
            entityManagerNode.Attributes.Append(em_nameAtt);
            entityManagerNode.Attributes.Append(em_backToWorkWithAtt);
            entityManagerNode.Attributes.Append(em_masterPageAtt);
            entityManagerNode.Attributes.Append(em_captionAtt);
            entityManagerNode.Attributes.Append(em_descriptionAtt);

            // The whole subtree is built detached and attached in this one step, so the document
            // is unchanged if any earlier step throws.
            instanceNode.AppendChild(entityManagerNode);
        }
    }
        /// <summary>
        /// Calls the inherited FixVariableBasedOnProperty on parameter elements under selection,
        /// tab and view, passing the document element as context and "name" and "basedOn" as the
        /// attribute names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        /// <summary>
        /// Creates the attribute through the node's owning document, then appends it;
        /// XmlAttributeCollection.Append removes an existing attribute of the same name first, so a
        /// repeated call overwrites instead of duplicating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute att = currentNode.OwnerDocument.CreateAttribute(attributeName);
            att.Value = attributeValue;
            currentNode.Attributes.Append(att);
        }

        /// <summary>
        /// Matching ignores case but not surrounding spaces: "Go To View" returns "EntityManager",
        /// "continue in transaction" returns "Return to Caller", and any other value, including ""
        /// for a missing attribute, is returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            string value = ((XmlElement)instanceNode).GetAttribute(property);

            if (value.ToLower().Equals("go to view"))
                return "EntityManager";
            else if (value.ToLower().Equals("continue in transaction"))
                return "Return to Caller";
            else
                return value;
        }

        /// <summary>
        /// Normalizes updateTransaction on the instance element itself, then fills the transaction
        /// element. The order matters: the name attribute is renamed to transaction and possibly
        /// overwritten before FixObjectReference reads it, and the copied attributes are read only
        /// after normalization.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // Both checks compare case-sensitively against the current value; after this rewrite
            // the value is "Apply ES Style", so the second check cannot also fire and only "Do not
            // update" produces a warning.
            if (((XmlElement)instanceNode).GetAttribute("updateTransaction").Equals("Apply K2BWW Style"))
            {
                ((XmlElement)instanceNode).SetAttribute("updateTransaction", "Apply ES Style");
            }

            if (((XmlElement)instanceNode).GetAttribute("updateTransaction").Equals("Do not update"))
            {
                ((XmlElement)instanceNode).SetAttribute("updateTransaction", "Apply ES Style");
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }

            RenameAttribute(transactionNode, "name", "transaction");
            // When the two inherited names differ, the renamed attribute is overwritten with
            // mainTransactionInKBName, so the reference fix below works on that name.
            if (!mainTransactionInKBName.Equals(mainTransactionName))
            {
                transactionNode.SetAttribute("transaction", mainTransactionInKBName);
            }
            FixObjectReference(transactionNode, "transaction", ObjClass.Transaction);
            // Reads the already normalized updateTransaction; a generateSlotsForFK missing from
            // the instance is copied as an empty attribute, since GetAttribute returns "".
            AppendAttributeWithValue(transactionNode, "updateTransaction", ((XmlElement)instanceNode).GetAttribute("updateTransaction"));
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", ((XmlElement)instanceNode).GetAttribute("generateSlotsForFK"));
            // Each after-navigation value passes through AfterNavigationValue, so "go to view" is
            // stored as "EntityManager" on the transaction element.
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
            // Runs last, after every copied attribute has been appended to the transaction
            // element.
            FixParametersReference(transactionNode, "parameters");
        }

    }
    #endregion
}
