/*
 * Converts tab definitions in an XML settings document during a pattern import. ConvertTabularNode
 * rewrites one tab element in place: it derives a modes child from the tab's update and delete
 * actions and records the tab's old web panel as obsolete. It then takes one of two paths, the
 * general tab or a tab tied to a related transaction, and reports which through its return value.
 * Along the way it reads and fills fields that come through the base class, such as currentModel,
 * mainTransactionName, oldSettingsFile, obsoleteObjects and _autoLinkTransactionAttribute.
 */
#region Usings

using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.UI.Framework.Packaging;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework;
using System.ComponentModel.Design;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Services;
using Jalnora.Common.Util;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Packages.Patterns;
using System;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Parts.SDT;
using System.Linq;
using Jalnora.Architecture.Common;
using System.Runtime.CompilerServices;
using GarmeLin.SELDAZO.Common.Interfaces;
using Jalnora.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Packaging;
using Jalnora.Packages.Patterns.Deployment;
using Jalnora.Architecture.Common.Helpers.Data;
using Jalnora.Architecture.Common.Helpers.Descriptors;
using Jalnora.Architecture.Common.Helpers.MetadataTypes;
using Jalnora.Architecture.Common.Enums;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Packages.Patterns.Custom;

#endregion

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Each method works on its arguments plus the shared state of PatternImportHelper.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		#region Methods

		/// <summary>
		/// Returns true when the tab was converted as the general tab and false when it was bound
		/// to a related transaction; the caller passes hasGeneralTab so that at most one tab per
		/// call sequence takes the general path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// Tabs whose attributes do not use the transaction are marked NotInDisplay.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}
			// The description must be copied before the name is overwritten with <default> or an
			// H-prefixed name further down.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string relatedTransactionName = GetTabTransactionName(entityManagerTab);
			// An existing modes child is reused; AppendChild at the end moves it rather than
			// duplicating it.
			XmlElement modesNode = entityManagerTab["modes"];
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			bool isUpdateDefined = false;
			bool isDeleteDefined = false;
			string conditionText = "";
			string deleteCondition = "";

			// An update or delete action that names a gxobject is renamed to a user action and
			// left alone; otherwise it enables the built-in mode, and its condition is taken and
			// its events converted. If several actions match, the last condition wins.
			foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
			{
				if (node.Attributes["name"].Value.ToLower() == "update")
				{
					if (!string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
					{
						node.Attributes["name"].Value = "UserUpdate";
					}
					else
					{
						isUpdateDefined = true;
						conditionText = node.Attributes["condition"].Value;
						convertBeforeAfterEvents((XmlElement)node);
					}
				}
				if (node.Attributes["name"].Value.ToLower() == "delete")
				{
					if (!string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
					{
						node.Attributes["name"].Value = "UserDelete";
					}
					else
					{
						isDeleteDefined = true;
						deleteCondition = node.Attributes["condition"].Value;
						convertBeforeAfterEvents((XmlElement)node);
					}
				}
			}

			// Appending a same-named attribute replaces any existing one, so both start empty; an
			// enabled mode keeps an empty value, and only a disabled mode gets False.
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Update"));
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Delete"));
			if (!isUpdateDefined)
			{
				modesNode.Attributes["Update"].Value = "False";
			}
			if (!isDeleteDefined)
			{
				modesNode.Attributes["Delete"].Value = "False";
			}
			// Condition attributes are written only for non-empty conditions.
			if (conditionText != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesNode.Attributes["UpdateCondition"].Value = conditionText;
			}
			if (deleteCondition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesNode.Attributes["DeleteCondition"].Value = deleteCondition;
			}
			entityManagerTab.AppendChild(modesNode);
			// The old web component is marked obsolete on both paths.
			obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// General-tab path: the tab belongs to the main transaction, or to none, and no
			// general tab exists yet.
			if ((relatedTransactionName == "" || relatedTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				// For example, wcname Orders becomes <default> when the old settings associate it
				// with the main transaction, and HOrders otherwise.
				if (oldSettingsFile.GetAssociatedTransaction(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				// Failures in link handling are logged against the tab and the loop continues with
				// the next attribute.
				foreach (XmlNode atributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (atributeNode["link"] != null)
					{
						string webpanelName = atributeNode["link"].Attributes["webpanel"]?.Value;
						if (webpanelName != null)
						{
							// The linked web panel is looked up under its converted name, an H
							// prefix on the template-replaced name.
							WebPanel wp = WebPanel.Get(currentModel, new QualifiedName("H" + ReplaceWebPanelTemplate(webpanelName)));
							if (wp == null)
							{
								LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webpanelName, atributeNode.Attributes["attribute"].Value));
							}
							else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, atributeNode.Attributes["attribute"].Value) == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", atributeNode.Attributes["attribute"].Value));
							}
							else
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(WrappedName.ConvertToValidName(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, atributeNode.Attributes["attribute"].Value)), new KBObjectReference(wp.Key), ConvertParametersNodeToString(atributeNode["link"].SelectNodes("arguments/argument"))));
							}
						}
						else
						{
							// Reached when the link has no webpanel attribute, so the message
							// shows an empty panel name.
							LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webpanelName, atributeNode.Attributes["attribute"].Value));
						}
					}
					// Attributes with autolink false are recorded with the value False, but only
					// if the attribute exists in the model.
					if (atributeNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, atributeNode.Attributes["attribute"].Value) != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(WrappedName.ConvertToValidName(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, atributeNode.Attributes["attribute"].Value)), "False"));
						}
					}
				}

				// Every action is limited to display mode; for example, condition &X > 0 becomes
				// &X > 0 and (&Mode = SELDAZOTrnMode.Display).
				foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
				{
					if (string.IsNullOrEmpty(node.Attributes["condition"].Value))
					{
						node.Attributes["condition"].Value = "&Mode = SELDAZOTrnMode.Display";
					}
					else
					{
						XmlAttribute conditionAttribute = node.Attributes["condition"];
						conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = SELDAZOTrnMode.Display)";
					}
				}
				SetAutoLinkValueForAttributeInTransaction(entityManagerTab, "general");
				return true;
			}

			// Transaction path: a tab with no related transaction falls back to the main one
			// before the expected component name is derived.
			if (relatedTransactionName == string.Empty)
			{
				relatedTransactionName = mainTransactionName;
			}
			string expectedWCName = GetWebComponentName(mainTransactionName, relatedTransactionName);
			// Only the tab whose web component matches the expected name becomes <default>; others
			// get the same H prefix as above.
			if (entityManagerTab.Attributes["wcname"].Value == expectedWCName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);
			SetAutoLinkValueForAttributeInTransaction(entityManagerTab, "paralelTransaction");
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// An empty list gives an empty string. Otherwise the values of the nodes named
			// argument are joined, separated by ", ".
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			else
			{
				// Nodes not named argument are skipped and order is kept; for example, values A
				// and &B give "A, &B".
				return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => node.Name == "argument").Select(node => node.Attributes["value"].Value));
			}
		}

		/// <summary>
		/// Looks the attribute up only at the information level of the transaction organization;
		/// returns false and changes nothing when it is not found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute attr = trn.TransactionOrganization.Attributes.FindInformationLevelTransactionAttribute(attributeName);
			if (attr == null)
			{
				return false;
			}
			attr.Properties.SetEntry(propertyName, value);
			return true;
		}

		#endregion
	}
}
