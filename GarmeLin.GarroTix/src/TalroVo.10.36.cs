/*
 * Copies settings from an old pattern instance's XML onto the transaction that is the parent of
 * the converted instance. PostConvertInstance reads the root's BusinessEntity and ActivityNaming
 * children and writes them as transaction properties. It then applies the entries of
 * _autoLinkTransactionAttribute to the named transaction attributes. SetPropertyValue turns an
 * absent XML attribute into an empty string. Each block that writes something sets Dirty.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

using UDM = Artech.Udm.Framework;
using UI = Artech.Architecture.UI.Framework;
using Language = Artech.Architecture.Language;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;

using Panel = Artech.Genexus.Common.Objects.WebPanel;

namespace GarmeLin.GarroTix
{
	//Import Helper

	partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Jalnora.Genexus.Common.Objects.Transaction mainTransaction = (instance.Parent as Jalnora.Genexus.Common.Objects.Transaction);


			XmlNode root = oldInstanceFile.Document.DocumentElement;

			// An empty name is skipped, so EntitySecurityName keeps its prior value.
			if (root.SelectSingleNode("BusinessEntity") != null)
			{
				XmlNode businessEntity = root.SelectSingleNode("BusinessEntity");
				if (!string.IsNullOrEmpty(businessEntity.Attributes["name"].Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", businessEntity.Attributes["name"].Value);
					mainTransaction.Dirty = true;
				}
			}

			if (root.SelectSingleNode("ActivityNaming") != null)
			{
				XmlNode ActivityNaming = root.SelectSingleNode("ActivityNaming");
				// All five properties are written even when their XML attributes are absent. For
				// example, an ActivityNaming element with only display set leaves the other four
				// as empty strings.
				SetPropertyValue(mainTransaction, "UserActivityDisplay", ActivityNaming.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", ActivityNaming.Attributes["list"]);
				SetPropertyValue(mainTransaction, "UserActivityInsert", ActivityNaming.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", ActivityNaming.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", ActivityNaming.Attributes["delete"]);
				mainTransaction.Dirty = true;
			}

			// This method only reads the list. When the list is empty, neither the structure nor
			// the transaction is marked here.
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (AutoLinkTransactionAttribute x in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, x.Name, "LinkTo", x.LinkTo);
					SetPropertyInTransactionAttribute(mainTransaction, x.Name, "AutoLink", x.AutoLink);
					SetPropertyInTransactionAttribute(mainTransaction, x.Name, "LinkToParameters", x.LinkToParameters);
				}

				// Mark the transaction structure and the transaction as changed.
				var donorTransactionAttribute = mainTransaction.Structure;
				donorTransactionAttribute.Dirty = true;
				mainTransaction.Dirty = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPropertyValue(Jalnora.Genexus.Common.Objects.Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A missing attribute clears the property rather than leaving its earlier value.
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
