/*
 * After an old pattern instance file is converted, copies settings from its XML root element onto
 * the instance's parent transaction. ActivityNaming attributes become the five UserActivity
 * properties, a non-empty BusinessEntity name becomes EntitySecurityName, and each entry in the
 * class field _autoLinkTransactionAttribute sets three link properties on a named transaction
 * attribute. Each group that changes something marks the transaction dirty.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = instance.Parent as Transaction;
			XmlNode rootNode = oldInstanceFile.Document.DocumentElement;

			// A missing ActivityNaming attribute is not skipped: the helper below writes an empty
			// string, so that property is cleared.
			if (rootNode.SelectSingleNode("ActivityNaming") != null)
			{
				this.SetPropertyValue(mainTransaction, "UserActivityInsert", rootNode.SelectSingleNode("ActivityNaming").Attributes["insert"]);
				this.SetPropertyValue(mainTransaction, "UserActivityList", rootNode.SelectSingleNode("ActivityNaming").Attributes["list"]);
				this.SetPropertyValue(mainTransaction, "UserActivityUpdate", rootNode.SelectSingleNode("ActivityNaming").Attributes["update"]);
				this.SetPropertyValue(mainTransaction, "UserActivityDisplay", rootNode.SelectSingleNode("ActivityNaming").Attributes["display"]);
				this.SetPropertyValue(mainTransaction, "UserActivityDelete", rootNode.SelectSingleNode("ActivityNaming").Attributes["delete"]);
				mainTransaction.Dirty = true;
			}
			if (rootNode.SelectSingleNode("BusinessEntity") != null)
			{
				// GetAttribute returns an empty string for a missing attribute, so a
				// BusinessEntity element without a name leaves EntitySecurityName unchanged.
				if (!string.IsNullOrEmpty((rootNode.SelectSingleNode("BusinessEntity") as XmlElement).GetAttribute("name")))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", (rootNode.SelectSingleNode("BusinessEntity") as XmlElement).GetAttribute("name"));
					mainTransaction.Dirty = true;
				}
			}
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (AutoLinkTransactionAttribute autoLinkAttribute in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, autoLinkAttribute.AttributeName, "AutoLink", autoLinkAttribute.AutoLink);
					SetPropertyInTransactionAttribute(mainTransaction, autoLinkAttribute.AttributeName, "LinkTo", autoLinkAttribute.LinkTo);
					SetPropertyInTransactionAttribute(mainTransaction, autoLinkAttribute.AttributeName, "LinkToParameters", autoLinkAttribute.LinkToParameters);
				}
				// These properties belong to attributes in the transaction structure, so the
				// structure is flagged as changed as well as the transaction.
				mainTransaction.Structure.Dirty = true;
				mainTransaction.Dirty = true;
			}
		}
		
		/// <summary>
		/// Writes the attribute's value, or string.Empty when it is null. For example,
		/// &lt;ActivityNaming insert="X"/&gt; sets UserActivityInsert to X and the other four
		/// properties to empty.
		/// </summary>
		public void SetPropertyValue(Transaction mainTransaction, string protertyName , XmlAttribute nodeAttribute) 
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
