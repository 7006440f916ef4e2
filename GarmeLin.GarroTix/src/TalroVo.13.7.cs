/*
 * Carries settings from an old XML pattern instance onto the instance's Transaction after
 * conversion. The business entity name becomes the security name, and the activity naming
 * attributes become the five user activity properties. Each collected auto-link entry then sets
 * three link properties on its attribute. Every block that changes something saves its own work.
 */
namespace GarmeLin.GarroTix
{
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using Jalnora.SELDAZO.Common;
	using Artech.Udm.Framework;
	using LanviRa.Resources;
	using System;
	using System.Xml;

	internal class TalroVo : PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			// Every later property write and save goes to this Transaction.
			Transaction mainTransaction = instance.KBObject as Transaction;
			XmlNode oldXmlInstance = oldInstanceFile.Document.DocumentElement;

			XmlNode businessEntityNode = oldXmlInstance.SelectSingleNode("BusinessEntity");
			if (businessEntityNode != null)
			{
				//security name
				if (businessEntityNode.Attributes["name"] != null && !String.IsNullOrEmpty(businessEntityNode.Attributes["name"].Value))
				{
					// The save happens only when the name attribute is present and non-empty;
					// otherwise the security name is left unchanged.
					mainTransaction.SetPropertyValue("EntitySecurityName", businessEntityNode.Attributes["name"].Value);
					mainTransaction.Save();
				}
			}

			XmlNode activityNamingNode = oldXmlInstance.SelectSingleNode("ActivityNaming");

			//activity names                        
			if (activityNamingNode != null)
			{
				// All five properties are written whenever the ActivityNaming node exists, so a
				// missing attribute clears its property to an empty string rather than keeping the
				// old value.
				SetPropertyValue(mainTransaction, "UserActivityInsert", activityNamingNode.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNamingNode.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", activityNamingNode.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNamingNode.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", activityNamingNode.Attributes["list"]);
				mainTransaction.Save();
			}

			// Each entry writes AutoLink, LinkTo and LinkToParameters for the attribute it names;
			// nothing is saved when the collection is empty.
			if (_autoLinkTransactionAttribute.Count > 0) {

				//Update Auto Link TRN attributes               
				foreach (AutoLinkTransactionAttribute transactionAttribute in _autoLinkTransactionAttribute) {
					SetPropertyInTransactionAttribute(mainTransaction,
						transactionAttribute.AttributeName,
						"AutoLink",
						transactionAttribute.AutoLink);

					SetPropertyInTransactionAttribute(mainTransaction,
						transactionAttribute.AttributeName,
						"LinkTo",
						transactionAttribute.LinkTo);

					SetPropertyInTransactionAttribute(mainTransaction,
						transactionAttribute.AttributeName,
						"LinkToParameters",
						transactionAttribute.LinkToParameters);
				}

				// The structure is saved before the transaction itself.
				mainTransaction.Structure.Save();
				mainTransaction.Save();
			}
		}

		/// <summary>
		/// Passing null sets the property to string.Empty, for example when "delete" is absent.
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
