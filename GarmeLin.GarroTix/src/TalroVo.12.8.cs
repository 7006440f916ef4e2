/*
 * Copies settings from the old instance XML onto the pattern instance's parent transaction after
 * conversion. A BusinessEntity name becomes EntitySecurityName, ActivityNaming attributes become
 * the five user activity properties, and the entries in _autoLinkTransactionAttribute are applied
 * to their named transaction attributes. Each group that applies ends with a save.
 */
namespace GarmeLin.GarroTix
{
    using System;
    using System.Xml;

    using Artech.Genexus.Common.Objects;
    using Artech.Packages.Patterns.Objects;
    using Artech.Packages.Patterns.Custom;

    internal class TalroVo : PatternImportHelper
    {
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Transaction mainTransaction = instance.ParentObject as Transaction;
            XmlNode pnode = oldInstanceFile.Document.DocumentElement;

            if (pnode.SelectSingleNode("BusinessEntity") != null)
            {
                XmlNode businessEntityNode = pnode.SelectSingleNode("BusinessEntity");
                // The name is written only when the attribute value is non-empty; an empty name
                // keeps the existing property and skips the save.
                if (!String.IsNullOrEmpty(businessEntityNode.Attributes["name"].Value))
                {
                    mainTransaction.SetPropertyValue("EntitySecurityName", businessEntityNode.Attributes["name"].Value);
                    mainTransaction.EnsureSave(true);
                }
            }

            if (pnode.SelectSingleNode("ActivityNaming") != null)
            {
                XmlNode activityNodeProperties = pnode.SelectSingleNode("ActivityNaming");
                // All five properties are written even when their XML attribute is missing;
                // SetPropertyValue below clears such a property to an empty string.
                SetPropertyValue(mainTransaction, "UserActivityInsert", activityNodeProperties.Attributes["insert"]);
                SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNodeProperties.Attributes["update"]);
                SetPropertyValue(mainTransaction, "UserActivityDelete", activityNodeProperties.Attributes["delete"]);
                SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNodeProperties.Attributes["display"]);
                SetPropertyValue(mainTransaction, "UserActivityList", activityNodeProperties.Attributes["list"]);
                mainTransaction.EnsureSave(true);
            }

            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute current in _autoLinkTransactionAttribute)
                {
                    SetPropertyInTransactionAttribute(mainTransaction, current.AttributeName, "AutoLink", current.AutoLink);
                    SetPropertyInTransactionAttribute(mainTransaction, current.AttributeName, "LinkTo", current.LinkTo);
                    SetPropertyInTransactionAttribute(mainTransaction, current.AttributeName, "LinkToParameters", current.LinkToParameters);
                }
                // Saving happens once after every entry is applied, not once per entry.
                mainTransaction.Structure.EnsureSave(true);
                mainTransaction.EnsureSave(true);
            }
        }

        /// <summary>
        /// A missing attribute yields an empty string rather than leaving the property's previous
        /// value in place.
        /// </summary>
        public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
        {
            if (nodeAttribute != null)
                mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
            else
                mainTransaction.SetPropertyValue(protertyName, string.Empty);
        }
    }
}
