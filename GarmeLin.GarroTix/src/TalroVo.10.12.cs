/*
 * Helper methods for pattern import that inspect and edit the XML of an entity-manager instance.
 * Two methods compare the names of its "parameters/parameter" elements with a transaction level's
 * primary-key attribute names, one as set equality and one as containment. Others prefix
 * master-page placeholder values and add a "general" component under "components" when one is
 * missing. The last two read a tab's transaction name and write a name back as a
 * "relatedTransaction" attribute passed to the inherited SetReference. No state is kept between
 * calls.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using Artech.Packages.Patterns.UI;
using Artech.Udm.Framework;
using Artech.Architecture.Language.Service;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Objects.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Language;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.References;
using Artech.Genexus.Common.References;
using Artech.Genexus.Common.Helpers;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true only when the parameter names and the primary-key names match in both
        /// directions; duplicates are not counted. For example, parameters {A, B} with key {A} fail
        /// in the first loop on B, and parameters {A} with key {A, B} fail in the second loop on B.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (XmlNode parameter in parameters)
            {
                // Each parameter element must carry a "name" attribute, since its text is read
                // directly; the comparison is ordinal and case-sensitive.
                var pkAttribute = transactionLevel.PrimaryKey.Find(delegate (TransactionAttribute pk) { return parameter.Attributes["name"].InnerText.Equals(pk.Name); });
                if (pkAttribute == null)
                {
                    return false;
                }
            }

            // The first loop rejects extra parameters; this loop rejects key attributes that have
            // no parameter.
            foreach (TransactionAttribute pk in transactionLevel.PrimaryKey)
            {
                bool pkFound = false;

                foreach (XmlNode parameter in parameters)
                {
                    if (parameter.Attributes["name"].InnerText.Equals(pk.Name))
                    {
                        pkFound = true;
                        break;
                    }
                }
                if (!pkFound)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// This is a one-way check that every key attribute appears as a parameter, with extra
        /// parameters allowed. For example, parameters {A, B} with key {A} give true, and an empty
        /// key gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (TransactionAttribute pk in transactionLevel.PrimaryKey)
            {
                bool pkFound = false;

                foreach (XmlNode parameter in parameters)
                {
                    if (parameter.Attributes["name"].InnerText.Equals(pk.Name))
                    {
                        pkFound = true;
                        break;
                    }
                }
                if (!pkFound)
                    return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            if (masterPageNode.Attributes["masterPage"].InnerText == "<none>")
            {
                masterPageNode.Attributes["masterPage"].InnerText = String.Concat("H", masterPageNode.Attributes["masterPage"].InnerText);
            }
            else if (masterPageNode.Attributes["masterPage"].InnerText == "<default>")
            {
                masterPageNode.Attributes["masterPage"].InnerText = String.Concat("H", masterPageNode.Attributes["masterPage"].InnerText);
            }
        }

        /// <summary>
        /// This method is idempotent, because it does nothing when a "general" component already
        /// exists. Otherwise the node must already have a "components" child to receive the new
        /// element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {
                XmlElement generalComponent = entityManagerNode.OwnerDocument.CreateElement("general");

                XmlAttribute codeNode = entityManagerNode.OwnerDocument.CreateAttribute("code");
                codeNode.Value = "General";
                generalComponent.Attributes.Append(codeNode);

                XmlAttribute descNode = entityManagerNode.OwnerDocument.CreateAttribute("description");
                descNode.Value = "General";
                generalComponent.Attributes.Append(descNode);

                XmlAttribute nameNode = entityManagerNode.OwnerDocument.CreateAttribute("name");
                // The name joins the level's name with "General", so level "Customer" yields
                // "CustomerGeneral".
                nameNode.Value = String.Concat(levelElement.Attributes["name"].InnerText, "General");
                generalComponent.Attributes.Append(nameNode);

                XmlNode components = entityManagerNode.SelectSingleNode("components");
                components.AppendChild(generalComponent);
            }
        }

        /// <summary>
        /// Uses only the first "transaction" child and passes its name through the inherited
        /// CleanUpName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTabTransactionName(XmlElement tabElement)
        {
            XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (transactionElement != null)
            {
                return CleanUpName(transactionElement.Attributes["name"].InnerText);
            }
            // An empty string is returned when the tab has no transaction element.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            XmlAttribute relatedTransaction = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
            relatedTransaction.InnerText = transactionName;
            // XmlAttributeCollection.Append replaces any existing attribute with the same name, so
            // repeated calls leave one "relatedTransaction".
            entityManagerTab.Attributes.Append(relatedTransaction);
            // The new attribute is passed by name to the inherited SetReference together with
            // ObjClass.Transaction.
            SetReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }
    }
}
