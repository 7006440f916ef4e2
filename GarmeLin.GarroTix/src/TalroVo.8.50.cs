/*
 * Rewrites one tab element of an XML pattern instance in place and records side effects in shared
 * fields (obsoleteObjects, _autoLinkTransactionAttribute) for later use. ConvertTabularNode first
 * sets up the tab's "modes" element from its update and delete actions, then branches on whether
 * the tab belongs to the main transaction. Main-transaction tabs gather link and autolink settings
 * per attribute, with ConvertParametersNodeToString building link argument lists, and limit
 * actions to display mode. Other tabs are bound to their own transaction.
 */
using System.Xml;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Attributes;

using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Elderen.Common;
using Jalnora.Packages.Patterns.Custom;

using Attribute = Jalnora.Elderen.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when the tab is handled as the main transaction's general tab, which
		/// can happen only while hasGeneralTab is false. Every action must carry name, gxobject and
		/// condition attributes, and the tab must carry name, description and wcname. Otherwise the
		/// attribute indexer yields null and the Value access throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string tabTransactionName;
			XmlElement actionsTabElement;
			bool lclUpdateActionFound, lclDeleteActionFound;
			string lclCustomDeleteCondition, lclCustomRecordCondition;

			// Appending an attribute whose name already exists replaces it in the collection, so
			// this step never duplicates useTransaction.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}

			// Must run before the name is overwritten in either branch below, or the description
			// would receive "<default>" or the "H" name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			tabTransactionName = GetTabTransactionName(entityManagerTab);

			// A newly created modes element stays detached until it is appended further down.
			// Appending an existing child there only moves it to the end.
			actionsTabElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (actionsTabElement == null)
			{
				actionsTabElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			lclUpdateActionFound = false;
			lclDeleteActionFound = false;
			lclCustomRecordCondition = "";
			lclCustomDeleteCondition = "";

			// Checks the update and delete actions of the tab
			foreach (XmlNode actionnode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (actionnode.Attributes["name"].Value.ToLower() == "update")
				{
					// An empty gxobject means the action belongs to the transaction itself. If
					// several such update actions exist, the last one's condition wins.
					if (string.IsNullOrEmpty(actionnode.Attributes["gxobject"].Value))
					{
						lclUpdateActionFound = true;
						lclCustomRecordCondition = actionnode.Attributes["condition"].Value;
						ConvertTransactionAction((XmlElement)actionnode);
					}
					else
					{
						// The action calls an object different than the transaction
						actionnode.Attributes["name"].Value = "UserUpdate";
					}
				}
				else if (actionnode.Attributes["name"].Value.ToLower() == "delete")
				{
					// Same rule as for update: only a delete action without gxobject counts and is
					// converted. Any other delete action is renamed.
					if (string.IsNullOrEmpty(actionnode.Attributes["gxobject"].Value))
					{
						lclDeleteActionFound = true;
						lclCustomDeleteCondition = actionnode.Attributes["condition"].Value;
						ConvertTransactionAction((XmlElement)actionnode);
					}
					else
					{
						actionnode.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			// Both attributes start empty. They stay empty when the matching action was found and
			// are set to "False" otherwise.
			actionsTabElement.Attributes.Append(actionsTabElement.OwnerDocument.CreateAttribute("Update"));
			actionsTabElement.Attributes.Append(actionsTabElement.OwnerDocument.CreateAttribute("Delete"));

			if (!lclUpdateActionFound)
			{
				actionsTabElement.Attributes["Update"].Value = "False";
			}

			if (!lclDeleteActionFound)
			{
				actionsTabElement.Attributes["Delete"].Value = "False";
			}

			// Defines new custom edit condition
			if (lclCustomRecordCondition != "")
			{
				actionsTabElement.Attributes.Append(actionsTabElement.OwnerDocument.CreateAttribute("UpdateCondition"));
				actionsTabElement.Attributes["UpdateCondition"].Value = lclCustomRecordCondition;
			}

			// Defines new custom delete condition
			if (lclCustomDeleteCondition != "")
			{
				actionsTabElement.Attributes.Append(actionsTabElement.OwnerDocument.CreateAttribute("DeleteCondition"));
				actionsTabElement.Attributes["DeleteCondition"].Value = lclCustomDeleteCondition;
			}

			entityManagerTab.AppendChild(actionsTabElement);

			// The tab's web panel is marked obsolete in both branches, before the branch is
			// chosen.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// An empty transaction name means the tab belongs to the main transaction. If
			// hasGeneralTab is true, the tab takes the other branch even then.
			if ((tabTransactionName == "" || tabTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				// Tab of the main transaction
				if (oldSettingsFile.GetGeneralTabComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					// For example, wcname "OrderLines" becomes name "HOrderLines".
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				// Attributes part
				foreach (XmlNode attributenode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (attributenode.SelectSingleNode("link") != null)
					{
						// The null-conditional operator yields null when the link has no webpanel
						// attribute. That case is logged just like a missing panel.
						string linkWebPanelName = attributenode.SelectSingleNode("link").Attributes["webpanel"]?.Value;
						if (linkWebPanelName != null)
						{
							// The target is found by prefixing "H" to the transaction name derived
							// from the linked panel's name.
							WebPanel linkWebPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetTransactionNameFromWebPanel(linkWebPanelName)));
							if (linkWebPanel != null)
							{
								if (Attribute.Get(currentModel, attributenode.Attributes["attribute"].Value) != null)
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(currentModel, attributenode.Attributes["attribute"].Value).Name, new KBObjectReference(linkWebPanel.Key), ConvertParametersNodeToString(attributenode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
								}
								else
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributenode.Attributes["attribute"].Value));
								}
							}
							else
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkWebPanelName, attributenode.Attributes["attribute"].Value));
							}
						}
						else
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkWebPanelName, attributenode.Attributes["attribute"].Value));
						}
					}

					// The comparison ignores case, so "False" and "FALSE" also record a "False"
					// autolink entry. An attribute missing from the model is skipped without
					// logging.
					if (attributenode.Attributes["autolink"].Value.ToLower() == "false")
					{
						if (Attribute.Get(currentModel, attributenode.Attributes["attribute"].Value) != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(currentModel, attributenode.Attributes["attribute"].Value).Name, "False"));
						}
					}
				}

				// Actions of the tab are only available in display mode
				foreach (XmlNode actionnode in entityManagerTab.SelectNodes("actions/action"))
				{
					// Appending the display-mode test keeps each action's own condition, e.g. "&A
					// > 0" becomes "(&A > 0) and (&Mode = K2BTrnMode.Display)".
					if (string.IsNullOrEmpty(actionnode.Attributes["condition"].Value))
					{
						actionnode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						XmlAttribute conditionAttribute = actionnode.Attributes["condition"];
						conditionAttribute.Value = "(" + conditionAttribute.Value + ") and (&Mode = K2BTrnMode.Display)";
					}
				}

				// The "general" event marks this tab for the main-transaction handling. The other
				// branch uses "paralelTransaction".
				ActivateEvent(entityManagerTab, "general");

				return true;
			}
			else
			{
				// Tab of another transaction
				if (tabTransactionName == string.Empty)
				{
					// Reached when hasGeneralTab forced this branch for a tab without its own
					// transaction.
					tabTransactionName = mainTransactionName;
				}

				// With main "Customer" and tab transaction "Order", the wcname "CustomerOrder"
				// makes this the default tab. Any other wcname gets the "H" prefix.
				if (entityManagerTab.Attributes["wcname"].Value == mainTransactionName + tabTransactionName)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

				ActivateEvent(entityManagerTab, "paralelTransaction");

				return false;
			}
		}


		/// <summary>
		/// Joins the value attributes of the nodes with ", " in document order. For example,
		/// arguments "&amp;A" and "&amp;B" give "&amp;A, &amp;B". Nodes without a value attribute
		/// are skipped. An empty list, or one where every node is skipped, gives an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
				return string.Empty;

			return string.Join(", ", Enumerable.Select(Enumerable.Where(Enumerable.Cast<XmlNode>(xmlNodeList), (XmlNode p) =>
			p.Attributes != null && p.Attributes["value"] != null
			), (XmlNode p) => p.Attributes["value"].Value));
		}

		/// <summary>
		/// Returns false, changing nothing, when the transaction structure has no attribute of that
		/// name. Otherwise the property is set on the Attribute object reached through the
		/// transaction attribute, not on the transaction attribute itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute attribute;

			if ((attribute = trn.Structure.GetAttribute(attributeName)) == null)
				return false;

			attribute.Attribute.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
