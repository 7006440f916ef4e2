/*
 * Helpers for rewriting pattern XML during import, built on PatternImportHelper. Two checks
 * compare an entity manager's parameters/parameter names with a transaction level's primary key
 * attributes. The other methods prefix master page names, add a components/general element when it
 * is absent, and read or write a tab's transaction name. The class keeps no state of its own: each
 * method works only on the nodes passed in and edits them in place.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using System;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Returns true only when the parameter names and key attribute names match as sets,
        /// checked in both directions. Duplicates are not counted, so parameters A, A match key A.
        /// An empty parameter list with an empty key gives true, and names are compared with
        /// case-sensitive string equality.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {

            foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
            {

                // Find returns null when no key attribute's name equals this parameter's name, so
                // the check stops at the first parameter that is not a key.
                if (transactionLevel.PrimaryKey.Find(new Predicate<TransactionAttribute>(att =>
                      (parameterNode.Attributes["name"].InnerText == att.Name))) == null)
                    return false;
            }

            foreach (TransactionAttribute distintasColumnasPK in transactionLevel.PrimaryKey)
            {

                bool flag = false;

                foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
                {

                    if (parameterNode.Attributes["name"].InnerText == distintasColumnasPK.Name)
                    {
                        flag = true;
                        break;
                    }
                }

                if (!flag)
                    return false;

            }

            return true;
        }

        /// <summary>
        /// Checks one direction only: every key attribute must appear among the parameters, and
        /// extra parameters are allowed. Parameters A, B with key A give true, and an empty key
        /// gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {

            foreach (TransactionAttribute att in transactionLevel.PrimaryKey)
            {

                bool flag = false;

                foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
                {

                    if (parameterNode.Attributes["name"].InnerText == att.Name)
                    {
                        flag = true;
                        break;
                    }
                }

                if (!flag)
                    return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            if (masterPageNode.Attributes["masterPage"].InnerText != "<default>")
            {
                if (masterPageNode.Attributes["masterPage"].InnerText != "<none>")
                    masterPageNode.Attributes["masterPage"].InnerText = "H" + masterPageNode.Attributes["masterPage"].InnerText;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {

            //if General node not existing, create it.
            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {

                XmlElement generalNode = entityManagerNode.OwnerDocument.CreateElement("general");

                XmlAttribute codeNode = entityManagerNode.OwnerDocument.CreateAttribute("code");
                XmlAttribute describeNode = entityManagerNode.OwnerDocument.CreateAttribute("description");
                XmlAttribute nameNode = entityManagerNode.OwnerDocument.CreateAttribute("name");

                codeNode.InnerText = "General";
                describeNode.InnerText = "General";
                // The name is the level's name followed by "General", so level "Customer" gives
                // "CustomerGeneral", while code and description are both the fixed text "General".
                nameNode.InnerText = levelElement.Attributes["name"].InnerText + "General";

                generalNode.Attributes.Append(codeNode);
                generalNode.Attributes.Append(describeNode);
                generalNode.Attributes.Append(nameNode);

                entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);

            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTabTransactionName(XmlElement tabElement)
        {
            XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (transactionElement != null)
            {
                // The name passes through the inherited ReplaceGuids. A tab without a transaction
                // child gives an empty string rather than null.
                return ReplaceGuids(transactionElement.Attributes["name"].InnerText);
            }
            else
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {

            XmlAttribute relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");

            relatedTransactionAttribute.InnerText = transactionName;
            // XmlAttributeCollection.Append replaces any existing attribute with the same name, so
            // repeated calls leave a single relatedTransaction.
            entityManagerTab.Attributes.Append(relatedTransactionAttribute);
            // The attribute is set before AddOutputTransaction is called with its name and the
            // Transaction class.
            AddOutputTransaction(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }
    }
}
