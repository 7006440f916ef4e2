/*
 * Converts one tab element of an XML pattern instance into the tab layout of an entity manager,
 * with two small helpers used around that conversion. ConvertTabularNode first marks how the tab
 * uses its transaction and folds built-in update and delete actions into a modes element. It then
 * queues the tab's old web panel as obsolete and classifies the tab as either the general tab or a
 * parallel-transaction tab. General-tab links and autolink flags are collected in
 * _autoLinkTransactionAttribute for later use.
 */
using System;
using System.Data;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages.Patterns;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Common.Util.LogAndOutput;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.Components;
using Artech.Genexus.Common.Objects.Procedures;
using Artech.Genexus.Common.Objects.Tools;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WWP;
using Artech.Genexus.Common.Parts.WWP.WWPDesigners;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.ObjectDesigner;
using GarmeLin.K2B.Common;
using GarmeLin.WorkWithDevices.Common;
using Artech.Udm.BL.DbObjects.Interfaces;
using Artech.Udm.Framework;
using Connector;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Genexus.Common.Objects.WorkWithForWeb;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Objects.DesignPatterns;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Architecture.Common.Events;
using Artech.Common.Framework.Commands;
using LanviRa.LogUtility;
using LanviRa.Resources;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string relTran = "";
			bool optUpdate = false;
			bool optDelete = false;
			string updateCondition = "";
			string deleteCondition = "";

			XmlElement xmlModesElem;
			// Callers that do not use the transaction in tabular attributes get
			// useTransaction="NotInDisplay" added to the tab.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute xmlAttTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				xmlAttTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(xmlAttTransaction);
			}
			entityManagerTab.SelectSingleNode("@description").Value = entityManagerTab.SelectSingleNode("@name").Value;
			relTran = GetTabTransactionName(entityManagerTab);
			// An existing modes child is reused. Otherwise a detached one is created, and the
			// AppendChild call below attaches it (or moves the existing one to the end).
			xmlModesElem = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (xmlModesElem == null)
			{
				xmlModesElem = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			foreach (XmlNode xmlAction in entityManagerTab.SelectNodes("actions/action"))
			{
				// Names are compared in lower case. An update action with a gxobject stays a user
				// action renamed UserUpdate. One without a gxobject becomes the built-in update
				// mode. If several built-in ones exist, the last condition read is kept.
				if (xmlAction.SelectSingleNode("@name").Value.ToLower() == "update")
				{
					if (!String.IsNullOrEmpty(xmlAction.SelectSingleNode("@gxobject").Value))
					{
						xmlAction.SelectSingleNode("@name").Value = "UserUpdate";
					}
					else
					{
						optUpdate = true;
						updateCondition = xmlAction.SelectSingleNode("@condition").Value;
						LogConversionMessages((XmlElement)xmlAction);
					}
				}
				// Delete follows the same rule as update, producing UserDelete or the built-in
				// delete mode with its condition.
				if (xmlAction.SelectSingleNode("@name").Value.ToLower() == "delete")
				{
					if (!String.IsNullOrEmpty(xmlAction.SelectSingleNode("@gxobject").Value))
					{
						xmlAction.SelectSingleNode("@name").Value = "UserDelete";
					}
					else
					{
						optDelete = true;
						deleteCondition = xmlAction.SelectSingleNode("@condition").Value;
						LogConversionMessages((XmlElement)xmlAction);
					}
				}
			}
			// Both mode attributes are added on every call. They stay empty when a built-in action
			// was found and are set to "False" only when none was.
			xmlModesElem.Attributes.Append(xmlModesElem.OwnerDocument.CreateAttribute("Update"));
			xmlModesElem.Attributes.Append(xmlModesElem.OwnerDocument.CreateAttribute("Delete"));
			if (optUpdate == false)
			{
				xmlModesElem.SelectSingleNode("@Update").Value = "False";
			}
			if (optDelete == false)
			{
				xmlModesElem.SelectSingleNode("@Delete").Value = "False";
			}
			// Condition attributes are written only for non-empty conditions, so a built-in action
			// without a condition adds none.
			if (updateCondition != "")
			{
				xmlModesElem.Attributes.Append(xmlModesElem.OwnerDocument.CreateAttribute("UpdateCondition"));
				xmlModesElem.SelectSingleNode("@UpdateCondition").Value = updateCondition;
			}
			if (deleteCondition != "")
			{
				xmlModesElem.Attributes.Append(xmlModesElem.OwnerDocument.CreateAttribute("DeleteCondition"));
				xmlModesElem.SelectSingleNode("@DeleteCondition").Value = deleteCondition;
			}
			entityManagerTab.AppendChild(xmlModesElem);
			// The web panel named by @wcname is queued in obsoleteObjects whichever tab type
			// results.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.SelectSingleNode("@wcname").Value)));

			// A tab tied to no transaction or to the main one becomes the general tab only when
			// the instance has no general tab yet.
			if ((relTran == "" || relTran == mainTransactionName) && !hasGeneralTab)
			{
				// Display tab without general tab
				if (string.Concat(oldSettingsFile, mainTransactionName) == entityManagerTab.SelectSingleNode("@wcname").Value)
				{
					// For example, with oldSettingsFile "X" and main transaction "Customer", a tab
					// whose wcname is "XCustomer" becomes the default tab.
					entityManagerTab.SelectSingleNode("@name").Value = "<default>";
				}
				else
				{
					entityManagerTab.SelectSingleNode("@name").Value = "H" + entityManagerTab.SelectSingleNode("@wcname").Value;
				}
				foreach (XmlNode xmlAttribute in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					string attributeName = xmlAttribute.SelectSingleNode("@attribute").Value;
					XmlNode xmlLink = xmlAttribute.SelectSingleNode("link");
					if (xmlLink != null)
					{
						string linkedWebPanelName = xmlLink.SelectSingleNode("@webpanel").Value;
						if (linkedWebPanelName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkedWebPanelName, attributeName));
						}
						else
						{
							// The linked panel is looked up under the same "H" prefix used when
							// naming converted tabs.
							WebPanel linkedWebPanel = WebPanel.Get(currentModel, new QualifiedName("H" + NormalizeName(linkedWebPanelName)));
							if (linkedWebPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkedWebPanelName, attributeName));
							}
							else
							{
								Jalnora.Genexus.Common.Objects.Attribute linkedAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
								if (linkedAttribute == null)
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
								}
								else
								{
									// The link is queued with its arguments joined by
									// ConvertParametersNodeToString.
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(linkedAttribute.Name, new KBObjectReference(linkedWebPanel.Key), ConvertParametersNodeToString(xmlLink.SelectNodes("arguments/argument"))));
								}
							}
						}
					}
					// An autolink flag of "false" queues a separate entry. When the attribute is
					// not in the model, nothing is logged.
					if (xmlAttribute.SelectSingleNode("@autolink").Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute autoLinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
						if (autoLinkAttribute != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(autoLinkAttribute.Name, "False"));
						}
					}
				}
				foreach (XmlNode xmlAction in entityManagerTab.SelectNodes("actions/action"))
				{
					XmlNode xmlCondition = xmlAction.SelectSingleNode("@condition");
					if (!String.IsNullOrEmpty(xmlCondition.Value))
					{
						// Wrapping keeps every action on the general tab limited to display mode;
						// a condition "&A > 0" becomes "(&A > 0) and (&Mode = K2BTrnMode.Display)".
						xmlCondition.Value = "(" + xmlCondition.Value + ") and (&Mode = K2BTrnMode.Display)";
					}
					else
					{
						// Actions without a condition get the display-mode test alone.
						xmlCondition.Value = "&Mode = K2BTrnMode.Display";
					}
				}
				SetTabType(entityManagerTab, "general");
				return true;
			}

			// Reached also when a general tab already exists. An empty related transaction then
			// falls back to the main transaction.
			if (relTran == string.Empty)
			{
				relTran = mainTransactionName;
			}
			// The tab whose web component matches the default name for this main/related
			// transaction pair becomes the default tab. Every other tab gets the "H" prefix.
			string transWcDuplicated = GetDefaultTabWebComponentName(mainTransactionName, relTran);
			if (entityManagerTab.SelectSingleNode("@wcname").Value == transWcDuplicated)
			{
				entityManagerTab.SelectSingleNode("@name").Value = "<default>";
			}
			else
			{
				entityManagerTab.SelectSingleNode("@name").Value = "H" + entityManagerTab.SelectSingleNode("@wcname").Value;
			}
			// Records the related transaction and marks the tab as a parallel transaction, and
			// false tells the caller no general tab was made.
			SetRelatedTransactionInTab(entityManagerTab, relTran);
			SetTabType(entityManagerTab, "paralelTransaction");
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// For example, arguments "&A" and "&B" give "&A, &B". An empty list gives an empty
			// string.
			if (xmlNodeList.Count != 0)
				return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(mychild => mychild.LocalName.StartsWith("")).Select(mychild => mychild.InnerText));
			else
				return string.Empty;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns false without changing anything when the transaction has no attribute with
			// that name.
			TransactionAttribute trnAtt = (TransactionAttribute)trn.Attributes.Get(attributeName);
			if (trnAtt == null)
				return false;
			trnAtt.SetPropertyValue(propertyName, value);
			return true;

		}
	}
}
