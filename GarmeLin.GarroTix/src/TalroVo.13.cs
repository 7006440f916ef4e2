/*
 * Copies settings from an old pattern-instance XML document onto the transaction that owns the
 * converted pattern instance. A named BusinessEntity element sets one property. An ActivityNaming
 * element sets five user-activity properties, and any attribute it lacks is written as an empty
 * string. Each queued auto-link entry sets AutoLink, LinkTo and LinkToParameters on the
 * transaction attribute it names. Each branch that changes something marks the transaction dirty,
 * and the auto-link branch also marks its structure dirty.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction transaction = instance.Parent as Transaction;
			XmlNode oldXmlInstanceRoot = oldInstanceFile.Document.DocumentElement;

			if (oldXmlInstanceRoot.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode businessEntityNode = oldXmlInstanceRoot.SelectSingleNode("BusinessEntity");
				XmlAttribute businessEntityNameAttribute = businessEntityNode.Attributes["name"];
				// An absent or empty name leaves the property untouched, unlike the activity names
				// below, which are cleared.
				if (businessEntityNameAttribute != null && !string.IsNullOrEmpty(businessEntityNameAttribute.Value))
				{
					PropertyDefinitions.BusinessEntityProperty.Instance.SetValue(transaction, businessEntityNameAttribute.Value);
					transaction.Dirty = true;
				}
			}

			if (oldXmlInstanceRoot.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode activityNamingNode = oldXmlInstanceRoot.SelectSingleNode("ActivityNaming");

				// Each call runs whether or not its attribute exists, so an ActivityNaming element
				// with only insert set clears the other four properties.
				SetPropertyValue(transaction, PropertyDefinitions.InsertUserActivityProperty.Instance.Name, activityNamingNode.Attributes["insert"]);
				SetPropertyValue(transaction, PropertyDefinitions.UpdateUserActivityProperty.Instance.Name, activityNamingNode.Attributes["update"]);
				SetPropertyValue(transaction, PropertyDefinitions.DeleteUserActivityProperty.Instance.Name, activityNamingNode.Attributes["delete"]);
				SetPropertyValue(transaction, PropertyDefinitions.DisplayUserActivityProperty.Instance.Name, activityNamingNode.Attributes["display"]);
				SetPropertyValue(transaction, PropertyDefinitions.ListUserActivityProperty.Instance.Name, activityNamingNode.Attributes["list"]);

				transaction.Dirty = true;
			}

            // _autoLinkTransactionAttribute is not filled in this method; when it is empty,
            // neither the structure nor the transaction is marked dirty here.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute autoLinkTransactionAttribute in _autoLinkTransactionAttribute)
                {
                    SetPropertyInTransactionAttribute(transaction, autoLinkTransactionAttribute.Name, "AutoLink", autoLinkTransactionAttribute.AutoLink);
                    SetPropertyInTransactionAttribute(transaction, autoLinkTransactionAttribute.Name, "LinkTo", autoLinkTransactionAttribute.LinkTo);
                    SetPropertyInTransactionAttribute(transaction, autoLinkTransactionAttribute.Name, "LinkToParameters", autoLinkTransactionAttribute.LinkToParameters);
				}

				transaction.Structure.Dirty = true;
				transaction.Dirty = true;
			}
		}

		/// <summary>
		/// Writes the attribute's text into the named property, or an empty string when the
		/// attribute is null, so a missing entry overwrites any earlier value.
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
