/*
 * Converts an entity manager tab described in XML into a tab of the new pattern instance by
 * editing the element in place and recording side data on the shared helper state.
 * ConvertTabularNode reads the tab's update and delete actions into a "modes" element and queues
 * the tab's old web panel in obsoleteObjects. It then either marks the tab as a parallel
 * transaction tab and returns false, or treats it as the general tab and returns true. On the
 * general-tab path it fills _autoLinkTransactionAttribute from attribute links and autolink flags
 * and limits every action to display mode. The other two methods turn link argument nodes into
 * text and set a property on a named transaction attribute.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Services;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Xml;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using GarmeLin.K2B.Common.Helpers;
using Artech.Packages.Patterns.Custom;

using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.EntityManager;
using Artech.Packages.Patterns;
using Artech.Architecture.BL.Framework.Helpers;
using Jalnora.SELDAZO.Common.Actions;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string transactionNameInTab;
			XmlElement modesElement;
			bool hasUserUpdateCondition;
			bool hasUserDeleteCondition;
			string dynamicUpdateConditition;
			string dynamicDeleteCondition;
			string webPanelLinkFromTab = null;
			WebPanel webPanelLinkObject;
			string wcNameInModelKB;

			// Only when tabular attributes must not use the transaction is
			// useTransaction="NotInDisplay" added.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransaction);
			}

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			transactionNameInTab = GetTabTransactionName(entityManagerTab);

			// An existing modes element is reused; otherwise a new detached one is created and
			// attached at the end of the method.
			modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesElement == null)
			{
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			hasUserUpdateCondition = false;
			hasUserDeleteCondition = false;
			dynamicUpdateConditition = "";
			dynamicDeleteCondition = "";

			// An update or delete action with no gxobject becomes a mode condition and is tracked.
			// One with a gxobject is renamed to UserUpdate or UserDelete, so the later delete
			// check no longer matches it.
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				if (String.Equals(action.Attributes["name"].Value.ToLower(), "update"))
				{
					if (String.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasUserUpdateCondition = true;
						dynamicUpdateConditition = action.Attributes["condition"].Value;
						AddTrackAction((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserUpdate";
					}
				}

				if (String.Equals(action.Attributes["name"].Value.ToLower(), "delete"))
				{
					if (String.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasUserDeleteCondition = true;
						dynamicDeleteCondition = action.Attributes["condition"].Value;
						AddTrackAction((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			// The new attributes start empty, and Append replaces any same-named attribute on a
			// reused modes element. Update and Delete stay empty when a user condition exists and
			// are set to "False" otherwise.
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));

			if (!hasUserUpdateCondition)
			{
				modesElement.Attributes["Update"].Value = "False";
			}

			if (!hasUserDeleteCondition)
			{
				modesElement.Attributes["Delete"].Value = "False";
			}

			// The conditions are copied here, before the final loop appends the display-mode
			// clause to every action condition.
			if (!String.Equals(dynamicUpdateConditition, ""))
			{
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesElement.Attributes["UpdateCondition"].Value = dynamicUpdateConditition;
			}

			if (!String.Equals(dynamicDeleteCondition, ""))
			{
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesElement.Attributes["DeleteCondition"].Value = dynamicDeleteCondition;
			}

			// If modes was already a child, AppendChild moves it to the end instead of adding a
			// copy.
			entityManagerTab.AppendChild(modesElement);

			obsoleteObjects.Add(new Jalnora.Architecture.Common.Objects.KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// A tab with no transaction, or with the main one, is the general tab only while no
			// general tab exists yet. With hasGeneralTab true, even that tab takes the parallel
			// branch.
			if ((String.Equals(transactionNameInTab, "") || String.Equals(transactionNameInTab, mainTransactionName)) && !hasGeneralTab)
			{
				if (String.Equals(oldSettingsFile.GetGeneralTabName(mainTransactionName), entityManagerTab.Attributes["wcname"].Value))
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			else
			{
				if (String.Equals(transactionNameInTab, String.Empty))
					transactionNameInTab = mainTransactionName;
				// For example, main "Customer" and tab transaction "Invoice" give
				// "CustomerInvoice". A tab whose wcname equals that is named "<default>", and any
				// other becomes "H" plus its wcname.
				wcNameInModelKB = mainTransactionName + transactionNameInTab;
				if (String.Equals(entityManagerTab.Attributes["wcname"].Value, wcNameInModelKB))
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				SetRelatedTransactionInTab(entityManagerTab, transactionNameInTab);
				SetTabType(entityManagerTab, "paralelTransaction");
				return false;
			}

			// Links are resolved against converted web panels named "H" plus the converted name. A
			// hit with an existing attribute records an autolink entry carrying the link and its
			// arguments, and each failure is logged on the tab.
			foreach (XmlNode map in entityManagerTab.SelectNodes("attributes/attribute"))
			{
				if (map.SelectSingleNode("link") != null)
				{
					webPanelLinkFromTab = map.SelectSingleNode("link").Attributes["webpanel"].Value;
					if (webPanelLinkFromTab != null)
					{
						webPanelLinkObject = WebPanel.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("H" + GetConvertedObjectName(webPanelLinkFromTab)));
						if (webPanelLinkObject == null)
						{
							LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelLinkFromTab, map.Attributes["attribute"].Value));
						}
						else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, map.Attributes["attribute"].Value) != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, map.Attributes["attribute"].Value).Name, new Jalnora.Architecture.Common.Objects.KBObjectReference(webPanelLinkObject.Key), ConvertParametersNodeToString(map.SelectSingleNode("link").SelectNodes("arguments/argument"))));
						}
						else
						{
							LogInstanceError(entityManagerTab, String.Format("Attribute {0} referenced in 90 General Tab not found on KB", map.Attributes["attribute"].Value));
						}
					}
					else
					{
						LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelLinkFromTab, map.Attributes["attribute"].Value));
					}
				}

				// Only an autolink value of exactly "false" (any case) goes on to register a
				// "False" entry. A linked attribute with autolink false therefore adds two
				// entries.
				if (!String.Equals(map.Attributes["autolink"].Value.ToLower(), "false"))
					continue;

				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, map.Attributes["attribute"].Value) != null)
					_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, map.Attributes["attribute"].Value).Name, "False"));
			}

			// Actions are limited to display mode. For example, "&X > 0" becomes "&X > 0 and
			// (&Mode = K2BTrnMode.Display)", and an empty condition becomes the bare mode test.
			foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
			{
				if (String.IsNullOrEmpty(node.Attributes["condition"].Value))
				{
					node.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
				}
				else
				{
					XmlAttribute conditionAttribute = node.Attributes["condition"];
					conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
				}
			}

			SetTabType(entityManagerTab, "general");

			return true;
		}
		#region Methods to manipulate tab condition

		/// <summary>
		/// Nodes named "argument" are joined with ", ". For example, arguments "&amp;A" and
		/// "&amp;B" give "&amp;A, &amp;B", and an empty list gives an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			return String.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => node.Name == "argument").Select(node => node.InnerText));
		}

		/// <summary>
		/// Returns false without changing anything when the transaction has no attribute with that
		/// name. Otherwise it sets the property and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute attribute;
			attribute = trn.Attributes.Get(attributeName);

			if (!(attribute == null))
			{
				attribute.Properties.Set(propertyName, value);
				return true;
			}
			return false;
		}
		#endregion


	}
}
