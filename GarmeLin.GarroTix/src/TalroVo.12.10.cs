/*
 * Copies settings from a converted pattern instance's old XML document onto the instance's source
 * transaction. PostConvertInstance reads the root element's BusinessEntity and ActivityNaming
 * children and the _autoLinkTransactionAttribute collection. It writes each group as transaction
 * or attribute properties and saves after each group that applies. SetPropertyValue maps an absent
 * XML attribute to an empty string, so all five activity properties are written whenever
 * ActivityNaming exists.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Helpers;
using Artech.Udm.Framework;
using LanviRa.Forms;
using LanviRa.Resources;
using LanviRa.Utils.Forms;
using Jalnora.SELDAZO.Common.Utils;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Jalnora.Genexus.Common.Objects.Transaction mainTransaction = instance.Source as Jalnora.Genexus.Common.Objects.Transaction;
			XmlNode instanceNode = oldInstanceFile.Document.DocumentElement;
			if (instanceNode.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode businessEntityNode = instanceNode.SelectSingleNode("BusinessEntity");
				// An empty name leaves EntitySecurityName unchanged and skips the save.
				if (!string.IsNullOrEmpty(businessEntityNode.Attributes["name"].Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", businessEntityNode.Attributes["name"].Value);
					mainTransaction.EnsureSave(true);
				}
			}
			if (instanceNode.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode activityNode = instanceNode.SelectSingleNode("ActivityNaming");
				// Each of the five activity properties is set even when its attribute is missing,
				// in which case it becomes an empty string.
				SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNode.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityInsert", activityNode.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNode.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", activityNode.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityList", activityNode.Attributes["list"]);
				mainTransaction.EnsureSave(true);
			}
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				// Each entry writes three properties, AutoLink, LinkTo and LinkToParameters, on
				// the attribute named by its PropertyName.
				foreach (AutoLinkTransactionAttribute attribute in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, attribute.PropertyName, "AutoLink", attribute.AutoLink());
					SetPropertyInTransactionAttribute(mainTransaction, attribute.PropertyName, "LinkTo", attribute.LinkToValue());
					SetPropertyInTransactionAttribute(mainTransaction, attribute.PropertyName, "LinkToParameters", attribute.LinkToParameters());
				}
				// The structure and the transaction are each saved once, after all entries, rather
				// than per entry.
				mainTransaction.Structure.EnsureSave(true);
				mainTransaction.EnsureSave(true);
			}
		}
		/// <summary>
		/// Assigns a property value trying to get the name of the property in case its a reference
		/// </summary>
		/// <param name="mainTransaction">The transaction to be updates</param>
		/// <param name="protertyName">The property name</param>
		/// <param name="nodeAttribute">The value of the property</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPropertyValue(Jalnora.Genexus.Common.Objects.Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A null attribute means the element lacked it, and the property is then overwritten
			// with an empty string rather than left at its prior value.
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
