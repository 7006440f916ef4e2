/*
 * Copies settings from an old pattern instance's XML document onto the instance's main transaction
 * after conversion. The root's BusinessEntity child supplies the entity security name, and its
 * ActivityNaming child supplies five user activity names. Each queued auto-link entry then sets
 * AutoLink, LinkTo and LinkToParameters on its named transaction attribute.
 */
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{

		#region PatternHelper methods
	

		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = instance.GetPropertyValue(ComponentHelper.PROPERTY_MAIN_TREE) as Transaction;

			const string SecurityActivityLevel = "BusinessEntity";

			XmlNode rootNode = oldInstanceFile.Document.DocumentElement;

			// SelectSingleNode with a bare name matches only a direct child of the root element,
			// so deeper BusinessEntity nodes are ignored.
			XmlNode businessEntity = rootNode.SelectSingleNode(SecurityActivityLevel);
			if (businessEntity != null)
			{
				XmlAttribute nameAttribute = businessEntity.Attributes["name"];
				// A missing or empty name leaves EntitySecurityName untouched and skips this
				// Activate call.
				if (nameAttribute != null && !string.IsNullOrEmpty(nameAttribute.Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", nameAttribute.Value);
					mainTransaction.Activate(true);
				}
			}

			XmlNode activityNaming = rootNode.SelectSingleNode("ActivityNaming");
			if (activityNaming != null)
			{
				// When ActivityNaming exists, all five properties are written, so any absent
				// attribute clears its property to an empty string.
				SetPropertyValue(mainTransaction, "UserActivityInsert", activityNaming.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNaming.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", activityNaming.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNaming.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", activityNaming.Attributes["list"]);
				mainTransaction.Activate(true);
			}

			// With no queued entries, neither the structure nor the transaction is activated here.
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (AutoLinkTransactionAttribute autoLink in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, autoLink.TransactionAttributeName, "AutoLink", autoLink.AutoLink);
					SetPropertyInTransactionAttribute(mainTransaction, autoLink.TransactionAttributeName, "LinkTo", autoLink.LinkTo);
					SetPropertyInTransactionAttribute(mainTransaction, autoLink.TransactionAttributeName, "LinkToParameters", autoLink.LinkToParameters);
				}

				// The structure is activated before the transaction that owns it.
				mainTransaction.Structure.Activate(true);
				mainTransaction.Activate(true);
			}
		}

		/// <summary>
		/// For example, &lt;ActivityNaming insert="Ins"/&gt; gives UserActivityInsert "Ins" and the
		/// other four properties "".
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
		#endregion
	}
}
