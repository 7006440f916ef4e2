/*
 * Converts an entity-manager tab element into tab form. It records the tab's update and delete
 * modes, marks the tab's old web component as obsolete, and then sorts the tab into one of two
 * kinds. A tab of the main transaction, or one with no transaction, becomes the general tab when
 * none exists yet; otherwise it is a parallel-transaction tab. For a general tab it also queues
 * autolink settings for its attributes and limits its actions to display mode. The work relies on
 * state shared across the partial class: currentModel, mainTransactionName, oldSettingsFile,
 * obsoleteObjects and _autoLinkTransactionAttribute.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab became the general tab and false when it became a
		/// parallel-transaction tab. The tab needs description, name and wcname attributes, and
		/// each action needs name, gxobject and condition; a missing one makes its .Value access
		/// throw NullReferenceException.
		/// </summary>
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute UseTransaction;
				UseTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				UseTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(UseTransaction);
			}

			// Copies the name before it is replaced below by "<default>" or by "H" plus wcname, so
			// the description keeps the tab's earlier name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string mainTransaction = GetTabTransactionName(entityManagerTab);

			// Reuses an existing modes element or creates one. The AppendChild further down either
			// attaches the new one or moves the existing one to the end.
			XmlElement modesNode = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			bool SetUpdate = false;
			bool SetDelete = false;
			string conditionStr = "";
			string deleteCondition = "";

			// Update and delete actions with no gxobject become structure events and turn the
			// matching mode on with their condition. If several such actions exist, the last
			// condition wins. Actions that do have a gxobject are renamed to UserUpdate or
			// UserDelete.
			foreach (XmlNode item in entityManagerTab.SelectNodes("actions/action"))
			{
				if (item.Attributes["name"].Value.ToLower() == "update")
				{
					if (String.IsNullOrEmpty(item.Attributes["gxobject"].Value))
					{
						SetUpdate = true;
						conditionStr = item.Attributes["condition"].Value;
						ConvertActionToStructureEvent((XmlElement)item);
					}
					else
					{
						item.Attributes["name"].Value = ("UserUpdate");
					}
				}
				// The name is read again here, so an action just renamed to UserUpdate does not
				// match delete.
				if (item.Attributes["name"].Value.ToLower() == "delete")
				{
					if (String.IsNullOrEmpty(item.Attributes["gxobject"].Value))
					{
						SetDelete = true;
						deleteCondition = item.Attributes["condition"].Value;
						ConvertActionToStructureEvent((XmlElement)item);
					}
					else
					{
						item.Attributes["name"].Value = ("UserDelete");
					}
				}
			}

			// Update and Delete are added with empty values and are set to "False" only when no
			// matching action was found. A condition attribute is added only when it is non-empty.
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Update"));
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Delete"));
			if (!SetUpdate)
				modesNode.Attributes["Update"].Value = "False";
			if (!SetDelete)
				modesNode.Attributes["Delete"].Value = "False";
			if (conditionStr != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesNode.Attributes["UpdateCondition"].Value = conditionStr;
			}
			if (deleteCondition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesNode.Attributes["DeleteCondition"].Value = deleteCondition;
			}
			entityManagerTab.AppendChild(modesNode);

			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// The general-tab path is taken only while the caller reports no general tab yet. With
			// hasGeneralTab set, even the main transaction's tab falls through to the parallel
			// path.
			if ((mainTransaction == "" || mainTransaction == (string)mainTransactionName) && !hasGeneralTab)
			{
				// A tab whose wcname matches the general tab's web component becomes "<default>".
				// Otherwise, for example, wcname "CustGeneral" becomes "HCustGeneral".
				if (GetGeneralTabWebComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = ("<default>");
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = ("H" + entityManagerTab.Attributes["wcname"].Value);
				}

				string webPanelName;
				WebPanel tabularModel;

				// An attribute with a link queues an autolink to the web panel named "H" plus the
				// linked panel's web component, with the link arguments. An attribute with
				// autolink "false" queues a "False" entry, so one attribute can get both.
				foreach (XmlNode item in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (item.SelectSingleNode("link") != null)
					{
						webPanelName = item.SelectSingleNode("link").Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, item.Attributes["attribute"].Value));
						}
						else
						{
							tabularModel = WebPanel.Get(currentModel, new QualifiedName("H" + GetWebComponentName(webPanelName)));
							if (tabularModel == null)
							{
								LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, item.Attributes["attribute"].Value));
							}
							else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, item.Attributes["attribute"].Value) != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(
									Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, item.Attributes["attribute"].Value).Name,
									new KBObjectReference(tabularModel.Key),
									ConvertParametersNodeToString(item.SelectSingleNode("link").SelectNodes("arguments/argument"))));
							}
							else
							{
								LogInstanceError(entityManagerTab, String.Format("Attribute {0} referenced in 90 General Tab not found on KB", item.Attributes["attribute"].Value));
							}
						}
					}

					if (item.Attributes["autolink"].Value.ToLower() == "false")
					{
						if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, item.Attributes["attribute"].Value) != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(
								Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, item.Attributes["attribute"].Value).Name,
								"False"));
						}
					}
				}

				// Restricts every action to display mode. For example, the condition "&x > 0"
				// becomes "&x > 0 and (&Mode = K2BTrnMode.Display)".
				foreach (XmlNode item in entityManagerTab.SelectNodes("actions/action"))
				{
					if (String.IsNullOrEmpty(item.Attributes["condition"].Value))
					{
						item.Attributes["condition"].Value = ("&Mode = K2BTrnMode.Display");
					}
					else
					{
						item.Attributes["condition"].Value = (item.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)");
					}
				}

				SetTabType(entityManagerTab, "general");
				return true;
			}

			// Reached with an empty transaction only when a general tab already exists, so the tab
			// is tied to the main transaction.
			if (mainTransaction == string.Empty)
			{
				mainTransaction = (string)mainTransactionName;
			}

			string wcName = GetTabWebComponentName(mainTransactionName, mainTransaction);
			if (entityManagerTab.Attributes["wcname"].Value == wcName)
			{
				entityManagerTab.Attributes["name"].Value = ("<default>");
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = ("H" + entityManagerTab.Attributes["wcname"].Value);
			}
			SetRelatedTransactionInTab(entityManagerTab, mainTransaction);
			SetTabType(entityManagerTab, "paralelTransaction");
			return false;
		}

		/// <summary>
		/// Joins link arguments with ", ", leaving out any argument whose value is &amp;Mode.
		/// Returns empty when there are no arguments.
		/// </summary>
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Each kept argument is turned into text by GetExpression, in its original order.
			if (xmlNodeList.Count == 0)
				return string.Empty;
			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => !string.Equals(node.Attributes["value"].Value, "&Mode")).Select(node => GetExpression(node)));
		}

		/// <summary>
		/// Returns false when the transaction has no attribute of that name. Otherwise it sets the
		/// property on the underlying attribute and returns true.
		/// </summary>
		public bool SetPropertyInTransactionAttribute(Jalnora.Genexus.Common.Objects.Transaction trn, string attributeName, string propertyName, object value)
		{
			Jalnora.Genexus.Common.Parts.TransactionAttribute attribute;
			attribute = (Jalnora.Genexus.Common.Parts.TransactionAttribute)trn.Attributes.GetByName(attributeName);
			if (attribute != null)
			{
				attribute.Attribute.SetPropertyValue(propertyName, value);
				return true;
			}
			return false;
		}
	}
}
