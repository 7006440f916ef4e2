/*
 * Adapts Entity Manager pattern XML while it is imported, working through PatternImportHelper. Two
 * predicates compare a node's parameters/parameter names with a transaction level's primary key to
 * decide whether a tab belongs to that level. The other methods edit the XML in place: they
 * replace master page placeholders, add a missing general component, and read or set a tab's
 * transaction. The methods share no state, so they can be called in any order.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common;
using System.Runtime.CompilerServices;


namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        // Navigates Entity Manager node looking for a valid parameter value to define this tab is related to a level
        // Valid values -> tab is considered related with level
        // > Parameters equal to level primary key: All level primary keys and no other parameter
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            // Every parameter element must carry a name attribute, because both loops below read
            // it without checking for null.
            XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
            // First pass: any parameter name that is not a key attribute rejects the match.
            foreach (XmlNode parameterQ in parameters)
            {
                if (transactionLevel.PrimaryKey.Find(keyAttribute => keyAttribute.Name == parameterQ.Attributes["name"].Value) == null)
                {
                    return false;
                }
            }
            // Second pass: any key attribute with no matching parameter rejects it. Together the
            // two passes require equal name sets. Example: key {CustomerId} with parameters
            // {CustomerId, Mode} gives false here. Duplicate names still pass, and an empty key
            // with no parameters gives true.
            foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
            {
                bool _exists = false;
                foreach (XmlNode parameterQ in parameters)
                {
                    if (parameterQ.Attributes["name"].Value == attribute.Name)
                    {
                        _exists = true;
                        break;
                    }
                }
                if (!_exists)
                {
                    return false;
                }
            }
            return true;
        }

        // Navigates Entity Manager node looking for a valid parameter value to define this tab is related to a level
        // Valid values -> tab is considered related with level
        // > Parameter equal to level primary key: All level primary keys
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");

            // Only a subset test: extra parameters are allowed, so key {CustomerId} with
            // parameters {CustomerId, Mode} gives true. An empty primary key always gives true.
            foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
            {
                bool exists = false;
                foreach (XmlNode parameter in parameters)
                {
                    if (parameter.Attributes["name"].Value == attribute.Name)
                    {
                        exists = true;
                    }
                }
                if (!exists)
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            // Expects a masterPage attribute to be present. Only the two placeholder values are
            // replaced; any real master page name is kept.
            if (masterPageNode.Attributes["masterPage"].Value == "<none>" || masterPageNode.Attributes["masterPage"].Value == "<default>")
            {
                masterPageNode.Attributes["masterPage"].Value = PropertiesDialogCustomOptions.EMPTY_CUSTOM_OPTION;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            // The check makes the method idempotent, so a second call adds nothing. When general
            // is missing, a components child must exist or the append fails.
            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {
                XmlElement generalNode = (XmlElement)(entityManagerNode.OwnerDocument.CreateNode(XmlNodeType.Element, "general", ""));
                XmlAttribute codeAttribute = (XmlAttribute)(entityManagerNode.OwnerDocument.CreateNode(XmlNodeType.Attribute, "code", ""));
                XmlAttribute descriptionAttribute = (XmlAttribute)(entityManagerNode.OwnerDocument.CreateNode(XmlNodeType.Attribute, "description", ""));
                XmlAttribute nameAttribute = (XmlAttribute)(entityManagerNode.OwnerDocument.CreateNode(XmlNodeType.Attribute, "name", ""));
                codeAttribute.Value = "General";
                descriptionAttribute.Value = "General";
                // The name joins the level name with the suffix, so level "Customer" gives
                // "CustomerGeneral".
                nameAttribute.Value = ((XmlAttribute)levelElement.Attributes["name"]).Value + "General";
                generalNode.Attributes.Append(codeAttribute);
                generalNode.Attributes.Append(descriptionAttribute);
                generalNode.Attributes.Append(nameAttribute);
                entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTabTransactionName(XmlElement tabElement)
        {
            // Only the first transaction child is read, and its name goes through ResolveNamePath
            // before it is returned.
            XmlElement transactionElement = (XmlElement)(tabElement.SelectSingleNode("transaction"));
            if (transactionElement != null)
            {
                return ResolveNamePath(transactionElement.Attributes["name"].Value);
            }
            // An empty string means the tab has no transaction element, and callers can test for
            // it.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            XmlAttribute relatedTransactionAttribute = (XmlAttribute)(entityManagerTab.Attributes["relatedTransaction"]);
            // Both branches end by calling AddAttribute with the Transaction class. Any existing
            // attribute is removed first.
            if (relatedTransactionAttribute == null)
            {
                AddAttribute(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
            }
            else
            {
                entityManagerTab.Attributes.Remove(relatedTransactionAttribute);
                AddAttribute(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
            }
            // The attribute is looked up again because the earlier reference may point to the
            // removed attribute. The value is then overwritten with the given name.
            relatedTransactionAttribute = (XmlAttribute)(entityManagerTab.Attributes["relatedTransaction"]);
            relatedTransactionAttribute.Value = transactionName;
        }
    }
}
