/*
 * Carries settings from an old pattern instance XML document onto the transaction produced by
 * conversion. The root's BusinessEntity name becomes EntitySecurityName, and the five
 * ActivityNaming attributes become UserActivity properties through SetPropertyValue. Each entry of
 * the shared _autoLinkTransactionAttribute list is written as AutoLink, LinkTo and
 * LinkToParameters on the transaction attribute it names. Each section that writes also sets Dirty
 * so the change is kept.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Jalnora.Genexus.Common.Objects.Transaction transaction = instance.KBObject as Jalnora.Genexus.Common.Objects.Transaction;

            XmlNode bhElement = oldInstanceFile.Document.DocumentElement;

            if (bhElement.SelectSingleNode("BusinessEntity") != null)
            {
                XmlNode businessEntity = bhElement.SelectSingleNode("BusinessEntity");
                // An empty name leaves EntitySecurityName as it was and does not mark the
                // transaction dirty.
                if (!string.IsNullOrEmpty(businessEntity.Attributes["name"].Value))
                {
                    transaction.SetPropertyValue("EntitySecurityName", businessEntity.Attributes["name"].Value);
                    transaction.Dirty = true;
                }
            }

            if (bhElement.SelectSingleNode("ActivityNaming") != null)
            {
                XmlNode user_Activity = bhElement.SelectSingleNode("ActivityNaming");
                // All five properties are written every time; a missing attribute such as an
                // absent "delete" sets UserActivityDelete to an empty string instead of keeping
                // its old value.
                SetPropertyValue(transaction, "UserActivityInsert", user_Activity.Attributes["insert"]);
                SetPropertyValue(transaction, "UserActivityList", user_Activity.Attributes["list"]);
                SetPropertyValue(transaction, "UserActivityUpdate", user_Activity.Attributes["update"]);
                SetPropertyValue(transaction, "UserActivityDisplay", user_Activity.Attributes["display"]);
                SetPropertyValue(transaction, "UserActivityDelete", user_Activity.Attributes["delete"]);
                transaction.Dirty = true;
            }

            // With an empty list nothing is written and neither dirty flag changes.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute autoLink in _autoLinkTransactionAttribute)
                {
                    SetPropertyInTransactionAttribute(transaction, autoLink.AttributeName, "AutoLink", autoLink.AutoLink);
                    SetPropertyInTransactionAttribute(transaction, autoLink.AttributeName, "LinkTo", autoLink.LinkTo);
                    SetPropertyInTransactionAttribute(transaction, autoLink.AttributeName, "LinkToParameters", autoLink.LinkToParameters);
                }

                // The three properties are set on individual transaction attributes, so the
                // structure is flagged as well as the transaction.
                transaction.Structure.Dirty = true;
                transaction.Dirty = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPropertyValue(Jalnora.Genexus.Common.Objects.Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
        {
            // A null attribute yields string.Empty, so an absent XML attribute clears the property
            // rather than skipping it.
            if (nodeAttribute != null)
            {
                mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
            }
            else
            {
                mainTransaction.SetPropertyValue(protertyName, string.Empty);
            }
        }

        #endregion Methods
    }
}
