/*
 * Carries settings from an old pattern instance XML document onto the transaction behind a
 * converted pattern instance, then applies the auto-link entries to that transaction's attributes.
 * PostConvertInstance reads the old root for BusinessEntity and ActivityNaming elements and copies
 * their attributes into transaction properties, partly through SetPropertyValue, which writes an
 * empty string for an absent attribute. Each group of changes is followed by SetDirty on what it
 * changed.
 */
using System.Xml;

using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Packages.Patterns.CustomUserControls;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Genexus.Common.Parts;

using Jalnora.Architecture.UI.Framework;
using Jalnora.Packages.Patterns.UI;
using System.Windows.Forms;
using GarmeLin.SELDAZO.Common.UI.Custom.CommandsRibbon;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
	/// <summary>
	/// Allow automatically handle some common conversions to the new pattern version.
	/// </summary>
	/// <param name="instance">Pattern instance</param>
	/// <param name="oldInstanceFile">Old pattern instance file (if null at the time of packages conversion).</param>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Jalnora.Genexus.Common.Objects.Transaction transaction;
            System.Xml.XmlNode rootNode;
            System.Xml.XmlNode businessEntityNode;

            System.Xml.XmlNode activityNamingNode;

            transaction = GetInstanceObject(instance) as Jalnora.Genexus.Common.Objects.Transaction;

            // When oldInstanceFile is null both XML steps are skipped and only the auto-link list
            // below is applied.
            if (oldInstanceFile != null)
            {
                rootNode = (System.Xml.XmlNode)oldInstanceFile.Document.DocumentElement;

                if (rootNode.SelectSingleNode("BusinessEntity") != null)
                {
                    businessEntityNode = rootNode.SelectSingleNode("BusinessEntity");

                    // An empty name leaves EntitySecurityName as it was and does not mark the
                    // transaction dirty.
                    if (!string.IsNullOrEmpty(businessEntityNode.Attributes["name"].Value))
                    {
                        transaction.SetPropertyValue("EntitySecurityName", businessEntityNode.Attributes["name"].Value);
                        SetDirty(transaction, true);
                    }
                }

                if (rootNode.SelectSingleNode("ActivityNaming") != null)
                {
                    activityNamingNode = rootNode.SelectSingleNode("ActivityNaming");

                    // A missing attribute clears its property: an ActivityNaming element with only
                    // insert="A" sets UserActivityInsert to A and the other four properties to
                    // empty strings.
                    SetPropertyValue(transaction, "UserActivityInsert", activityNamingNode.Attributes["insert"]);
                    SetPropertyValue(transaction, "UserActivityUpdate", activityNamingNode.Attributes["update"]);
                    SetPropertyValue(transaction, "UserActivityDelete", activityNamingNode.Attributes["delete"]);
                    SetPropertyValue(transaction, "UserActivityDisplay", activityNamingNode.Attributes["display"]);
                    SetPropertyValue(transaction, "UserActivityList", activityNamingNode.Attributes["list"]);

                    // Marked dirty once after all five writes, whether or not any attribute was
                    // present.
                    SetDirty(transaction, true);
                }
            }

            // An empty list skips the loop and leaves both dirty flags untouched.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute att in _autoLinkTransactionAttribute)
                {
                    // The three properties go to the transaction attribute named by the entry, in
                    // the order AutoLink, LinkTo, LinkToParameters.
                    SetPropertyInTransactionAttribute(transaction, att.AttributeName, "AutoLink", att.AutoLink);

                    SetPropertyInTransactionAttribute(transaction, att.AttributeName, "LinkTo", att.LinkToObject);

                    SetPropertyInTransactionAttribute(transaction, att.AttributeName, "LinkToParameters", att.LinkToParameters);
                }

                // The structure and the transaction are each marked dirty once after the loop, not
                // once per entry.
                SetDirty(transaction.Structure, true);
                SetDirty(transaction, true);
            }
			return;
		}

		/// <summary>
		/// Writes the attribute's value into the named property, or an empty string when the
		/// attribute is null, so an absent attribute replaces any earlier value instead of keeping
		/// it.
		/// </summary>
		public void SetPropertyValue(Jalnora.Genexus.Common.Objects.Transaction mainTransaction, string protertyName, System.Xml.XmlAttribute nodeAttribute)
		{
			if ((nodeAttribute == null)) {
				mainTransaction.SetPropertyValue(protertyName, string.Empty);
				return;
			}
			mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
		}
    }
}
