/*
 * After an old pattern instance file is converted, copies settings from its XML root into the
 * parent transaction. A named BusinessEntity sets the entity security name. ActivityNaming
 * attributes fill the five user-activity properties through the SetPropertyValue helper. Each
 * entry in _autoLinkTransactionAttribute is applied to its named transaction attribute. Each group
 * that writes something also sets the transaction's Dirty flag.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	partial class TalroVo: PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction t = instance.Parent as Transaction;
			XmlNode entitySecurityNode, activityNamingNode;
			XmlElement element = oldInstanceFile.Document.DocumentElement;

			entitySecurityNode = element.SelectSingleNode("BusinessEntity");
			if (entitySecurityNode != null)
			{
				// The name attribute must be present and non-empty, otherwise EntitySecurityName
				// keeps its current value.
				if (!String.IsNullOrEmpty((((XmlElement)entitySecurityNode).GetAttribute("name"))))
				{
					t.SetPropertyValue("EntitySecurityName", entitySecurityNode.Attributes["name"].Value);
					t.Dirty = true;
				}
			}
			activityNamingNode = element.SelectSingleNode("ActivityNaming");
			if (activityNamingNode != null)
			{
				// A missing attribute clears its property rather than leaving it alone: an
				// ActivityNaming with only insert sets the other four to empty strings.
				SetPropertyValue(t, "UserActivityInsert", nodeAttribute: activityNamingNode.Attributes["insert"]);
				SetPropertyValue(t, "UserActivityUpdate", nodeAttribute: activityNamingNode.Attributes["update"]);
				SetPropertyValue(t, "UserActivityDelete", nodeAttribute: activityNamingNode.Attributes["delete"]);
				SetPropertyValue(t, "UserActivityDisplay", nodeAttribute: activityNamingNode.Attributes["display"]);
				SetPropertyValue(t, "UserActivityList", nodeAttribute: activityNamingNode.Attributes["list"]);
				t.Dirty = true;
			}
			// Each entry writes AutoLink, LinkTo and LinkToParameters on the matching structure
			// attribute.
			if (_autoLinkTransactionAttribute.Count() > 0)
			{
				foreach (AutoLinkTransactionAttribute autoLink in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(t, autoLink.TransactionAttributeName, "AutoLink", autoLink.AutoLink);
					SetPropertyInTransactionAttribute(t, autoLink.TransactionAttributeName, "LinkTo", autoLink.LinkTo);
					SetPropertyInTransactionAttribute(t, autoLink.TransactionAttributeName, "LinkToParameters", autoLink.LinkToParameters);
				}
				// These writes go to structure attributes, so the structure's Dirty flag is set
				// along with the transaction's.
				t.Structure.Dirty = true;
				t.Dirty = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// An absent attribute becomes an empty string, so the property is overwritten either
			// way.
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
