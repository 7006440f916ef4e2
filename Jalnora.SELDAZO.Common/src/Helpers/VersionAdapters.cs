/*
 * Rewrites XML documents into the current form of their properties. SetSecurityProperty scans
 * action, businessAnalysisView and userDefined elements and moves a fixed set of XML attributes
 * into custom XML properties. It then marks each affected element with Security set to True; a
 * business analysis view under a transaction's workWith instead takes that value from the owning
 * transaction. ConvertNodeItemDescriptionDefault adds a description expression attribute to an
 * element whose key points at a transaction attribute that needs item descriptions. Both methods
 * report through their bool result whether they changed anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class VersionAdapters
    {
        /// <summary>
        /// Set the value of the Security property for action, businessAnalysisView and userDefined nodes
        /// </summary>
        /// <param name="model">Model</param>
        /// <param name="document">Document</param>
        /// <returns>True if any property was updated</returns>
        public static bool SetSecurityProperty(KBModel model, XmlDocument document)
        {
            // Maps XML attribute names to the custom property names they are stored under; a name
            // absent from this map keeps its own name.
            var customProperties = new Dictionary<string, string>{{"userActivity", ActivityNameProperty.Instance.Name}};

            // These are the names to migrate: the mapped keys come first, followed by entityName
            // and three property names used directly.
            var properties = new List<string>(customProperties.Keys){"entityName", TransactionNameProperty.Instance.Name, ActivityNameProperty.Instance.Name, StandardActivityTypeProperty.Instance.Name};

            bool updated = false;
            // The XPath selects matching elements at any depth, and updated becomes true once any
            // element is marked with Security.
            foreach(XmlNode node in document.SelectNodes("//action | //businessAnalysisView | //userDefined"))
            {
                bool isSet = false;

                if (node.Name == "businessAnalysisView")
                {
	                // Only a business analysis view whose parent is workWith, whose grandparent is
	                // a transaction element, and which has a parseable transaction key, takes its
	                // value from that transaction's Security property. When that value is true,
	                // the element's attributes are left as they are.
	                if (node.ParentNode?.Name == "workWith")
	                {
		                if (node.ParentNode.ParentNode?.Name == "transaction")
		                {
			                if (EntityKey.TryParse(node.ParentNode.ParentNode.Attributes["transaction"]?.Value, out EntityKey workWithTransactionKey))
			                {
				                Transaction workWithTransaction = KBObject.Get(model, workWithTransactionKey) as Transaction;
				                isSet = SecurityProperty.Instance.GetValue(workWithTransaction);
			                }
		                }
	                }
                }

                if (!isSet)
                {
                    // The loop walks the fixed name list rather than node.Attributes, so removing
                    // a migrated attribute does not disturb the iteration. Example:
                    // userActivity="Edit" becomes the activity name custom property with value
                    // Edit, and the userActivity attribute is removed.
                    foreach (var property in properties)
                    {
                        var prop = node.Attributes[property];

                        if (!string.IsNullOrEmpty(prop?.Value))
                        {
                            string customProp = customProperties.ContainsKey(property)
                                ? customProperties[property]
                                : property;

                            XmlHelpers.SetCustomXmlProperty(node, customProp, prop.Value);
                            node.Attributes.Remove(prop);

                            isSet = true;
                        }
                    }

                    // Elements with none of the listed attributes, and no Security value from a
                    // transaction, are skipped without being marked.
                    if (!isSet) continue;
                }

                XmlHelpers.SetCustomXmlProperty(node, SecurityProperty.Instance.Name, "True");
                updated = true;
            }

            return updated;
        }

        /// <summary>
        /// Converts xml node item description property, from default expression to DynamicExpression value
        /// </summary>
        /// <param name="xmlNode">The item converted from xml</param>
        /// <param name="model">The model</param>
        /// <param name="transaction">The transaction</param>
        /// <param name="entityKeyAttributeName">The name of the property value that holds the key expected</param>
        /// <param name="descriptionAttributeName">The name of the property value that holds the description expected</param>
        /// <param name="forceTitle">Indicates if is necessary for item description to be based on attribute title, instead of shorttitle</param>
        /// <returns>True if sets expression, false otherwise</returns>
        public static bool ConvertNodeItemDescriptionDefault(XmlNode xmlNode, KBModel model, Transaction transaction, string entityKeyAttributeName, string descriptionAttributeName, bool forceTitle)
        {
            try
            {
                // An element that already has the description attribute is left untouched, even if
                // its value is empty.
                if (xmlNode.Attributes[descriptionAttributeName] != null)
                    return false;

                var uniqueKeyXml = xmlNode.Attributes[entityKeyAttributeName]?.Value;
                if (uniqueKeyXml == null)
                    return false;

                EntityKey entityKey;
                if (!EntityKey.TryParse(uniqueKeyXml, out entityKey))
                    return false;

                // The key must parse and resolve to an Attribute in the model, and that attribute
                // must belong to the transaction's structure; any failure returns false without
                // changing the node.
                if (!(KBObject.Get(model, entityKey) is Attribute attribute))
                    return false;

                TransactionAttribute transactionAttribute = transaction.Structure.GetAttribute(attribute);
                if (transactionAttribute == null)
                    return false;               
                
                if (!Helpers.RequiresItemDescriptions(transactionAttribute, false, out _))
                    return false;

                XmlAttribute xmlDescriptionExpression = xmlNode.OwnerDocument.CreateAttribute(descriptionAttributeName);
                xmlNode.Attributes.Append(xmlDescriptionExpression);

                // Attributes at the structure root, or any attribute when forceTitle is set, count
                // as root attributes when the title type for the description expression is chosen.
                bool isRootAttribute = forceTitle || transactionAttribute.Parent == transaction.Structure.Root;

                xmlNode.Attributes[descriptionAttributeName].Value = Helpers.GetAttributeDescriptionExpression(LanviRa.Utils.DynamicDescriptionResolver.GetAttributeTitleType(transactionAttribute, isRootAttribute), attribute);

                return true;
            }
            catch (Exception exc)
            {
                // Any exception is written as a warning and to all logs with the model, and the
                // method then reports false.
                LanviRa.Utils.SELDAZOOutput.Warning("Convert item description default failed for node " + xmlNode.Name + ".");
                LanviRa.Utils.ErrorHandler.ExceptionToAllLogs("Convert item description default failed for node " + xmlNode.Name + ".", exc, model);
            }

            return false;
        }
    }
}
