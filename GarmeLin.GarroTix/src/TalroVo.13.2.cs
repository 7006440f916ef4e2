/*
 * Copies settings from an old pattern instance's XML document onto the transaction that owns the
 * new instance. The business entity name, the five user activity names and the entries of the
 * _autoLinkTransactionAttribute list are each written as properties of that transaction. A section
 * only changes the transaction, and flags it dirty, when its node is found or the list is
 * non-empty.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Transaction mainTransaction = instance.Parent as Transaction;
            // The root element of the old document is the node searched for the named child
            // sections below.
            XmlNode patternPart = oldInstanceFile.Document.DocumentElement;

            //Business Entity
            if (patternPart.SelectSingleNode(@"BusinessEntity") != null)
            {
                XmlNode businessEntityNode = patternPart.SelectSingleNode(@"BusinessEntity");
                // An empty name leaves the transaction untouched and not flagged dirty, unlike the
                // activity section, which always flags it.
                if (!string.IsNullOrEmpty(businessEntityNode.Attributes["name"].Value))
                {
                    mainTransaction.SetPropertyValue("EntitySecurityName", businessEntityNode.Attributes["name"].Value);
                    mainTransaction.Dirty = true;
                }
            }
            
            //User actions
            if (patternPart.SelectSingleNode(@"ActivityNaming") != null)
            {
                XmlNode userActions = patternPart.SelectSingleNode(@"ActivityNaming");
                // A missing attribute still sets its property, through the helper below, to an
                // empty string; a node carrying only insert clears the other four.
                SetPropertyValue(mainTransaction, "UserActivityInsert", userActions.Attributes["insert"]);
                SetPropertyValue(mainTransaction, "UserActivityUpdate", userActions.Attributes["update"]);
                SetPropertyValue(mainTransaction, "UserActivityDelete", userActions.Attributes["delete"]);
                SetPropertyValue(mainTransaction, "UserActivityDisplay", userActions.Attributes["display"]);
                SetPropertyValue(mainTransaction, "UserActivityList", userActions.Attributes["list"]);
                mainTransaction.Dirty = true;
            }

            //AutoLink
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute tAttribute in _autoLinkTransactionAttribute)
                {
                    SetPropertyInTransactionAttribute(mainTransaction, tAttribute.AttributeName, "AutoLink", tAttribute.LinkAutomatically);
                    SetPropertyInTransactionAttribute(mainTransaction, tAttribute.AttributeName, "LinkTo", tAttribute.LinkTo);
                    SetPropertyInTransactionAttribute(mainTransaction, tAttribute.AttributeName, "LinkToParameters", tAttribute.LinkParameters);
                }
                // The link settings are written onto structure attributes, so the structure is
                // flagged changed along with the transaction.
                mainTransaction.Structure.Dirty = true;
                mainTransaction.Dirty = true;
            }
        }

        /// <summary>
        /// Writes the attribute's value, or an empty string when the attribute is null, so a prior
        /// value is always replaced.
        /// </summary>
        public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
        {
            if (nodeAttribute != null)
            {
                mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
                return;
            }
            mainTransaction.SetPropertyValue(protertyName, string.Empty);
        }

    }
}
