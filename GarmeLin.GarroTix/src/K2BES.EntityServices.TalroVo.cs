/*
 * Copies settings from an older instance XML document onto the parent transaction after
 * conversion: the business-entity name, five user-activity names, and auto-link properties for
 * each entry in _autoLinkTransactionAttribute. Each group is applied only when its source is
 * present, and each applied group marks the transaction modified.
 */
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = GetParent(instance) as Transaction;
			XmlNode oldRoot = oldInstanceFile.Document.DocumentElement;

			if (oldRoot.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode businessEntity = oldRoot.SelectSingleNode("BusinessEntity");
				// An empty name leaves EntitySecurityName unchanged rather than clearing it.
				if (!string.IsNullOrEmpty(businessEntity.Attributes["name"].Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", businessEntity.Attributes["name"].Value);
					MarkModified(mainTransaction, true);
				}
			}

			if (oldRoot.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode activityNaming = oldRoot.SelectSingleNode("ActivityNaming");
				// Unlike the business-entity name, a missing activity attribute clears its
				// property to an empty string through the helper below.
				SetPropertyValue(mainTransaction, "UserActivityInsert", activityNaming.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNaming.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", activityNaming.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNaming.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", activityNaming.Attributes["list"]);
				MarkModified(mainTransaction, true);
			}

			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (AutoLinkTransactionAttribute theAL in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, (string)GetAttributeName(theAL), "AutoLink", GetAutoLink(theAL));
					SetPropertyInTransactionAttribute(mainTransaction, (string)GetAttributeName(theAL), "LinkTo", GetLinkTo(theAL));
					SetPropertyInTransactionAttribute(mainTransaction, (string)GetAttributeName(theAL), "LinkToParameters", GetLinkToParameters(theAL));
				}
				// Marking the structure as well as the transaction records the per-attribute
				// property changes made in the loop.
				MarkModified(mainTransaction.Structure, true);
				MarkModified(mainTransaction, true);
			}
		}

		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A null attribute, for example an ActivityNaming element without a delete attribute,
			// sets the property to string.Empty.
			if (nodeAttribute != null)
				mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
			else
				mainTransaction.SetPropertyValue(protertyName, string.Empty);
		}
	}
}
