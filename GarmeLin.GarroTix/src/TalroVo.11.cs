/*
 * Converts one tab element of an imported XML settings document, editing it in place and recording
 * auto-link entries and obsolete web panels in lists shared across the class. ConvertTabularNode
 * sorts the tab into one of two shapes: a general tab, whose attributes become auto-link entries
 * and whose actions are limited to display mode, or a tab tied to a parallel transaction. In both
 * cases it builds the tab's modes element from its update and delete actions.
 * ConvertParametersNodeToString turns a link's argument nodes into a parameter list, and
 * SetPropertyInTransactionAttribute sets one property on a transaction attribute by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab is treated as the general tab: its transaction is empty or the
		/// main one, and hasGeneralTab is false. It returns false after tying the tab to a parallel
		/// transaction. It reads the tab's name, wcname and description attributes and each
		/// action's name, gxobject and condition attributes directly, so these must be present.
		/// </summary>
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string transaction = string.Empty;
			XmlElement modes = null;
			bool hasUpdateAction = false;
			bool hasDeleteAction = false;
			string condition = string.Empty, updateCondition = string.Empty;
			XmlAttribute useTransactionAttribute = null;
			IEnumerator enu;
			// The useTransaction attribute is added only when the caller says tabular attributes
			// do not use the transaction.
			if (!useTransactionInTabularAttributes)
			{
				useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}

			// The description is copied before the name is overwritten further down, so it keeps
			// the user-visible tab name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			transaction = GetTabTransactionName(entityManagerTab);

			// An existing modes element is reused. A new one stays detached until the AppendChild
			// at the end of this block.
			modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			hasUpdateAction = false;
			hasDeleteAction = false;
			updateCondition = "";
			condition = "";

			// Only update and delete actions with an empty gxobject enable a mode and supply its
			// condition. If there are several, the last condition read wins. An action with a
			// gxobject is renamed (Update becomes UserUpdate), so it no longer counts as the
			// built-in action.
			enu = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
			try
			{
				while (enu.MoveNext())
				{
					XmlNode actionLevel = (XmlNode)enu.Current;
					if (actionLevel.Attributes["name"].Value.ToLower() == "update")
					{
						if (string.IsNullOrEmpty(actionLevel.Attributes["gxobject"].Value))
						{
							hasUpdateAction = true;
							updateCondition = actionLevel.Attributes["condition"].Value;
							ConvertActionLevelEvents((XmlElement)actionLevel);
						}
						else
						{
							actionLevel.Attributes["name"].Value = "UserUpdate";
						}
					}

					if (actionLevel.Attributes["name"].Value.ToLower() == "delete")
					{
						if (string.IsNullOrEmpty(actionLevel.Attributes["gxobject"].Value))
						{
							hasDeleteAction = true;
							condition = actionLevel.Attributes["condition"].Value;
							ConvertActionLevelEvents((XmlElement)actionLevel);
						}
						else
						{
							actionLevel.Attributes["name"].Value = "UserDelete";
						}
					}
				}
			}
			finally
			{
				// The enumerator is disposed by hand because the non-generic IEnumerator does not
				// implement IDisposable itself.
				IDisposable disposeCollection = enu as IDisposable;
				if (disposeCollection != null)
				{
					disposeCollection.Dispose();
				}
			}

			// Update and Delete are always added. They are set to False only when no built-in
			// action was found; otherwise their value stays empty.
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));

			if (!hasUpdateAction)
			{
				modes.Attributes["Update"].Value = "False";
			}

			if (!hasDeleteAction)
			{
				modes.Attributes["Delete"].Value = "False";
			}

			// Condition attributes are written only for non-empty conditions.
			if (updateCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				modes.Attributes["UpdateCondition"].Value = updateCondition;
			}

			if (condition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				modes.Attributes["DeleteCondition"].Value = condition;
			}

			entityManagerTab.AppendChild(modes);

			// The tab's old web component is marked obsolete on both return paths.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// General-tab path: the tab's own attributes and actions are folded into the main
			// transaction's display.
			if ((transaction == "" || transaction == mainTransactionName) && !hasGeneralTab)
			{
				if (oldSettingsFile.GetTabWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>"; // to regenerate name automatically
				}
				else
				{
					// A tab with wcname CustInfo is renamed HCustInfo. This matches the H prefix
					// used when looking up converted web panels below.
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				enu = entityManagerTab.SelectNodes("attributes/attribute").GetEnumerator();
				try
				{
					while (enu.MoveNext())
					{
						string webPanel = string.Empty;
						WebPanel webpanel;
						XmlNode attribute = (XmlNode)enu.Current;

						// A link becomes an auto-link entry only when both the converted web panel
						// and the attribute exist in the model; otherwise an error is logged
						// against the tab.
						if (attribute.SelectSingleNode("link") != null)
						{
							webPanel = attribute.SelectSingleNode("link").Attributes["webpanel"].Value;

							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanel, attribute.Attributes["attribute"].Value));
							}
							else
							{
								webpanel = currentModel.GetObject(new QualifiedName("H" + GetConvertedObjectName(webPanel))) as WebPanel;

								if (webpanel == null)
								{
									LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanel, attribute.Attributes["attribute"].Value));
								}
								else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value) != null)
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(
											Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value).Name,
											new KBObjectReference(webpanel.Key),
											ConvertParametersNodeToString(attribute.SelectSingleNode("link").SelectNodes("arguments/argument"))));
								}
								else
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attribute.Attributes["attribute"].Value));
								}
							}
						}

						// autolink="false" is recorded as a False auto-link entry. An attribute
						// missing from the model is skipped here without logging.
						if (attribute.Attributes["autolink"].Value.ToLower() == "false")
						{
							if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value) != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(
											Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value).Name, "False"));
							}
						}
					}
				}
				finally
				{
					IDisposable disposeCollection = enu as IDisposable;
					if (disposeCollection != null)
					{
						disposeCollection.Dispose();
					}
				}

				// Each action is limited to display mode. For example, A > 0 becomes "A > 0 and
				// (&Mode = K2BTrnMode.Display)", and an empty condition becomes the mode test
				// alone.
				enu = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
				try
				{
					while (enu.MoveNext())
					{
						XmlNode action = (XmlNode)enu.Current;
						if (!string.IsNullOrEmpty(action.Attributes["condition"].Value))
						{
							action.Attributes["condition"].Value += " and (&Mode = K2BTrnMode.Display)";
						}
						else
						{
							action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
						}
					}
				}
				finally
				{
					IDisposable disposeCollection = enu as IDisposable;
					if (disposeCollection != null)
					{
						disposeCollection.Dispose();
					}
				}

				LogTabularTransactionWithGridPanningInHeader(entityManagerTab, "general");
				return true;
			}

			// An empty transaction here means the main one, while a general tab already exists.
			if (transaction == string.Empty)
			{
				transaction = mainTransactionName;
			}

			string defaultWebComponentName = GetDefaultTabWebComponentName(mainTransactionName, transaction);

			// The default component name is computed from the unresolved name, before
			// GetTransactionNameInKB maps it to the model's name.
			if (entityManagerTab.Attributes["wcname"].Value == defaultWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>"; // to regenerate name automatically
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}

			transaction = GetTransactionNameInKB(transaction);

			SetRelatedTransactionInTab(entityManagerTab, transaction);

			LogTabularTransactionWithGridPanningInHeader(entityManagerTab, "paralelTransaction");

			return false;
		}

        /// <summary>
        /// Returns false and changes nothing when the structure's root level has no attribute with
        /// that name.
        /// </summary>
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            TransactionAttribute trnAtt;

            if ((trnAtt = (TransactionAttribute)trn.Structure.Root.GetAttribute(attributeName)) != null)
            {
                trnAtt.Properties[propertyName] = value;
                return true;
            }

            return false;
        }

        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Only element nodes are joined, by their inner text. For example, two arguments &A
			// and &B give "&A, &B".
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}

			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(xn => xn.NodeType == XmlNodeType.Element).Select(xn => xn.InnerText));
		}
	}
}
