/*
 * Carries settings from an old pattern instance's XML root over to the pattern's main transaction
 * as property values. The business entity name, the five activity names and the auto-link settings
 * for transaction attributes are handled in turn, and each group is applied only when its source
 * is present. Each changed object is flagged dirty after its properties are set.
 */
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = instance.GetGenexusPattern(K2BESPattern.Definition) as Transaction;

			XmlNode	OldPatternSettingsNode = oldInstanceFile.Document.DocumentElement;

			XmlNode businessEntityNode = OldPatternSettingsNode.SelectSingleNode("BusinessEntity");
			if (businessEntityNode != null)
			{
				XmlAttribute businessEntityNameNode = businessEntityNode.Attributes["name"];

				// A missing or empty name attribute leaves EntitySecurityName untouched, unlike
				// the activity names below.
				if (businessEntityNameNode != null && !string.IsNullOrEmpty(businessEntityNameNode.Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", businessEntityNameNode.Value);
					mainTransaction.Dirty = true;
				}
			}

			XmlNode OldActivityNamingNode = OldPatternSettingsNode.SelectSingleNode("ActivityNaming");

			if (OldActivityNamingNode != null)
			{
				// Once the ActivityNaming node exists, every one of the five properties is
				// written, and an absent attribute sets its property to an empty string.
				SetPropertyValue(mainTransaction, "UserActivityInsert", OldActivityNamingNode.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", OldActivityNamingNode.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", OldActivityNamingNode.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", OldActivityNamingNode.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", OldActivityNamingNode.Attributes["list"]);
				mainTransaction.Dirty = true;
			}

			// Each entry in this class's auto-link list sets AutoLink, LinkTo and LinkToParameters
			// on the transaction attribute it names.
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (AutoLinkTransactionAttribute tranAttribute in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, tranAttribute.AttributeName, "AutoLink", tranAttribute.AutoLink);
					SetPropertyInTransactionAttribute(mainTransaction, tranAttribute.AttributeName, "LinkTo", tranAttribute.LinkTo);
					SetPropertyInTransactionAttribute(mainTransaction, tranAttribute.AttributeName, "LinkToParameters", tranAttribute.LinkToParameters);
				}

				// Both the structure and the transaction itself are flagged, since the values were
				// set on structure attributes.
				mainTransaction.Structure.Dirty = true;
				mainTransaction.Dirty = true;
			}
		}

		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A null attribute still writes a value, an empty string, so any earlier value is
			// cleared rather than kept.
			if (nodeAttribute != null)
			{
				mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
				return;
			}
			mainTransaction.SetPropertyValue(protertyName, string.Empty);
		}
	}
}
