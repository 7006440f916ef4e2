/*
 * Copies settings from an older pattern instance's XML onto the transaction that owns the
 * converted instance. The BusinessEntity name and the ActivityNaming attributes under the root
 * element become transaction properties. Auto-link entries held by the base helper are then
 * written onto the transaction's attributes. Each applied group of changes marks the transaction
 * dirty.
 */
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			// The code assumes the parent is a Transaction, because the as-cast gives null for any
			// other parent.
			Transaction transaction = instance.Parent as Transaction;

			XmlNode oldPatternPart = oldInstanceFile.Document.DocumentElement;

			if (oldPatternPart.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode businessEntity = oldPatternPart.SelectSingleNode("BusinessEntity");
				// A missing or empty name leaves EntitySecurityName unchanged, unlike the activity
				// properties below.
				if (businessEntity.Attributes["name"] != null && !string.IsNullOrEmpty(businessEntity.Attributes["name"].Value))
				{
					transaction.SetPropertyValue("EntitySecurityName", businessEntity.Attributes["name"].Value);
					transaction.Dirty = true;
				}
			}

			if (oldPatternPart.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode entityNaming = oldPatternPart.SelectSingleNode("ActivityNaming");

				// All five activity properties are written. For example, XML with no delete
				// attribute sets UserActivityDelete to an empty string.
				SetPropertyValue(transaction, "UserActivityInsert", entityNaming.Attributes["insert"]);
				SetPropertyValue(transaction, "UserActivityUpdate", entityNaming.Attributes["update"]);
				SetPropertyValue(transaction, "UserActivityDelete", entityNaming.Attributes["delete"]);
				SetPropertyValue(transaction, "UserActivityDisplay", entityNaming.Attributes["display"]);
				SetPropertyValue(transaction, "UserActivityList", entityNaming.Attributes["list"]);
				transaction.Dirty = true;
			}

			if (_autoLinkTransactionAttribute.Count() > 0)
			{
				//Update the links to the new ones, instead of referencing the old relation definition.
				foreach (AutoLinkTransactionAttribute attLink in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(transaction, attLink.Attribute, "AutoLink", attLink.AutoLink);
					SetPropertyInTransactionAttribute(transaction, attLink.Attribute, "LinkTo", attLink.LinkTo);
					SetPropertyInTransactionAttribute(transaction, attLink.Attribute, "LinkToParameters", attLink.LinkToParameters);
				}

				// Links are set on structure attributes, so the structure is flagged dirty as well
				// as the transaction.
				transaction.Structure.Dirty = true;
				transaction.Dirty = true;
			}
		}

		/// <summary>
		/// Lets callers pass an attribute that may be null.
		/// </summary>
		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// Create a blank property for the activity naming properties that don't have a related node.
			if (nodeAttribute == null)
			{
				mainTransaction.SetPropertyValue(protertyName, string.Empty);
				return;
			}

			mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
		}
	}
}
