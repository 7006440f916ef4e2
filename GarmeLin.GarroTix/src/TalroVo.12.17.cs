/*
 * Copies settings from an old instance's XML document onto the Transaction that owns the pattern
 * instance. PostConvertInstance reads the root element's BusinessEntity and ActivityNaming
 * children. It then walks the inherited _autoLinkTransactionAttribute collection and calls
 * AddNotification(true) after each group of writes.
 */
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Xml;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;


namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// The target transaction comes from instance.Parent, and the source values come from the
        /// document element of oldInstanceFile.
        /// </summary>
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Transaction mainTransaction = instance.Parent as Transaction;
            XmlNode oldWorkpanelNode = (XmlNode)oldInstanceFile.Document.DocumentElement;
            XmlNode patternWorkpanelNode;

            if (oldWorkpanelNode.SelectSingleNode("BusinessEntity") != null)
            {
                patternWorkpanelNode = (XmlNode)oldWorkpanelNode.SelectSingleNode("BusinessEntity");
                // An empty name leaves EntitySecurityName unchanged, and no notification is
                // raised.
                if (!string.IsNullOrEmpty(patternWorkpanelNode.Attributes["name"].Value))
                {
                    mainTransaction.SetPropertyValue("EntitySecurityName", patternWorkpanelNode.Attributes["name"].Value);
                    mainTransaction.AddNotification(true);
                }
            }

            if (oldWorkpanelNode.SelectSingleNode("ActivityNaming") != null)
            {
                XmlNode activityNamingNode = (XmlNode)oldWorkpanelNode.SelectSingleNode("ActivityNaming");
                // A missing attribute is written as an empty string, so <ActivityNaming
                // insert="Add"/> sets UserActivityInsert to "Add" and the other four properties to
                // "".
                SetPropertyValue(mainTransaction, "UserActivityInsert", (XmlAttribute)activityNamingNode.Attributes["insert"]);
                SetPropertyValue(mainTransaction, "UserActivityUpdate", (XmlAttribute)activityNamingNode.Attributes["update"]);
                SetPropertyValue(mainTransaction, "UserActivityDelete", (XmlAttribute)activityNamingNode.Attributes["delete"]);
                SetPropertyValue(mainTransaction, "UserActivityDisplay", (XmlAttribute)activityNamingNode.Attributes["display"]);
                SetPropertyValue(mainTransaction, "UserActivityList", (XmlAttribute)activityNamingNode.Attributes["list"]);
                mainTransaction.AddNotification(true);
            }

            // An empty collection is skipped, so no notifications are raised for it.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                /* This are properties that has moved to the Transaction properties panel */
                foreach (AutoLinkTransactionAttribute autoLinkTransactionAttribute in _autoLinkTransactionAttribute)
                {
                    SetPropertyInTransactionAttribute(mainTransaction, autoLinkTransactionAttribute.Name, "AutoLink", autoLinkTransactionAttribute.AutoLink);
                    SetPropertyInTransactionAttribute(mainTransaction, autoLinkTransactionAttribute.Name, "LinkTo", autoLinkTransactionAttribute.LinkTo);
                    SetPropertyInTransactionAttribute(mainTransaction, autoLinkTransactionAttribute.Name, "LinkToParameters", autoLinkTransactionAttribute.LinkToParameters);
                }
                // The structure and the transaction are each notified once, after all entries are
                // written rather than per entry.
                mainTransaction.Structure.AddNotification(true);
                mainTransaction.AddNotification(true);
            }
        }

        /// <summary>
        /// Both branches write the property, so a null attribute clears any earlier value instead
        /// of keeping it.
        /// </summary>
        public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
        {
            if (nodeAttribute != null)
            {
                mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
            }
            else
            {
                mainTransaction.SetPropertyValue(protertyName, string.Empty);
            }
        }
    }
}
