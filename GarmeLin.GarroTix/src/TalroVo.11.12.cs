/*
 * Rewrites one tab element of an entity-manager settings XML document in place: it sets its
 * attributes, adds a modes element and adjusts its actions. ConvertTabularNode chooses between two
 * outcomes, making the tab the general tab of the main transaction or binding it to a related
 * transaction, and returns true only for the first. Along the way it appends to the inherited
 * collections obsoleteObjects and _autoLinkTransactionAttribute. It also reads the inherited
 * members currentModel, mainTransactionName and oldSettingsFile. ConvertParametersNodeToString
 * builds the argument text stored in link records, and SetPropertyInTransactionAttribute sets a
 * single property on a transaction's attribute.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

using Artech.Common;
using Artech.Common.Helpers.IO;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Language.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Core;
using Artech.Packages.Patterns.Core.Attributes;
using Artech.Packages.Patterns.Configurations;
using Artech.Packages.Patterns.Algorithms;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Objects.Helpers;
using Artech.Packages.Patterns.Helpers;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B_Common;
using GarmeLin.K2B_Common.Services;
using Artech.Common.Properties;
using Artech.Common.Framework;
using Artech.Common.Framework.Utility;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Exports;
using Artech.Architecture.UI.Framework.References;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Content;
using Artech.Common.Framework.Selection;
using Artech.Architecture.UI.Framework.Environment;
using Artech.Architecture.UI.Framework.Packages.Navigator;
using Artech.Architecture.UI.Framework.Packages.FileStatusDatabase;
using Artech.Template.Base;
using Artech.Template.Base.Custom;
using Artech.Template.Base.Factory;
using Artech.Architecture.UI.Framework.Workspaces;
using Artech.PackageManager.Common;
using Artech.Packages.Patterns.Objects.BulkImportExport;
using Artech.Packages.Patterns.Algorithms.StandardCompress;
using Artech.Packages.Patterns.Custom.Procedures;
namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when the tab is treated as the general tab, which requires that
		/// hasGeneralTab is false. Every other tab returns false after being tied to its
		/// transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}
			// Copies the original name into description here, because later steps overwrite name
			// with "<default>" or an "H"-prefixed value.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string transactionNameInKB = GetTabTransactionName(entityManagerTab);
			// Reuses an existing modes element if there is one. Appending it at the end moves an
			// existing element rather than duplicating it.
			XmlElement xmlElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (xmlElement == null)
			{
				xmlElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			bool hasUpdateAction = false;
			bool hasDeleteAction = false;
			string updateCondition = "";
			string deleteCondition = "";
			// An update or delete action with an empty gxobject is a built-in action: its
			// condition is kept and the node is passed to RemoveAction. One that points to a
			// gxobject is renamed instead. If several built-in actions share a name, only the last
			// condition survives.
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasUpdateAction = true;
						updateCondition = actionNode.Attributes["condition"].Value;
						RemoveAction((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserUpdate";
					}
				}
				if (actionNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasDeleteAction = true;
						deleteCondition = actionNode.Attributes["condition"].Value;
						RemoveAction((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserDelete";
					}
				}
			}
			// Both attributes start empty. They become "False" only when no built-in action of
			// that kind was found, so a found action leaves an empty value.
			xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("Update"));
			xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdateAction)
			{
				xmlElement.Attributes["Update"].Value = "False";
			}
			if (!hasDeleteAction)
			{
				xmlElement.Attributes["Delete"].Value = "False";
			}
			// Condition attributes are written only for non-empty conditions.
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
			// Registers the tab's web component, from wcname, as an obsolete WebPanel key, on both
			// branches below.
			obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// Becomes the general tab when the tab has no transaction, or uses the main one, and
			// no general tab exists yet.
			if ((transactionNameInKB == "" || transactionNameInKB == mainTransactionName) && !hasGeneralTab)
			{
				if (GetGeneralTabWebComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					// For example, wcname "OrderLines" gives the name "HOrderLines"; the same
					// prefix is used when looking up linked web panels below.
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				// Each attribute with a link becomes an auto-link record once its web panel and
				// the attribute itself are both found in the model. Otherwise an instance error is
				// logged and the attribute is skipped.
				foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					XmlNode linkNode = attributeNode.SelectSingleNode("link");
					if (linkNode != null)
					{
						string webPanelName = linkNode.Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
						}
						else
						{
							Jalnora.Genexus.Common.Objects.WebPanel webPanel = Jalnora.Genexus.Common.Objects.WebPanel.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("H" + GetWebPanelNameInKB(webPanelName)));
							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
							}
							else
							{
								Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value);
								if (attribute == null)
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
								}
								else
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(attribute.Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
								}
							}
						}
					}
					// An autolink value of "false", compared case-insensitively, records a "False"
					// auto-link entry, but only if the attribute exists in the model.
					if (attributeNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute autoLinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value);
						if (autoLinkAttribute != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(autoLinkAttribute.Name, "False"));
						}
					}
				}

				// Restricts every remaining action to display mode. For example, a condition
				// "&Total > 0" becomes "&Total > 0 and (&Mode = K2BTrnMode.Display)", and an empty
				// condition becomes just the mode test.
				foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
					{
						actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						XmlAttribute conditionAttribute = actionNode.Attributes["condition"];
						conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
					}
				}
				ConvertActions(entityManagerTab, "general");
				return true;
			}

			// Reached when the tab names a transaction other than the main one, or when a general
			// tab already exists. An empty name falls back to the main transaction so the default
			// web component name can be computed.
			if (transactionNameInKB == string.Empty)
			{
				transactionNameInKB = mainTransactionName;
			}
			string defaultWebComponentName = GetTabWebComponentName(mainTransactionName, transactionNameInKB);
			if (entityManagerTab.Attributes["wcname"].Value == defaultWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			// The name is resolved through GetTransactionNameInKB before it is stored on the tab
			// as the related transaction.
			transactionNameInKB = GetTransactionNameInKB(transactionNameInKB);
			SetRelatedTransactionInTab(entityManagerTab, transactionNameInKB);
			ConvertActions(entityManagerTab, "paralelTransaction");
			return false;
		}

		/// <summary>
		/// Joins the value attribute of each node's gxattribute child with ", ". For example,
		/// arguments with values CustomerId and OrderId give "CustomerId, OrderId". An empty list
		/// gives an empty string, and null entries are skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			return string.Join(", ", from xmlNode in xmlNodeList.Cast<XmlNode>()
				where xmlNode != null
				select xmlNode.SearchNode("gxattribute", null).Attribute("value").Value);
		}

		/// <summary>
		/// Returns false and changes nothing when the structure has no attribute with that name.
		/// Otherwise it sets the property and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Jalnora.Genexus.Common.Objects.Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute transactionAttribute = trn.Structure.GetAttribute(attributeName);
			if (transactionAttribute == null)
			{
				return false;
			}
			transactionAttribute.Properties.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
