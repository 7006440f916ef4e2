/*
 * Finishes converting a pattern instance by copying settings from its old XML file onto the
 * instance's Transaction. The BusinessEntity name becomes the entity security name, and the
 * ActivityNaming attributes become the user activity properties. Each entry in
 * _autoLinkTransactionAttribute then sets its auto-link and link-to properties on the named
 * transaction attribute. Each group marks the transaction changed only when it writes something.
 */
using System;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;

using LanviRa.Resources;

using Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Convert Instance

		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = instance.KBObject as Transaction;
			XmlDocument document = oldInstanceFile.Document;

            XmlNode baseElementNode = document.DocumentElement;

			XmlNode businessEntityNode = baseElementNode.SelectSingleNode("BusinessEntity");
			if(businessEntityNode != null)
			{
                // A missing name attribute yields null through the ?. operator, so neither a
                // missing nor an empty name touches the transaction.
                string businessEntityName = businessEntityNode.Attributes["name"]?.Value;
                if (!string.IsNullOrEmpty(businessEntityName))
                {
                    mainTransaction.SetPropertyValue("EntitySecurityName", businessEntityName);
                    MarkChanged(mainTransaction, true);
                }
			}
            { 
                XmlNode activityNaming = baseElementNode.SelectSingleNode("ActivityNaming");
                if (activityNaming != null)
                {
                    // Once the ActivityNaming node exists, all five properties are written. A
                    // missing attribute sets its property to an empty string through the helper
                    // below instead of keeping the current value.
                    SetPropertyValue(mainTransaction, "UserActivityInsert", activityNaming.Attributes["insert"]);
                    SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNaming.Attributes["update"]);
                    SetPropertyValue(mainTransaction, "UserActivityDelete", activityNaming.Attributes["delete"]);
                    SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNaming.Attributes["display"]);
                    SetPropertyValue(mainTransaction, "UserActivityList", activityNaming.Attributes["list"]);

                    MarkChanged(mainTransaction, true);
                }
            }

			if(_autoLinkTransactionAttribute.Count>0)	// TransactionLevelAttribute LinkTo or AutoLink were used
			{
				foreach (AutoLinkTransactionAttribute vLinkAutoLink in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, (string)vLinkAutoLink.TableAttribute, "AutoLink", vLinkAutoLink.AutoLink);
					SetPropertyInTransactionAttribute(mainTransaction, (string)vLinkAutoLink.TableAttribute, "LinkTo", vLinkAutoLink.LinkTo);
					SetPropertyInTransactionAttribute(mainTransaction, (string)vLinkAutoLink.TableAttribute, "LinkToParameters", vLinkAutoLink.LinkToParameters);
				}
				// Both the structure and the transaction are marked changed once, after all
				// entries are applied, rather than per entry.
				MarkChanged(mainTransaction.Structure, true);
				MarkChanged(mainTransaction, true);
			}
		}

		/// <summary>
		/// Assigns the property in every case, using the attribute's value, or an empty string when
		/// the attribute is null.
		/// </summary>
		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
            if (nodeAttribute != null)
                mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
            else
                mainTransaction.SetPropertyValue(protertyName, string.Empty);
		}

		#endregion
	}
}
