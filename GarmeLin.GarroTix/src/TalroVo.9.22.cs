/*
 * Adjusts XML pattern nodes during import by checking them against transaction metadata. Two
 * checks compare the name attributes of an entity manager node's parameters/parameter children
 * with the names of a transaction level's primary key attributes. The other methods change
 * attributes or add children directly on the given nodes. None of them keeps instance state; the
 * last two also call the base helpers ClearPrefixIfInModule and AddAttribute.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// True only when parameter names and key attribute names match as sets. Key {A,B} with
        /// parameters A,B gives true, parameters A fails the second pass, and A,B,C fails the
        /// first. Duplicates aren't counted, so A,A,B still matches {A,B}. An empty key with no
        /// parameters gives true. A parameter without a name attribute throws
        /// NullReferenceException.
        /// </summary>
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList nodeList = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (XmlNode parameterNode in nodeList)
            {
                // First pass: a parameter that names no key attribute makes the result false.
                if (transactionLevel.PrimaryKey.Find(attribute => attribute.Name == parameterNode.Attributes["name"].Value) == null)
                    return false;
            }

            // Second pass: every key attribute must appear among the parameters.
            using (IEnumerator<TransactionAttribute> enumerator = ((IEnumerable<TransactionAttribute>)transactionLevel.PrimaryKey).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var innerData = new { attributeName = enumerator.Current.Name };

                    bool fobjectIdEqattributeNameFound = false;
                    foreach (XmlNode parameterNode in nodeList)
                    {
                        if (parameterNode.Attributes["name"].Value == innerData.attributeName)
                        {
                            fobjectIdEqattributeNameFound = true;
                            break;
                        }
                    }

                    if (fobjectIdEqattributeNameFound == false)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs only the second pass of the method above, so extra parameters are allowed. Key {A}
        /// with parameters A,B gives true, and an empty key always gives true.
        /// </summary>
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList nodeList = entityManagerNode.SelectNodes("parameters/parameter");

            using (IEnumerator<TransactionAttribute> enumerator = ((IEnumerable<TransactionAttribute>)transactionLevel.PrimaryKey).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var innerData = new { attributeName = enumerator.Current.Name };

                    bool fobjectIdEqattributeNameFound = false;
                    foreach (XmlNode parameterNode in nodeList)
                    {
                        if (parameterNode.Attributes["name"].Value == innerData.attributeName)
                        {
                            fobjectIdEqattributeNameFound = true;
                            break;
                        }
                    }

                    if (fobjectIdEqattributeNameFound == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
                masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
        }

        /// <summary>
        /// Adds a general child under components only when none exists, so repeated calls add at
        /// most one. Its name is the level's name plus "General", so level "Customer" gives
        /// "CustomerGeneral". If components is missing, AppendChild is called on null and throws.
        /// </summary>
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {
                XmlElement general = entityManagerNode.OwnerDocument.CreateElement("general");

                XmlAttribute xmlCodeAttr = entityManagerNode.OwnerDocument.CreateAttribute("code");
                XmlAttribute xmlDescriptionAttr = entityManagerNode.OwnerDocument.CreateAttribute("description");
                XmlAttribute xmlNameAttr = entityManagerNode.OwnerDocument.CreateAttribute("name");

                xmlCodeAttr.Value = "General";
                xmlDescriptionAttr.Value = "General";
                xmlNameAttr.Value = levelElement.Attributes["name"].Value + "General";

                general.Attributes.Append(xmlCodeAttr);
                general.Attributes.Append(xmlDescriptionAttr);
                general.Attributes.Append(xmlNameAttr);

                entityManagerNode.SelectSingleNode("components").AppendChild(general);
            }
        }

        /// <summary>
        /// Returns the transaction child's name after ClearPrefixIfInModule, or an empty string
        /// when the tab has no transaction child.
        /// </summary>
        public string GetTabTransactionName(XmlElement tabElement)
        {
            XmlElement tabTransactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (tabTransactionElement != null)
                return this.ClearPrefixIfInModule(tabTransactionElement.Attributes["name"].Value);
            return "";
        }

        /// <summary>
        /// XmlAttributeCollection.Append replaces any existing relatedTransaction attribute of the
        /// same name. The tab and attribute name are then passed to AddAttribute with
        /// ObjClass.Transaction.
        /// </summary>
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            XmlAttribute relatedTransactionAttr = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
            relatedTransactionAttr.Value = transactionName;
            entityManagerTab.Attributes.Append(relatedTransactionAttr);
            this.AddAttribute(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }
    }
}
