/*
 * Rewrites an entity-manager tab XML element in place into a tab with a "modes" child, and records
 * side effects in shared helper state. ConvertTabularNode turns plain update and delete actions
 * into Update/Delete mode flags and conditions, renames the tab and queues its web component in
 * obsoleteObjects. It then either hands the tab to ConvertElement as "paralelTransaction", or
 * collects attribute links into _autoLinkTransactionAttribute, restricts the remaining actions to
 * display mode and converts it as "general". ConvertParametersNodeToString flattens link arguments
 * for those links, and SetPropertyInTransactionAttribute sets one property on one transaction
 * attribute.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns false when the tab becomes a parallel-transaction tab and true when it is
		/// converted as a general tab; the element is changed in both cases. The tab needs name,
		/// wcname and description attributes, and each action needs name, gxobject and condition.
		/// </summary>
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string relatedTransactionName = null;
			string condition = "";
			string updateCondition = "";
			XmlElement modesNode = null;
			bool hasUpdateMode = false;
			bool hasDeleteMode = false;
			XmlAttribute useTransaction = null;

			// When tabular attributes are not to use the transaction, the tab is marked
			// "NotInDisplay".
			if (!useTransactionInTabularAttributes)
			{
				useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransaction);
			}
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			relatedTransactionName = GetTabTransactionName(entityManagerTab);
			// An existing modes child is reused, otherwise a new one is created; AppendChild below
			// moves an existing child to the end rather than adding a second one.
			modesNode = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
			hasUpdateMode = false;
			hasDeleteMode = false;
			condition = "";
			updateCondition = "";

			// Actions with a gxobject are kept and renamed UserUpdate or UserDelete; the others
			// become modes and are removed, keeping their condition. For example, an update action
			// with an empty gxobject and condition "&X>0" sets hasUpdateMode and later produces
			// UpdateCondition "&X>0".
			foreach (XmlNode item in entityManagerTab.SelectNodes("actions/action"))
			{
				if (item.Attributes["name"].Value.ToLower() == "update")
				{
					if (!string.IsNullOrEmpty(item.Attributes["gxobject"].Value))
						item.Attributes["name"].Value = "UserUpdate";
					else
					{
						hasUpdateMode = true;
						condition = item.Attributes["condition"].Value;
						RemoveNode((XmlElement)item);
					}
				}
				else if (item.Attributes["name"].Value.ToLower() == "delete")
				{
					if (!string.IsNullOrEmpty(item.Attributes["gxobject"].Value))
						item.Attributes["name"].Value = "UserDelete";
					else
					{
						hasDeleteMode = true;
						updateCondition = item.Attributes["condition"].Value;
						RemoveNode((XmlElement)item);
					}
				}
			}
			// Both attributes start empty and only a missing mode gets "False", so a mode that is
			// present leaves its attribute with an empty value.
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Update"));
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdateMode)
				modesNode.Attributes["Update"].Value = bool.FalseString;
			if (!hasDeleteMode)
				modesNode.Attributes["Delete"].Value = bool.FalseString;
			if (condition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesNode.Attributes["UpdateCondition"].Value = condition;
			}
			if (updateCondition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesNode.Attributes["DeleteCondition"].Value = updateCondition;
			}
			entityManagerTab.AppendChild(modesNode);
			// The tab's web component is queued as obsolete before either branch below runs.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// A tab bound to another transaction, or any tab when a general tab exists, becomes a
			// parallel-transaction tab; an empty related name then falls back to the main
			// transaction.
			if ((relatedTransactionName != "" && relatedTransactionName != mainTransactionName) || hasGeneralTab)
			{
				if (relatedTransactionName == string.Empty)
					relatedTransactionName = mainTransactionName;
				string wcName = GetTabWebComponentName(mainTransactionName, relatedTransactionName);
				// The tab whose component matches the expected name becomes "<default>"; any other
				// tab gets "H" prefixed to its component name.
				if (entityManagerTab.Attributes["wcname"].Value == wcName)
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);
				ConvertElement(entityManagerTab, "paralelTransaction");
				return false;
			}

			// Same naming rule, but the default component name is read from the old settings file,
			// keyed by the main transaction.
			if (JSONHandler.getValue(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			// Add links found in attributes to the transaction attributes
			XmlNodeList attributes = entityManagerTab.SelectNodes("attributes/attribute");
			foreach (XmlNode attribute in attributes)
			{
				string attributeName = attribute.Attributes["attribute"].Value;
				XmlNode link = attribute.SelectSingleNode("link");
				if (link != null)
				{
					string webPanelName = link.Attributes["webpanel"].Value;
					if (webPanelName == null)
					{
						LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
					}
					else
					{
						// The target panel is looked up under its converted name with the "H"
						// prefix.
						WebPanel panel = WebPanel.Get(currentModel, new QualifiedName("H" + GetRelatedWebPanelName(webPanelName)));
						if (panel == null)
						{
							LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
						}
						else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) == null)
						{
							LogInstanceError(entityManagerTab, String.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
						}
						else
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, new KBObjectReference(panel.Key),
								ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
						}
					}
				}
				// Separately from links, an autolink of "false" on an attribute that exists in the
				// KB is recorded as a disabled autolink.
				if (attribute.Attributes["autolink"].Value.ToLower() == "false" && Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) != null)
				{
					_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, bool.FalseString));
				}
			}

			XmlNodeList actions = entityManagerTab.SelectNodes("actions/action");
			foreach (XmlNode item in actions)
			{
				XmlAttribute actionCondition = item.Attributes["condition"];
				// Each remaining action is limited to display mode: condition "&A" becomes "&A and
				// (&Mode = K2BTrnMode.Display)", and an empty condition becomes just the display
				// check.
				if (string.IsNullOrEmpty(actionCondition.Value))
					actionCondition.Value = "&Mode = K2BTrnMode.Display";
				else
					actionCondition.Value = actionCondition.Value + " and (&Mode = K2BTrnMode.Display)";
			}
			ConvertElement(entityManagerTab, "general");
			return true;
		}

		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// No arguments gives an empty string.
			if (xmlNodeList.Count == 0)
				return string.Empty;
			// For each argument, takes its child element whose name matches nameKey, skips
			// arguments without one, reads that element's valueKey property and joins the results
			// with ", ".
			return string.Join<string>(", ", from XmlNode xmlNode in xmlNodeList select ((XmlElement)xmlNode).GetNodeByAttributeValue("name", K2BESKBDoctorHelper.nameKey) into argElement where argElement != null select GetNodeProperty(argElement, K2BESKBDoctorHelper.valueKey)?.ToString());
		}

		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns false when the transaction has no attribute of that name; otherwise it sets
			// the property and returns true.
			TransactionAttribute t = (TransactionAttribute)trn.Attributes.Get(attributeName);
			if (t == null)
				return false;
			t.Properties.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
