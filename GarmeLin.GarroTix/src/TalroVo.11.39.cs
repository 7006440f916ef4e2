/*
 * Converts one entity-manager tab element of an older pattern instance into the newer tab form.
 * Update and Delete actions are folded into a modes element, and the tab's old web component is
 * queued as obsolete. The tab is then handled either as a parallel-transaction tab or as the
 * general tab; for the general tab, attribute link and autolink settings are recorded and its
 * actions are limited to display mode. The shared fields currentModel, mainTransactionName,
 * obsoleteObjects and _autoLinkTransactionAttribute carry the state between calls.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab became the general tab and false when it became a
		/// parallel-transaction tab. In the false case, attributes and action conditions are left
		/// untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string tabTransaction;
			XmlElement modes;
			bool hasUpdate;
			bool hasDelete;
			string updCondition;
			string delCondition;
			XmlAttribute useTransactionAttribute;
			string lnkWebPanel;
			string tabWebComponentName;

			if (!useTransactionInTabularAttributes)
			{
				// When the caller says the transaction is not used in tabular attributes, the tab
				// is marked useTransaction="NotInDisplay".
				useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}
			// The original name is copied into description before the branches below overwrite
			// name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			tabTransaction = GetTabTransactionName(entityManagerTab);

			// An existing modes element is reused; otherwise a new one is built here and attached
			// at the end.
			modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			hasUpdate = false;
			hasDelete = false;
			updCondition = "";
			delCondition = "";

			// An Update or Delete action with an empty gxobject is a built-in mode: its condition
			// moves to modes and the node is removed. One that calls a gxobject is renamed
			// UserUpdate or UserDelete so it stays a user action.
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				if (action.Attributes["name"].Value.ToLower().Equals("update"))
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasUpdate = true;
						updCondition = action.Attributes["condition"].Value;
						RemoveActionNode((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserUpdate";
					}
				}
				if (action.Attributes["name"].Value.ToLower().Equals("delete"))
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasDelete = true;
						delCondition = action.Attributes["condition"].Value;
						RemoveActionNode((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			// Both attributes start empty and are set to "False" only when no built-in action was
			// found. For example, a tab with only a built-in update ends with Update="" and
			// Delete="False".
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdate)
			{
				modes.Attributes["Update"].Value = "False";
			}
			if (!hasDelete)
			{
				modes.Attributes["Delete"].Value = "False";
			}
			// Condition attributes are added only when the removed action had a non-empty
			// condition.
			if (updCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				modes.Attributes["UpdateCondition"].Value = updCondition;
			}
			if (delCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				modes.Attributes["DeleteCondition"].Value = delCondition;
			}
			entityManagerTab.AppendChild(modes);

			// The old web component is queued as obsolete in both branches.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// An empty transaction or the main transaction, with no separate general tab, takes
			// the general branch. The tab becomes "<default>" if its wcname matches
			// oldSettingsFile formatted with the main transaction name; otherwise wcname "WCFoo"
			// becomes name "HWCFoo".
			if ((tabTransaction == "" || tabTransaction == mainTransactionName) && !hasGeneralTab)
			{
				if (string.Format(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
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
				// Reaching here with an empty transaction means a general tab already exists, so
				// the main transaction is used.
				if (tabTransaction == string.Empty)
				{
					tabTransaction = mainTransactionName;
				}
				tabWebComponentName = GetTabWebComponentName(mainTransactionName, tabTransaction);
				if (entityManagerTab.Attributes["wcname"].Value == tabWebComponentName)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				SetRelatedTransactionInTab(entityManagerTab, tabTransaction);
				SetTabType(entityManagerTab, "paralelTransaction");
				return false;
			}

			// A link's web panel is resolved as "H" plus its converted name. An error is logged if
			// the panel or the attribute is not found; otherwise the attribute, panel reference
			// and argument list are recorded.
			foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
			{
				if (attributeNode.SelectSingleNode("link") != null)
				{
					lnkWebPanel = attributeNode.SelectSingleNode("link").Attributes["webpanel"].Value;
					if (lnkWebPanel == null)
					{
						LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", lnkWebPanel, attributeNode.Attributes["attribute"].Value));
					}
					else
					{
						WebPanel wp = WebPanel.Get(currentModel, new QualifiedName("H" + GetConvertedWebPanelName(lnkWebPanel)));
						if (wp == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", lnkWebPanel, attributeNode.Attributes["attribute"].Value));
						}
						else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value) == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
						}
						else
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value).Name, new KBObjectReference(wp.Key),
								ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
						}
					}
				}

				// autolink="false" is recorded as a "False" autolink entry, but only for
				// attributes found in the model.
				if (attributeNode.Attributes["autolink"].Value.ToLower().Equals("false"))
				{
					if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value).Name, "False"));
					}
				}
			}

			// Every remaining action becomes display-only; for example, "&X > 0" turns into "&X >
			// 0 and (&Mode = K2BTrnMode.Display)".
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				if (!string.IsNullOrEmpty(action.Attributes["condition"].Value))
				{
					action.Attributes["condition"].Value = action.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
				}
				else
				{
					action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
				}
			}

			SetTabType(entityManagerTab, "general");
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// The value of each argument whose type is not "constant" is joined with ", ". For
			// arguments A (attribute) and B (constant) the result is "A"; an empty list, or one
			// with only constants, gives an empty string.
			if (xmlNodeList.Count == 0)
				return string.Empty;
			else
				return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(xn => !XmlUtils.GetStringAttribute(xn, "type").Equals("constant"))
							  .Select(xn => XmlUtils.GetStringAttribute(xn, "value")));
		}

		/// <summary>
		/// The attribute is looked up by name in the transaction's structure. If found, the
		/// property is set and true is returned; otherwise false is returned and nothing changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, Object value)
		{
			TransactionAttribute transactionAttribute;

			transactionAttribute = (TransactionAttribute)trn.Attributes.Get(attributeName);
			if (transactionAttribute != null)
			{
				transactionAttribute.Properties.Set(propertyName, value);
			}
			else
			{
				return false;
			}
			return true;
		}
    }
}
