/*
 * After a pattern instance is converted from an old instance file, copies settings from the old
 * XML root onto the instance's parent transaction. The business entity name goes to
 * EntitySecurityName, and the activity naming attributes go to five UserActivity properties.
 * Auto-link settings held in the _autoLinkTransactionAttribute collection are applied per
 * attribute. Each of the three blocks saves only when its input is present.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.WorkWithDevices;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo: PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = instance.ParentObject as Transaction;
			XmlNode node = oldInstanceFile.Document.DocumentElement;

			if (node.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode nodeBusinessEntity = node.SelectSingleNode("BusinessEntity");
				// An empty name leaves EntitySecurityName untouched and skips the save.
				if (!string.IsNullOrEmpty(nodeBusinessEntity.Attributes["name"].Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", nodeBusinessEntity.Attributes["name"].Value);
					mainTransaction.EnsureSave(true);
				}
			}

			if (node.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode nodeActivityNaming = node.SelectSingleNode("ActivityNaming");
				// Unlike the entity name, a missing attribute here clears the property to an empty
				// string through the helper below.
				SetPropertyValue(mainTransaction, "UserActivityInsert", nodeActivityNaming.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", nodeActivityNaming.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", nodeActivityNaming.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", nodeActivityNaming.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", nodeActivityNaming.Attributes["list"]);
				mainTransaction.EnsureSave(true);
			}

			if (_autoLinkTransactionAttribute.Count > 0)
			{
				// Each entry writes three properties (AutoLink, LinkTo, LinkToParameters) onto the
				// transaction attribute named by AttributeName.
				foreach (AutoLinkTransactionAttribute transactionAttribute in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, transactionAttribute.AttributeName, "AutoLink", transactionAttribute.AutoLink);
					SetPropertyInTransactionAttribute(mainTransaction, transactionAttribute.AttributeName, "LinkTo", transactionAttribute.LinkTo);
					SetPropertyInTransactionAttribute(mainTransaction, transactionAttribute.AttributeName, "LinkToParameters", transactionAttribute.LinkToParameters);
				}

				// The Structure part is saved before the transaction itself, so the per-attribute
				// changes are written along with it.
				mainTransaction.Structure.EnsureSave(true);
				mainTransaction.EnsureSave(true);
			}
		}

		/// <summary>
		/// A null attribute writes string.Empty, so an absent XML attribute resets the property
		/// instead of keeping its earlier value.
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
