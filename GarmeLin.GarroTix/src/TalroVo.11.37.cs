/*
 * Carries settings from an old pattern instance file onto the transaction that owns the converted
 * instance. PostConvertInstance reads the old XML root and copies the business entity name and the
 * activity naming attributes into transaction properties. It then writes link settings for each
 * entry in the inherited auto-link list, saving after each group of changes.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Dependency = Jalnora.SELDAZO.Common.Dependency;
using Artech.Genexus.Common.Objects.Types;
using LanviRaResources = LanviRa.Resources.Messages;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		//This is a conversion of 1 pattern instance to the next version.
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			XmlNode patternNode = oldInstanceFile.Document.DocumentElement;

			// The owning object is taken as a Transaction, and every step below writes properties
			// onto it.
			Transaction trn = instance.Parent as Transaction;

			if (patternNode.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode businessNode = patternNode.SelectSingleNode("BusinessEntity");

				// An empty name leaves EntitySecurityName unset, and this block then skips its
				// save.
				if (!string.IsNullOrEmpty(businessNode.Attributes["name"].Value))
				{
					trn.SetPropertyValue("EntitySecurityName", businessNode.Attributes["name"].Value);
					trn.EnsureSave(true);
				}
			}

			//Convert attributes in pattern Settings
			if (patternNode.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode activityNaming = patternNode.SelectSingleNode("ActivityNaming");
				// Each of the five XML attributes maps to one property. An absent attribute clears
				// its property through the helper below, so ActivityNaming with only insert="Add"
				// gives UserActivityInsert "Add" and empty values for the other four.
				SetPropertyValue(trn, "UserActivityInsert", activityNaming.Attributes["insert"]);
				SetPropertyValue(trn, "UserActivityUpdate", activityNaming.Attributes["update"]);
				SetPropertyValue(trn, "UserActivityDelete", activityNaming.Attributes["delete"]);
				SetPropertyValue(trn, "UserActivityDisplay", activityNaming.Attributes["display"]);
				SetPropertyValue(trn, "UserActivityList", activityNaming.Attributes["list"]);
				trn.EnsureSave(true);
			}

			//Convert attributes for each Transaction Attribute
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				// Each attribute is identified by its ToString() text and gets three properties:
				// AutoLink as is, LinkTo as text, and LinkToParameters.
				foreach (AutoLinkTransactionAttribute attribute in _autoLinkTransactionAttribute)
				{
					this.SetPropertyInTransactionAttribute(trn, attribute.ToString(), "AutoLink", attribute.AutoLink);
					this.SetPropertyInTransactionAttribute(trn, attribute.ToString(), "LinkTo", attribute.LinkTo.ToString());
					this.SetPropertyInTransactionAttribute(trn, attribute.ToString(), "LinkToParameters", attribute.LinkToParameters());
				}

				// Saving happens once after the loop, with the structure part first and then the
				// transaction.
				trn.Structure.EnsureSave(true);
				trn.EnsureSave(true);
			}
		}

		/// <summary>
		/// Writes the XML attribute's value, or an empty string when the attribute is missing, so a
		/// missing setting overwrites any earlier value of the property.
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
