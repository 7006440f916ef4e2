/*
 * Copies settings from an old pattern instance file's XML onto the transaction that owns the
 * converted instance. The business entity name and the five user-activity names come from the XML,
 * while per-attribute link settings come from the _autoLinkTransactionAttribute collection. Each
 * block that writes something marks the transaction dirty.
 */
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction transaction = instance.Parent as Transaction;

			XmlNode root = oldInstanceFile.Document.DocumentElement;
			if (root.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode entityNode = root.SelectSingleNode("BusinessEntity");
				// An empty name leaves the existing EntitySecurityName untouched.
				if (!string.IsNullOrEmpty(entityNode.Attributes["name"].Value))
				{
					//Entity Security Name
					transaction.SetPropertyValue("EntitySecurityName", entityNode.Attributes["name"].Value);
					transaction.Dirty = true;
				}
			}

			// User Activity Insert, Delete, etc
			if (root.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode entityUserActivityNode = root.SelectSingleNode("ActivityNaming");
				// Every one of the five properties is written even when its XML attribute is
				// missing, because the helper then stores an empty string.
				SetPropertyValue(transaction, "UserActivityInsert", entityUserActivityNode.Attributes["insert"]);
				SetPropertyValue(transaction, "UserActivityUpdate", entityUserActivityNode.Attributes["update"]);
				SetPropertyValue(transaction, "UserActivityDelete", entityUserActivityNode.Attributes["delete"]);
				SetPropertyValue(transaction, "UserActivityDisplay", entityUserActivityNode.Attributes["display"]);
				SetPropertyValue(transaction, "UserActivityList", entityUserActivityNode.Attributes["list"]);

				transaction.Dirty = true;
			}
			// The dirty flags are set only when at least one auto-link entry exists.
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (AutoLinkTransactionAttribute attribute in _autoLinkTransactionAttribute)
				{
					// Each entry writes three properties onto the transaction attribute whose name
					// matches the entry.
					SetPropertyInTransactionAttribute(transaction, attribute.Name, "AutoLink", attribute.AutoLink);
					SetPropertyInTransactionAttribute(transaction, attribute.Name, "LinkTo", attribute.LinkTo);
					SetPropertyInTransactionAttribute(transaction, attribute.Name, "LinkToParameters", attribute.LinkToParameters);
				}

				// Both the structure part and the transaction itself are flagged as changed.
				transaction.Structure.Dirty = true;
				transaction.Dirty = true;
			}
		}

		/// <summary>
		/// Writes the attribute's value, or an empty string when the attribute is null, so a
		/// missing XML attribute clears the property instead of keeping its earlier value.
		/// </summary>
		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			if (nodeAttribute != null)
				mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
			else
				mainTransaction.SetPropertyValue(protertyName, string.Empty);
		} 
	}
}
