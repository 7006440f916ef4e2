/*
 * Copies settings from an older pattern instance's XML document onto the instance's transaction
 * after conversion. A non-empty BusinessEntity name becomes EntitySecurityName, and the
 * ActivityNaming element supplies five UserActivity properties through the helper
 * SetPropertyValue. Then each entry in the _autoLinkTransactionAttribute list writes its link
 * settings onto the named transaction attribute. Each section marks the transaction Dirty only
 * when it actually runs.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region PatternImportHelper Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = null;
			XmlNode docRoot;
			XmlNode mainEntity;
			XmlNode activityNaming;

			// The instance's object is taken as a Transaction, and every later write in this
			// method goes to it.
			mainTransaction = instance.KBObject as Transaction;
			docRoot = oldInstanceFile.Document.DocumentElement;
			#region MainBusinessEntity section
			if (docRoot.SelectSingleNode("BusinessEntity") != null)
			{
				mainEntity = docRoot.SelectSingleNode("BusinessEntity");
				// An empty name leaves EntitySecurityName unchanged and does not mark the
				// transaction dirty.
				if (!string.IsNullOrEmpty(mainEntity.Attributes["name"].Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", mainEntity.Attributes["name"].Value);
					mainTransaction.Dirty = true;
				}
			}
			#endregion
			#region ActivityNaming section
			if (docRoot.SelectSingleNode("ActivityNaming") != null)
			{
				activityNaming = docRoot.SelectSingleNode("ActivityNaming");

				// All five activity properties are set whenever ActivityNaming exists; an
				// attribute missing from the element clears its property to an empty string
				// instead of keeping the old value.
				SetPropertyValue(mainTransaction, "UserActivityInsert", activityNaming.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNaming.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", activityNaming.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNaming.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", activityNaming.Attributes["list"]);
				mainTransaction.Dirty = true;
			}
			#endregion
			// For each entry, AutoLink, LinkTo and LinkToParameters are written onto the
			// transaction attribute it names; after the loop both the structure and the
			// transaction are marked dirty.
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (AutoLinkTransactionAttribute atra in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, atra.AttributeName, "AutoLink", atra.AutoLink);
					SetPropertyInTransactionAttribute(mainTransaction, atra.AttributeName, "LinkTo", atra.LinkTo);
					SetPropertyInTransactionAttribute(mainTransaction, atra.AttributeName, "LinkToParameters", atra.LinkToParameters);
				}
				mainTransaction.Structure.Dirty = true;
				mainTransaction.Dirty = true;
			}
		}
		#endregion
		#region Auxiliary methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A null attribute means the XML element lacked it, so the property is overwritten
			// with String.Empty.
			if (nodeAttribute != null)
			{
				mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
			}
			else
			{
				mainTransaction.SetPropertyValue(protertyName, String.Empty);
			}
		}
		#endregion
	}
}
