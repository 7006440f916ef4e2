/*
 * Moves settings from an older pattern instance's XML into the transaction that the new instance
 * is built on. PostConvertInstance reads the root element of the old file, copies the
 * business-entity name and the activity names into transaction properties, then applies the
 * auto-link entries held in _autoLinkTransactionAttribute. Each block marks the transaction dirty
 * only when it changed something.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using Artech.Packages.Patterns.Objects;
	using Artech.Packages.Patterns.Custom;
	using Artech.Architecture.Common.Objects;
	using System.Xml;
	using Artech.Common.Helpers;
	using Artech.Common;
	using Artech.Genexus.Common;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Artech.Architecture.Common.Services;
	using Artech.Genexus.Common.Objects;
	using Artech.Architecture.Common.Entities;
	using Artech.Architecture.Common.Objects.Properties;
	using Artech.Common.Collections;
	using Artech.Architecture.Common.PartSupport.Api;
	using Artech.Architecture.Common.Collections;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Types;

	partial class TalroVo : PatternImportHelper
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			// The transaction owned by the converted instance receives every property written
			// below.
			Transaction mainTransaction = instance.KBObject as Transaction;

			XmlNode valuesNode = oldInstanceFile.Document.DocumentElement;

			// The BusinessEntity element is optional; without it, EntitySecurityName is left as it
			// was.
			if (valuesNode.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode bizEntityNode = valuesNode.SelectSingleNode("BusinessEntity");

				// An empty name leaves EntitySecurityName and the dirty flag untouched.
				if (!string.IsNullOrEmpty(bizEntityNode.Attributes["name"].Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", bizEntityNode.Attributes["name"].Value);
					mainTransaction.Dirty = true;
				}
			}

			if (valuesNode.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode activityNamingNode = valuesNode.SelectSingleNode("ActivityNaming");

				// Each of the five properties is always written, so a missing attribute clears it.
				// For example, ActivityNaming with only insert="X" gives UserActivityInsert "X"
				// and sets the other four to empty strings.
				this.SetPropertyValue(mainTransaction, "UserActivityInsert", activityNamingNode.Attributes["insert"]);
				this.SetPropertyValue(mainTransaction, "UserActivityList", activityNamingNode.Attributes["list"]);
				this.SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNamingNode.Attributes["display"]);
				this.SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNamingNode.Attributes["update"]);
				this.SetPropertyValue(mainTransaction, "UserActivityDelete", activityNamingNode.Attributes["delete"]);
				mainTransaction.Dirty = true;
			}

            // Entries come from _autoLinkTransactionAttribute, and each one writes AutoLink,
            // LinkTo and LinkToParameters onto its own attribute in the transaction.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (var item in _autoLinkTransactionAttribute)
                {
                    this.SetPropertyInTransactionAttribute(mainTransaction, item.Attribute, "AutoLink", item.AutoLink);

                    this.SetPropertyInTransactionAttribute(mainTransaction, item.Attribute, "LinkTo", item.LinkTo);
                    this.SetPropertyInTransactionAttribute(mainTransaction, item.Attribute, "LinkToParameters", item.LinktoParameters);

                }
                // These values sit on structure attributes, so the structure part is flagged as
                // well as the transaction.
                mainTransaction.Structure.Dirty = true;
                mainTransaction.Dirty = true;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A null attribute becomes an empty string, which overwrites any earlier value rather
			// than keeping it.
			if (nodeAttribute == null)
			{
				mainTransaction.SetPropertyValue(protertyName, string.Empty);
				return;
			}
			mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
		}
	}
}
