/*
 * Rewrites a pattern instance XmlDocument in place. It appends " = K2BBoolean.True" to conditions
 * that are a bare udp call, adds a default entityManager element when none exists, and passes
 * parameter nodes to an inherited fix-up routine. It also offers helpers for adding an attribute
 * and for mapping navigation values. No state is shared between the methods and the code enforces
 * no call order: each one reads and mutates only the node or document passed to it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Inherits from PatternImportHelper, which supplies the FixVariableBasedOnProperty call used
    /// below; the class holds no fields of its own.
    /// </summary>
    class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Applies the same two-pattern test to the condition attribute of every actionInCombo, tab
        /// and action element, and to five condition attributes on each modes element. A rewritten
        /// value no longer ends in ")", so running the method twice changes nothing more: "udp(x) =
        /// K2BBoolean.True" matches neither pattern.
        /// </summary>
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            string condiction;

            // Eventos
            foreach (XmlNode actionInComboEvent in instanceFile.SelectNodes("//actionInCombo"))
            {
                // Every actionInCombo, tab and action element must carry a condition attribute. A
                // missing one gives a null reference here, and that exception is not caught, so it
                // ends the whole method.
                condiction = actionInComboEvent.Attributes["condition"].Value;
                condiction = condiction.Trim();
                // The value is trimmed only for matching, and the match is case-sensitive. Because
                // ".*" spans any text, a value such as "udp(a) and udp(b)" also matches as a
                // whole.
                if (Regex.IsMatch(condiction, @"^udp\(.*\)\s*$"))
                {
                    // The suffix is appended to the untrimmed attribute value, so surrounding
                    // whitespace is kept: " udp(1) " becomes " udp(1)  = K2BBoolean.True".
                    actionInComboEvent.Attributes["condition"].Value = actionInComboEvent.Attributes["condition"].Value + " = K2BBoolean.True";
                }
                else
                {
                    // This pattern covers a qualified call: a leading letter, then non-space
                    // characters, then ".udp(" and a closing ")". For example, "Proc.udp(&Id)" and
                    // "A.B.udp(1)" match, but "1x.udp()" and "my proc.udp()" do not.
                    if (Regex.IsMatch(condiction, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        actionInComboEvent.Attributes["condition"].Value = actionInComboEvent.Attributes["condition"].Value + " = K2BBoolean.True";
                }
            }

            // 1 - Tabs
            foreach (XmlNode tab in instanceFile.SelectNodes("//tab"))
            {
                condiction = tab.Attributes["condition"].Value;
                condiction = condiction.Trim();
                if (Regex.IsMatch(condiction, @"^udp\(.*\)\s*$"))
                {
                    tab.Attributes["condition"].Value = tab.Attributes["condition"].Value + " = K2BBoolean.True";
                }
                else
                {
                    if (Regex.IsMatch(condiction, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        tab.Attributes["condition"].Value = tab.Attributes["condition"].Value + " = K2BBoolean.True";
                }
            }

            //2 - Actions
            foreach (XmlNode action in instanceFile.SelectNodes("//action"))
            {
                condiction = action.Attributes["condition"].Value;
                condiction = condiction.Trim();
                if (Regex.IsMatch(condiction, @"^udp\(.*\)\s*$"))
                {
                    action.Attributes["condition"].Value = action.Attributes["condition"].Value + " = K2BBoolean.True";
                }
                else
                {
                    if (Regex.IsMatch(condiction, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        action.Attributes["condition"].Value = action.Attributes["condition"].Value + " = K2BBoolean.True";
                }
            }

            //3 - Transaction Mode
            foreach (XmlNode atribute in instanceFile.SelectNodes("//modes"))
            {
                // Each of the five mode conditions gets its own try block. An absent attribute
                // throws a null reference that is caught and ignored, so the remaining conditions
                // of the same modes element are still processed.
                try
                {
                    condiction = atribute.Attributes["InsertCondition"].Value;
                    condiction = condiction.Trim();
                    if (Regex.IsMatch(condiction, @"^udp\(.*\)\s*$"))
                    {
                        atribute.Attributes["InsertCondition"].Value = atribute.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    }
                    else
                    {
                        if (Regex.IsMatch(condiction, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                            atribute.Attributes["InsertCondition"].Value = atribute.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e)
                {
                }

                try
                {
                    condiction = atribute.Attributes["UpdateCondition"].Value;
                    condiction = condiction.Trim();
                    if (Regex.IsMatch(condiction, @"^udp\(.*\)\s*$"))
                    {
                        atribute.Attributes["UpdateCondition"].Value = atribute.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    }
                    else
                    {
                        if (Regex.IsMatch(condiction, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                            atribute.Attributes["UpdateCondition"].Value = atribute.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e)
                {
                }

                try
                {
                    condiction = atribute.Attributes["DeleteCondition"].Value;
                    condiction = condiction.Trim();
                    if (Regex.IsMatch(condiction, @"^udp\(.*\)\s*$"))
                    {
                        atribute.Attributes["DeleteCondition"].Value = atribute.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    }
                    else
                    {
                        if (Regex.IsMatch(condiction, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                            atribute.Attributes["DeleteCondition"].Value = atribute.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e)
                {
                }

                try
                {
                    condiction = atribute.Attributes["DisplayCondition"].Value;
                    condiction = condiction.Trim();
                    if (Regex.IsMatch(condiction, @"^udp\(.*\)\s*$"))
                    {
                        atribute.Attributes["DisplayCondition"].Value = atribute.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    }
                    else
                    {
                        if (Regex.IsMatch(condiction, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                            atribute.Attributes["DisplayCondition"].Value = atribute.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e)
                {
                }

                try
                {
                    condiction = atribute.Attributes["ReportCondition"].Value;
                    condiction = condiction.Trim();
                    if (Regex.IsMatch(condiction, @"^udp\(.*\)\s*$"))
                    {
                        atribute.Attributes["ReportCondition"].Value = atribute.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    }
                    else
                    {
                        if (Regex.IsMatch(condiction, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                            atribute.Attributes["ReportCondition"].Value = atribute.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e)
                {
                }
            }
        }
        public void AddEntityManager(XmlDocument instanceFile)
        {
            string _caption;
            // Nothing is added when an entityManager element already exists anywhere in the
            // document, which keeps repeated calls from adding duplicates.
            if (instanceFile.SelectSingleNode(String.Format("//{0}", "entityManager")) == null)
            {
                // Requires a transaction element with a name attribute; otherwise a null reference
                // is thrown before anything is changed.
                _caption = instanceFile.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
                // The caption keeps the text after the first colon; with no colon, IndexOf gives
                // -1, so the whole name is kept. Trace: "a:Bcd!" gives "Bcd!" here, and the next
                // line gives "Bcd".
                _caption = _caption.Substring(_caption.IndexOf(':') + 1);
                // Drops the last character. If nothing follows the colon, the length is zero and
                // Substring throws ArgumentOutOfRangeException.
                _caption = _caption.Substring(0, _caption.Length - 1);

                // The new element goes under the first instance element in document order. If
                // there is none, node is null and the AppendChild at the end throws, after the
                // nodes have been built but before any change reaches the document.
                XmlNode node = instanceFile.SelectSingleNode("//instance");

                // Components
                XmlNode nodeComponent = instanceFile.CreateNode(XmlNodeType.Element, "general", "");

                // The general element gets name "<default>" and code and description "General",
                // and it becomes the only child of the new components element.
                XmlAttribute attribute1 = instanceFile.CreateAttribute("name");
                attribute1.Value = "<default>";
                XmlAttribute attribute2 = instanceFile.CreateAttribute("code");
                attribute2.Value = "General";
                XmlAttribute attribute3 = instanceFile.CreateAttribute("description");
                attribute3.Value = "General";

                nodeComponent.Attributes.Append(attribute1);
                nodeComponent.Attributes.Append(attribute2);
                nodeComponent.Attributes.Append(attribute3);

                // EntityManger
                XmlNode nodeEntityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
                // The resulting shape is instance/entityManager/components/general, with the name,
                // backToWorkWith, masterPage, caption and description attributes added to
                // entityManager in that order.
                XmlNode NodeComponents = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
                NodeComponents.AppendChild(nodeComponent);

                nodeEntityManager.AppendChild(NodeComponents);

                XmlAttribute attribute4 = instanceFile.CreateAttribute("name");
                attribute4.Value = "<default>";
                XmlAttribute attribute5 = instanceFile.CreateAttribute("backToWorkWith");
                attribute5.Value = "True";
                XmlAttribute attribute6 = instanceFile.CreateAttribute("masterPage");
                attribute6.Value = "<default>";
                XmlAttribute attribute7 = instanceFile.CreateAttribute("caption");
                attribute7.Value = _caption;
                XmlAttribute attribute8 = instanceFile.CreateAttribute("description");
                attribute8.Value = _caption;

                nodeEntityManager.Attributes.Append(attribute4);
                nodeEntityManager.Attributes.Append(attribute5);
                nodeEntityManager.Attributes.Append(attribute6);
                nodeEntityManager.Attributes.Append(attribute7);
                nodeEntityManager.Attributes.Append(attribute8);

                // New Env
                node.AppendChild(nodeEntityManager);
            }
        }

        /// <summary>
        /// Calls the inherited FixVariableBasedOnProperty three times on the root element, once
        /// each for the view, selection and tab parameter paths, passing "name" and "basedOn" as
        /// the attribute names.
        /// </summary>
        public void ConverParameters(XmlDocument instanceFile)
        {
            // View
            FixVariableBasedOnProperty(((XmlElement)instanceFile.DocumentElement), "//view/parameters/parameter", "name", "basedOn");

            // Selection
            FixVariableBasedOnProperty(((XmlElement)instanceFile.DocumentElement), "//selection/parameters/parameter", "name", "basedOn");

            // Tab
            FixVariableBasedOnProperty(((XmlElement)instanceFile.DocumentElement), "//tab/parameters/parameter", "name", "basedOn");
        }
        /// <summary>
        /// The attribute is created from currentNode.OwnerDocument, so currentNode must be a node
        /// that belongs to a document.
        /// </summary>
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute xmlAttribute;

            xmlAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            xmlAttribute.Value = attributeValue;
            // XmlAttributeCollection.Append removes any existing attribute with the same name and
            // adds the new one at the end, so this acts as a set rather than producing a
            // duplicate.
            currentNode.Attributes.Append(xmlAttribute);
        }
        /// <summary>
        /// Maps two navigation values, compared case-insensitively, to new names, and returns any
        /// other value unchanged with its original casing. For example, "Go To View" gives
        /// "EntityManager" and "Continue in transaction" gives "Return to Caller". The attribute
        /// must exist on instanceNode; otherwise a null reference is thrown.
        /// </summary>
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
                return ("EntityManager");
            else
                if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
                    return ("Return to Caller");
                else
                    return (instanceNode.Attributes[property].Value);
                        
        }
    }
}
