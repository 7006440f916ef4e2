/*
 * Copies settings from an old pattern-instance XML document onto the instance's Transaction. A
 * BusinessEntity element supplies a security entity name, and an ActivityNaming element supplies
 * five user-activity names. Each entry of _autoLinkTransactionAttribute then sets link properties
 * on the transaction attribute it names. Every branch that changes something marks the transaction
 * dirty.
 */
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using GarmeLin.GarroTix;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction primaryStructure = instance.KBObject as Transaction;
			XmlNode xmlNode = oldInstanceFile.Document.DocumentElement;
			if (xmlNode.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode xmlNode2 = xmlNode.SelectSingleNode("BusinessEntity");
				// Only a non-empty name is written, so an empty one leaves EntitySecurityName as
				// it was.
				if (!string.IsNullOrEmpty(xmlNode2.Attributes["name"].Value))
				{
					primaryStructure.SetPropertyValue("EntitySecurityName", xmlNode2.Attributes["name"].Value);
					primaryStructure.Dirty = true;
				}
			}
			if (xmlNode.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode xmlNode3 = xmlNode.SelectSingleNode("ActivityNaming");
				// All five properties are always written when ActivityNaming exists. Any attribute
				// missing from the element clears its property to an empty string instead of
				// keeping the earlier value.
				SetPropertyValue(primaryStructure, "UserActivityInsert", xmlNode3.Attributes["insert"]);
				SetPropertyValue(primaryStructure, "UserActivityUpdate", xmlNode3.Attributes["update"]);
				SetPropertyValue(primaryStructure, "UserActivityDelete", xmlNode3.Attributes["delete"]);
				SetPropertyValue(primaryStructure, "UserActivityDisplay", xmlNode3.Attributes["display"]);
				SetPropertyValue(primaryStructure, "UserActivityList", xmlNode3.Attributes["list"]);
				primaryStructure.Dirty = true;
			}
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				// For each entry, AutoLink, LinkTo and LinkToParameters are set on the transaction
				// attribute whose name matches the entry's Name.
				foreach (AutoLinkTransactionAttribute autoLinkTransactionAttribute in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(primaryStructure, autoLinkTransactionAttribute.Name, "AutoLink", autoLinkTransactionAttribute.AutoLinkOption);
					SetPropertyInTransactionAttribute(primaryStructure, autoLinkTransactionAttribute.Name, "LinkTo", autoLinkTransactionAttribute.Link);
					SetPropertyInTransactionAttribute(primaryStructure, autoLinkTransactionAttribute.Name, "LinkToParameters", autoLinkTransactionAttribute.Parameters);
				}
				primaryStructure.Structure.Dirty = true;
				primaryStructure.Dirty = true;
			}
		}

		/// <summary>
		/// Turns an optional XML attribute into a property value. For example, insert="X" gives
		/// "X", while an absent attribute gives string.Empty.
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
