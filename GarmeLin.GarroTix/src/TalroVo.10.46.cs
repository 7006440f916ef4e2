/*
 * Converts one entity-manager tab XML element in place and gathers link settings for a
 * transaction's attributes. ConvertTabularNode moves plain update and delete actions into a modes
 * element and records the tab's web panel in obsoleteObjects. It then takes one of two paths:
 * general-tab handling, which returns true and adds entries to _autoLinkTransactionAttribute, or
 * binding the tab to a related transaction, which returns false. Both paths read state inherited
 * from the base class: currentModel, mainTransactionName and oldSettingsFile.
 * SetPropertyInTransactionAttribute writes one property on a named attribute of a transaction.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm.Business;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Common.Parser;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Helpers;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Adds the relatedTransaction attribute first, because SetLinkProperty is then called on
		/// that same attribute name to mark it as a Transaction link.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute attribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			attribute.Value = transactionName;
			entityManagerTab.Attributes.Append(attribute);
			SetLinkProperty(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}

		/// <summary>
		/// Expects the tab to carry name, description and wcname attributes, and each action to
		/// carry name, gxobject and condition attributes. Returns true only when the tab was
		/// handled as the general tab.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute xmlAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				xmlAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(xmlAttribute);
			}
			// Copies name into description before name is overwritten below, so the original tab
			// name survives there.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string tabTransactionName = GetTabTransactionName(entityManagerTab);
			XmlElement modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			// A missing modes element is created here but only attached to the tab further down,
			// after its attributes are filled.
			if (modesElement == null)
			{
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			bool updateActionFound = false;
			bool deleteActionFound = false;
			string updateCondition = "";
			string deleteCondition = "";
			// Name matching ignores case. An action that has a gxobject is renamed and kept. One
			// without a gxobject is removed, and its condition is saved. For example, "Update"
			// with an empty gxobject and condition "&X > 0" is removed, and UpdateCondition
			// becomes "&X > 0".
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (!string.IsNullOrWhiteSpace(actionNode.Attributes["gxobject"].Value))
					{
						actionNode.Attributes["name"].Value = "UserUpdate";
					}
					else
					{
						updateActionFound = true;
						updateCondition = actionNode.Attributes["condition"].Value;
						RemoveElement((XmlElement)actionNode);
					}
				}
				if (actionNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (!string.IsNullOrWhiteSpace(actionNode.Attributes["gxobject"].Value))
					{
						actionNode.Attributes["name"].Value = "UserDelete";
					}
					else
					{
						deleteActionFound = true;
						deleteCondition = actionNode.Attributes["condition"].Value;
						RemoveElement((XmlElement)actionNode);
					}
				}
			}

			// Both mode attributes start empty and become "False" only when no plain action of
			// that kind was found.
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));
			if (!updateActionFound)
			{
				modesElement.Attributes["Update"].Value = "False";
			}
			if (!deleteActionFound)
			{
				modesElement.Attributes["Delete"].Value = "False";
			}
			// Condition attributes are written only when non-empty. With several plain update
			// actions, the last one's condition is the one kept.
			if (updateCondition != "")
			{
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesElement.Attributes["UpdateCondition"].Value = updateCondition;
			}
			if (deleteCondition != "")
			{
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesElement.Attributes["DeleteCondition"].Value = deleteCondition;
			}
			entityManagerTab.AppendChild(modesElement);

			// The tab's web panel is recorded as obsolete on both paths below.
			obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// General-tab path: the tab has no transaction, or the main one, and the caller has
			// not yet seen a general tab.
			if ((tabTransactionName == "" || tabTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				if (oldSettingsFile.GetGeneralTabName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					// For example, wcname "CustomerGeneral" becomes name "HCustomerGeneral".
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				// Each linked attribute needs both the "H"-prefixed web panel and the attribute to
				// exist in the model. Failures are logged, and the loop carries on with the next
				// attribute.
				foreach (XmlNode xmlNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					XmlNode linkNode = xmlNode.SelectSingleNode("link");
					if (linkNode != null)
					{
						string webPanelName = linkNode.Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, xmlNode.Attributes["attribute"].Value));
						}
						else
						{
							WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetWebPanelName(webPanelName)));
							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, xmlNode.Attributes["attribute"].Value));
							}
							else
							{
								Jalnora.Genexus.Common.Objects.Attribute linkedAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, xmlNode.Attributes["attribute"].Value);
								if (linkedAttribute != null)
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(linkedAttribute.Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
								}
								else
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", xmlNode.Attributes["attribute"].Value));
								}
							}
						}
					}
					// An explicit autolink of "false" in any casing adds a separate entry with the
					// value "False".
					if (xmlNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute autoLinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, xmlNode.Attributes["attribute"].Value);
						if (autoLinkAttribute != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(autoLinkAttribute.Name, "False"));
						}
					}
				}

				foreach (XmlNode xmlNode in entityManagerTab.SelectNodes("actions/action"))
				{
					if (!string.IsNullOrWhiteSpace(xmlNode.Attributes["condition"].Value))
					{
						// The parentheses keep the original precedence. For example, "&A > 1"
						// becomes "(&A > 1) and (&Mode = K2BTrnMode.Display)".
						xmlNode.Attributes["condition"].Value = "(" + xmlNode.Attributes["condition"].Value + ") and (&Mode = K2BTrnMode.Display)";
					}
					else
					{
						xmlNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
				}

				RemoveProperty(entityManagerTab, "general");
				return true;
			}

			// An empty transaction name falls back to the main transaction, which then becomes the
			// related transaction.
			if (tabTransactionName == string.Empty)
			{
				tabTransactionName = mainTransactionName;
			}
			// For example, main "Customer" and tab transaction "Invoice" give "CustomerInvoice". A
			// tab with that wcname is renamed "<default>".
			string tabWebPanelName = mainTransactionName + tabTransactionName;
			if (entityManagerTab.Attributes["wcname"].Value == tabWebPanelName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);
			RemoveProperty(entityManagerTab, "paralelTransaction");
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Only element nodes contribute, so comments or text between arguments are skipped.
			// For example, sources "&Id" and "&Name" give "&Id, &Name".
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			return string.Join(", ", from XmlNode xmlNode in xmlNodeList.Cast<XmlNode>()
									 where xmlNode.NodeType == XmlNodeType.Element
									 select xmlNode.Attributes["source"].Value);
		}
		/// <summary>
		/// Returns false and changes nothing when the transaction has no attribute with that name.
		/// Otherwise it sets the property and returns true.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute transactionAttribute = (TransactionAttribute)trn.Attributes.Get(attributeName);
            if (transactionAttribute == null)
            {
                return false;
            }
			transactionAttribute.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
