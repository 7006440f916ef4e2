/*
 * Copies settings from an old pattern instance XML document onto the transaction that the
 * converted instance holds, after the base import has converted it. The BusinessEntity name is
 * copied only when it is present and non-empty. The five ActivityNaming attributes are written
 * through SetPropertyValue, so any that are missing become empty strings. Each queued auto-link
 * entry then sets three properties on its named transaction attribute. Each block that writes
 * something marks the transaction dirty.
 */
using System;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Objects;

namespace GarmeLin.GarroTix
{
	internal class TalroVo: PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = instance.Object as Transaction;
			XmlNode endingInstanceRoot = (XmlNode)oldInstanceFile.Document.DocumentElement;
			if (endingInstanceRoot.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode entityNode = (XmlNode)endingInstanceRoot.SelectSingleNode("BusinessEntity");

				// An absent or empty name leaves EntitySecurityName unchanged, unlike the activity
				// properties below.
				if (entityNode.Attributes["name"] != null && !string.IsNullOrEmpty(entityNode.Attributes["name"].Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", entityNode.Attributes["name"].Value);
					mainTransaction.Dirty = true;
				}
			}

			if (endingInstanceRoot.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode boundElement = (XmlNode)endingInstanceRoot.SelectSingleNode("ActivityNaming");
				// All five properties are always written once the element exists; for example, a
				// node with only insert="X" sets UserActivityInsert to X and clears the other
				// four.
				SetPropertyValue(mainTransaction, "UserActivityInsert", boundElement.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", boundElement.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", boundElement.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", boundElement.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", boundElement.Attributes["list"]);
				mainTransaction.Dirty = true;
			}

			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (AutoLinkTransactionAttribute oAttribute in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, oAttribute.TransactionAttributeName, "AutoLink", oAttribute.AutoLinkOptions);
					SetPropertyInTransactionAttribute(mainTransaction, oAttribute.TransactionAttributeName, "LinkTo", oAttribute.LinkToAttributeName);
					SetPropertyInTransactionAttribute(mainTransaction, oAttribute.TransactionAttributeName, "LinkToParameters", oAttribute.AutoLinkParameters);
				}
				// The structure is flagged as well as the transaction, since the changes were made
				// to structure attributes.
				mainTransaction.Structure.Dirty = true;
				mainTransaction.Dirty = true;
			}
		}

		/// <summary>
		/// A missing attribute writes an empty string instead of keeping the earlier value.
		/// </summary>
		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			if (nodeAttribute == null)
			{
				mainTransaction.SetPropertyValue(protertyName, string.Empty);
				return;
			}

			mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
		}
	}
}
