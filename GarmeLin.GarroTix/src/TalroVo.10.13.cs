/*
 * Copies settings from a pattern instance's pre-migration XML onto the transaction that owns the
 * instance. PostConvertInstance reads the BusinessEntity and ActivityNaming elements and writes
 * them as transaction properties, saving after each group it finds. It then applies the collected
 * auto-link entries to the transaction's attributes and saves the structure before the
 * transaction. SetPropertyValue turns a missing XML attribute into an empty property value.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.New.SDTStructure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Packaging;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils.ObjectTransformation;
using LanviRa.Utils.Patterns;
using LanviRa.Utils.Progress;
using System;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = instance.GetParent() as Transaction;
			XmlNode oldDocumentRoot = oldInstanceFile.Document.DocumentElement; // Xml documento de antes de la migracion

			XmlNode BusinessEntityNode = oldDocumentRoot.SelectSingleNode("BusinessEntity");
			if (BusinessEntityNode != null)
			{
				// Only a non-empty name is copied; an absent BusinessEntity element or an empty
				// name leaves EntitySecurityName unchanged.
				if (!String.IsNullOrEmpty(BusinessEntityNode.Attributes["name"].Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", BusinessEntityNode.Attributes["name"].Value);
					mainTransaction.Save(true);
				}
			}

			XmlNode xmlUserActivity = oldDocumentRoot.SelectSingleNode("ActivityNaming");
			if (xmlUserActivity != null)
			{
				// Each attribute missing from ActivityNaming blanks its property, so an element
				// with only insert="X" clears the other four.
				SetPropertyValue(mainTransaction, "UserActivityInsert", xmlUserActivity.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", xmlUserActivity.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", xmlUserActivity.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", xmlUserActivity.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", xmlUserActivity.Attributes["list"]);
				mainTransaction.Save(true);
			}

			// When the inherited list is empty, no attribute is touched and no extra save happens.
			var autoLinkTransactionList = _autoLinkTransactionAttribute;
			if (autoLinkTransactionList.Count > 0)
			{
				foreach (var autoLinkTransaction in autoLinkTransactionList)
				{
					SetPropertyInTransactionAttribute(mainTransaction, 
						autoLinkTransaction.AttributeName, 
						"LinkTo", 
						autoLinkTransaction.LinkTo);

					SetPropertyInTransactionAttribute(mainTransaction, 
						autoLinkTransaction.AttributeName, 
						"LinkToParameters", 
						autoLinkTransaction.InputAttributes);

					SetPropertyInTransactionAttribute(mainTransaction, 
						autoLinkTransaction.AttributeName, 
						"AutoLink", 
						autoLinkTransaction.IsAutoLink);
				}
				// The attribute properties set in the loop belong to the structure part, so it is
				// saved as well as the transaction.
				mainTransaction.Structure.Save(true);
				mainTransaction.Save(true);
			}

		}
		/// <summary>
		/// Writes the attribute's value to the named property, or an empty string when the
		/// attribute is null, so a missing attribute still overwrites any earlier value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			if (nodeAttribute != null)
			{
				mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
			}
			else
			{
				mainTransaction.SetPropertyValue(protertyName, String.Empty);
			}
			return;
		}
	}
}
