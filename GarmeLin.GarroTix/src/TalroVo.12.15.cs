/*
 * Migrates settings from an old pattern instance XML file onto the Transaction that the instance
 * targets, after conversion. PostConvertInstance reads optional sections of the XML root and
 * copies their values into transaction properties. It uses SetPropertyValue to turn a missing XML
 * attribute into an empty string.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Artech.Architecture.Common.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Plugins;
using LanviRa.IBR;
using GarmeLin.K2B.Common;
using Artech.Common.Helpers.Structure;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Each section is applied only when present, and each applied section sets Dirty on the
		/// target transaction.
		/// </summary>
		public override void PostConvertInstance (PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction targetObject = GetTargetObject (instance) as Transaction;
			XmlNode xmlElement = oldInstanceFile.Document.DocumentElement;
			if (xmlElement.SelectSingleNode ("BusinessEntity") != null) {
				XmlNode businessEntityNode = xmlElement.SelectSingleNode ("BusinessEntity");
				// Only a non-empty name is copied, so an empty name leaves EntitySecurityName
				// unchanged.
				if (!string.IsNullOrEmpty (businessEntityNode.Attributes ["name"].Value)) {
					targetObject.SetPropertyValue ("EntitySecurityName", businessEntityNode.Attributes ["name"].Value);
					targetObject.Dirty = true;
				}
			}
			if (xmlElement.SelectSingleNode ("ActivityNaming") != null) {
				XmlNode xmlNode = xmlElement.SelectSingleNode ("ActivityNaming");
				// A missing attribute clears its property: with no "delete" attribute,
				// UserActivityDelete becomes an empty string.
				SetPropertyValue (targetObject, "UserActivityInsert", xmlNode.Attributes ["insert"]);
				SetPropertyValue (targetObject, "UserActivityUpdate", xmlNode.Attributes ["update"]);
				SetPropertyValue (targetObject, "UserActivityDelete", xmlNode.Attributes ["delete"]);
				SetPropertyValue (targetObject, "UserActivityDisplay", xmlNode.Attributes ["display"]);
				SetPropertyValue (targetObject, "UserActivityList", xmlNode.Attributes ["list"]);
				targetObject.Dirty = true;
			}
			// Each entry writes AutoLink, LinkTo and LinkToParameters on the transaction attribute
			// it names. The structure and the transaction are marked dirty only when there was at
			// least one entry.
			if (this._autoLinkTransactionAttribute.Count > 0) {
				foreach (AutoLinkTransactionAttribute current in this._autoLinkTransactionAttribute) {
					SetPropertyInTransactionAttribute (targetObject, current.AttributeName, "AutoLink", current.IsAutoLinked);
					SetPropertyInTransactionAttribute (targetObject, current.AttributeName, "LinkTo", current.LinkTo);
					SetPropertyInTransactionAttribute (targetObject, current.AttributeName, "LinkToParameters", current.LinkToParameters);
				}
				targetObject.Structure.Dirty = true;
				targetObject.Dirty = true;
			}
		}

		public void SetPropertyValue (Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A null attribute writes string.Empty rather than skipping the property, so any
			// earlier value is overwritten.
			if (!(nodeAttribute != null)) {
				mainTransaction.SetPropertyValue (protertyName, string.Empty);
			}
			else {
				mainTransaction.SetPropertyValue (protertyName, nodeAttribute.Value);
			}
		}
	}
}
