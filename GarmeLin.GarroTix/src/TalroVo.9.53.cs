/*
 * Rewrites one tab element of an XML settings document in place and decides whether that tab is
 * the general tab or a tab for a parallel transaction. ConvertTabularNode records the tab's
 * standard update and delete actions in a modes element and adds the tab's old web component, by
 * its wcname, to obsoleteObjects. For general tabs only, it also collects link and autolink
 * settings into _autoLinkTransactionAttribute and limits every action to display mode. It reads
 * the shared fields currentModel, mainTransactionName and oldSettingsFile.
 * ConvertParametersNodeToString builds the argument text for links, and
 * SetPropertyInTransactionAttribute sets a property on one transaction attribute.
 */
using Artech.Architecture.BL.Framework.BusinessComponents.Objects;
using Artech.Architecture.BL.Framework.Model;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Security;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Navigation;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Definitions;
using Artech.Udm.Framework.Links;
using Artech.Udm.Framework.References;
using System;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Returns true when the tab is converted as the general tab and false when it becomes a
		/// paralelTransaction tab; the false path returns before the link, autolink and
		/// action-condition steps.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string deleteCondition = "";
			string updateCondition = "";
			
			bool hasStandardUpdate = false;
			bool hasStandardDelete = false;

			// XmlAttributeCollection.Append replaces an existing attribute of the same name, so a
			// useTransaction attribute already on the tab ends up as NotInDisplay.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}
			// Copies name into description first, because name is overwritten further down with
			// "<default>" or an "H"-prefixed name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string tabTransactionName = GetTabTransactionName(entityManagerTab);
			// A modes element that is missing is created here and attached at the end; an existing
			// one is moved to the last child position by AppendChild.
			XmlElement modesNode = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			
			// The name comparison ignores case. An update or delete action with an empty gxobject
			// counts as standard and keeps its condition; if several match, the last condition
			// wins. Actions with a gxobject are renamed UserUpdate or UserDelete, so the delete
			// check below no longer matches a renamed update action.
			foreach (XmlNode acc in entityManagerTab.SelectNodes("actions/action"))
			{
				if (acc.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(acc.Attributes["gxobject"].Value))
					{
						hasStandardUpdate = true;
						updateCondition = acc.Attributes["condition"].Value;
						ProcessStandardAction((XmlElement)acc);
					}
					else
					{
						acc.Attributes["name"].Value = "UserUpdate";
					}
				}
				if (acc.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(acc.Attributes["gxobject"].Value))
					{
						hasStandardDelete = true;
						deleteCondition = acc.Attributes["condition"].Value;
						ProcessStandardAction((XmlElement)acc);
					}
					else
					{
						acc.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			// Both attributes start empty and get "False" only when no standard action of that
			// kind was found.
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Update"));
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Delete"));
			if (!hasStandardUpdate)
			{
				modesNode.Attributes["Update"].Value = "False";
			}
			if (!hasStandardDelete)
			{
				modesNode.Attributes["Delete"].Value = "False";
			}
			if (updateCondition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesNode.Attributes["UpdateCondition"].Value = updateCondition;
			}
			if (deleteCondition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesNode.Attributes["DeleteCondition"].Value = deleteCondition;
			}
			entityManagerTab.AppendChild(modesNode);
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// The tab is treated as general only when it has no transaction of its own or uses the
			// main one, and no general tab exists yet. A wcname of "CustGen" that differs from the
			// old general component name gives the name "HCustGen".
			if ((tabTransactionName == "" || tabTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				if (oldSettingsFile.GetGeneralWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
			}
			else
			{
				// With main "Invoice" and tab transaction "Line", the default component name is
				// "InvoiceLine". An empty tab transaction reaches this branch only when
				// hasGeneralTab is true, and it falls back to the main transaction.
				if (tabTransactionName == string.Empty)
				{
					tabTransactionName = mainTransactionName;
				}
				string defaultWebComponentName = mainTransactionName + tabTransactionName;
				if (entityManagerTab.Attributes["wcname"].Value == defaultWebComponentName)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);
				SetTabType(entityManagerTab, "paralelTransaction");
				return false;
			}

			// For each attribute that has a link, the target web panel is looked up under the "H"
			// prefix. The link is recorded with its arguments only when both the web panel and the
			// attribute exist; otherwise an error is logged on the tab.
			foreach (XmlNode acc2 in entityManagerTab.SelectNodes("attributes/attribute"))
			{
				string attributeName = acc2.Attributes["attribute"].Value;
				XmlNode linkNode = acc2.SelectSingleNode("link");
				if (linkNode != null)
				{
					string webPanelName = linkNode.Attributes["webpanel"].Value;
					if (webPanelName == null)
					{
						LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
					}
					else
					{
						WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetObjectName(webPanelName)));
						if (webPanel == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
						}
						else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
						}
						else
						{
							LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
						}
					}
				}
				// autolink "false" is matched without case. Attributes that are not in the model
				// are skipped here without logging.
				if (acc2.Attributes["autolink"].Value.ToLower() == "false")
				{
					if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, "False"));
					}
				}
			}

			// This also covers the standard update and delete actions handled above. An empty
			// condition becomes the display-mode test, and "&X > 0" becomes "&X > 0 and (&Mode =
			// K2BTrnMode.Display)".
			foreach (XmlNode acc3 in entityManagerTab.SelectNodes("actions/action"))
			{
				if (string.IsNullOrEmpty(acc3.Attributes["condition"].Value))
				{
					acc3.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
				}
				else
				{
					XmlAttribute conditionAttribute = acc3.Attributes["condition"];
					conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
				}
			}

			SetTabType(entityManagerTab, "general");
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Comment nodes are dropped and the inner texts are joined with ", ", so arguments
			// "&A" and "&B" give "&A, &B". A list that holds only comments also yields an empty
			// string.
			if (xmlNodeList.Count == 0)
			{
				return String.Empty;
			}
			return String.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => node.NodeType != XmlNodeType.Comment).Select(node => node.InnerText));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, Object value)
		{
			// Returns false without changing anything when the transaction has no attribute with
			// that name. Otherwise the property is set on tAtt.Attribute and not on the
			// transaction attribute itself.
			TransactionAttribute tAtt = trn.Attributes.Get(attributeName);
			if (tAtt == null)
			{
				return false;
			}
			tAtt.Attribute.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
