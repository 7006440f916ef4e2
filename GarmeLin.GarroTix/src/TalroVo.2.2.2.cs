/*
 * Converts an old pattern instance file by moving its settings onto the owning transaction's
 * properties. PostConvertInstance takes the entity security name and the five activity names from
 * the old XML root. It then applies AutoLink, LinkTo and LinkToParameters to each attribute in the
 * inherited auto-link list, saving the transaction after each part that changes it.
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
using Artech.Genexus.Common.Parts.SDT;
using LanviRaResources = LanviRa.Resources.Messages;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		//This is a conversion of 1 pattern instance to the next version.
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			XmlNode patternNode = oldInstanceFile.Document.DocumentElement;

			// Every later step writes to this transaction, the parent of the converted instance.
			Transaction trn = instance.Parent as Transaction;

			if (patternNode.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode businessNode = patternNode.SelectSingleNode("BusinessEntity");

				// Only a non-empty name is copied; otherwise EntitySecurityName keeps its current
				// value and nothing is saved here.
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
				// Insert, update, delete, display and list names go to the matching UserActivity
				// properties, and any that are missing become empty strings. For example, a node
				// with update="Edit" alone sets UserActivityUpdate to "Edit" and clears the rest.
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
				// The attribute's ToString() text names the structure attribute that receives the
				// three link properties.
				foreach (AutoLinkTransactionAttribute attribute in _autoLinkTransactionAttribute)
				{
					this.SetPropertyInTransactionAttribute(trn, attribute.ToString(), "AutoLink", attribute.AutoLink);
					this.SetPropertyInTransactionAttribute(trn, attribute.ToString(), "LinkTo", attribute.LinkTo.ToString());
					this.SetPropertyInTransactionAttribute(trn, attribute.ToString(), "LinkToParameters", attribute.LinkToParameters());
				}

				// The structure part and the transaction are each saved once for the whole batch,
				// not once per attribute.
				trn.Structure.EnsureSave(true);
				trn.EnsureSave(true);
			}
		}

		/// <summary>
		/// A null XML attribute yields string.Empty instead of leaving the property untouched.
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
