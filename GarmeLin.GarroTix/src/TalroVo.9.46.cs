/*
 * Rewrites one tab element of a settings XML document in place, and records follow-up work in
 * state shared with the rest of the class: web panels queued in obsoleteObjects and attribute link
 * settings queued in _autoLinkTransactionAttribute. ConvertTabularNode folds update and delete
 * actions into a "modes" element, renames the tab, and turns it into either a "general" node or a
 * "paralelTransaction" node. ConvertParametersNodeToString builds the argument string stored with
 * each link. SetPropertyInTransactionAttribute sets one property on a named attribute of a
 * transaction's structure.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Search;
using Artech.Architecture.Language.Expressions;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.References;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab was converted to the "general" node and false when it became a
		/// "paralelTransaction" node.
		/// </summary>
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute xmlAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				xmlAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(xmlAttribute);
			}
			// The description is copied here because "name" is overwritten in both branches
			// further down.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string text = GetTabTransactionName(entityManagerTab);
			// An existing "modes" child is reused; otherwise a new one is created. AppendChild
			// further down attaches the new one, or moves the existing one to the end of the tab.
			XmlElement xmlElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (xmlElement == null)
			{
				xmlElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			bool flag = false;
			bool flag2 = false;
			string updateCondition = "";
			string deleteCondition = "";
			// Update or delete actions with an empty gxobject are removed, and their condition is
			// kept for "modes". Those that have a gxobject stay as actions, renamed UserUpdate or
			// UserDelete.
			foreach (XmlNode xmlNode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (xmlNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(xmlNode.Attributes["gxobject"].Value))
					{
						flag = true;
						updateCondition = xmlNode.Attributes["condition"].Value;
						RemoveNode((XmlElement)xmlNode);
					}
					else
					{
						xmlNode.Attributes["name"].Value = "UserUpdate";
					}
				}
				if (xmlNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(xmlNode.Attributes["gxobject"].Value))
					{
						flag2 = true;
						deleteCondition = xmlNode.Attributes["condition"].Value;
						RemoveNode((XmlElement)xmlNode);
					}
					else
					{
						xmlNode.Attributes["name"].Value = "UserDelete";
					}
				}
			}
			// Both attributes start with an empty value and are set to "False" only when no
			// matching action was removed. A tab with a removed update action but none for delete
			// ends with Update="" and Delete="False".
			xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("Update"));
			xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("Delete"));
			if (!flag)
			{
				xmlElement.Attributes["Update"].Value = "False";
			}
			if (!flag2)
			{
				xmlElement.Attributes["Delete"].Value = "False";
			}
			// A condition is written only when it is non-empty. If several update actions were
			// removed, the last one's condition is used.
			if (updateCondition != "")
			{
				xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("UpdateCondition"));
				xmlElement.Attributes["UpdateCondition"].Value = updateCondition;
			}
			if (deleteCondition != "")
			{
				xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("DeleteCondition"));
				xmlElement.Attributes["DeleteCondition"].Value = deleteCondition;
			}
			entityManagerTab.AppendChild(xmlElement);
			// The tab's web component is queued as obsolete in both branches.
			obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));
			// The general branch applies when the tab has no transaction or uses the main
			// transaction, and the caller reports no general tab yet.
			if ((text == "" || text == mainTransactionName) && !hasGeneralTab)
			{
				if (oldSettingsFile.GetWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					// For wcname "CustomerWC", the tab is named "HCustomerWC".
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				// Each attribute link is resolved to the web panel named "H" plus GetWebPanelName
				// of the link target. An error is logged when that panel or the attribute is
				// missing from the model.
				foreach (XmlNode xmlNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					string attributeName = xmlNode.Attributes["attribute"].Value;
					XmlNode linkNode = xmlNode.SelectSingleNode("link");
					if (linkNode != null)
					{
						string str = linkNode.Attributes["webpanel"].Value;
						if (str == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", str, attributeName));
						}
						else
						{
							Jalnora.Genexus.Common.Objects.WebPanel webPanel = Jalnora.Genexus.Common.Objects.WebPanel.Get((KBModel)currentModel, new QualifiedName("H" + GetWebPanelName(str)));
							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", str, attributeName));
							}
							else
							{
								Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get((KBModel)currentModel, attributeName);
								if (attribute == null)
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
								}
								else
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(attribute.Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
								}
							}
						}
					}
					// An autolink of "false" becomes a "False" entry. It is skipped without a log
					// when the attribute is not in the model.
					if (xmlNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get((KBModel)currentModel, attributeName);
						if (attribute != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(attribute.Name, "False"));
						}
					}
				}
				// Every remaining action is limited to display mode. A condition "X" becomes "X
				// and (&Mode = K2BTrnMode.Display)".
				foreach (XmlNode xmlNode in entityManagerTab.SelectNodes("actions/action"))
				{
					if (!string.IsNullOrEmpty(xmlNode.Attributes["condition"].Value))
					{
						xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
					}
					else
					{
						xmlNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
				}
				RenameNode(entityManagerTab, "general");
				return true;
			}
			// An empty tab transaction falls back to the main transaction.
			if (text == string.Empty)
			{
				text = mainTransactionName;
			}
			// With main transaction "Customer" and tab transaction "Address", a wcname of
			// "CustomerAddress" makes the tab "<default>".
			string text2 = mainTransactionName + text;
			if (entityManagerTab.Attributes["wcname"].Value == text2)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			SetRelatedTransactionInTab(entityManagerTab, text);
			RenameNode(entityManagerTab, "paralelTransaction");
			return false;
		}

		/// <summary>
		/// Joins the text of argument nodes whose name attribute is "parameter", using ", ". Two
		/// such nodes holding "&amp;A" and "&amp;B" give "&amp;A, &amp;B", and an empty list gives
		/// an empty string.
		/// </summary>
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			return string.Join(", ", from X in xmlNodeList.Cast<XmlNode>()
									 where X.Attributes.GetNamedItem("name").Value == "parameter"
									 select X.FirstChild.Value);
		}

		/// <summary>
		/// Returns false and changes nothing when the structure has no attribute with that name.
		/// </summary>
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute transactionAttribute = trn.Structure.GetAttribute(attributeName);
			if (transactionAttribute == null)
			{
				return false;
			}
			transactionAttribute.Attribute.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
