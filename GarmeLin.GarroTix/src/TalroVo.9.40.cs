/*
 * Converts one tab element of an older entity-manager settings document into the newer tab layout,
 * editing the XML in place. ConvertTabularNode builds a modes element from the tab's update and
 * delete actions and queues the tab's old web panel as obsolete. It then takes one of two paths: a
 * general tab that gathers auto-link settings for transaction attributes, or a tab bound to a
 * related transaction. ConvertParametersNodeToString builds the parameter text for those links,
 * and SetPropertyInTransactionAttribute writes one property on a named transaction attribute.
 */
using System.Xml;
using System.Linq;
using System;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix {
	internal partial class TalroVo : PatternImportHelper {
		/// <summary>
		/// Returns true only when the tab was turned into the general tab, and false when it was
		/// bound to a related transaction. It fills the class's shared obsoleteObjects and
		/// _autoLinkTransactionAttribute collections.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttr = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttr.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttr);
			}

			// The description is copied before the name is rewritten below, so it keeps the tab's
			// name as it was.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			String related = GetTabTransactionName(entityManagerTab);

			// An existing modes element is reused; a new one is only attached to the tab by the
			// AppendChild further down.
			XmlElement modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesElement == null)
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");

			bool hasUpdate = false;
			bool hasDelete = false;
			string updateCondition = "";
			string deleteCondition = "";

			#region Conversion of actions to be executed in parallel

			// Only update and delete actions with no gxobject become modes, and if several match,
			// the last one's condition is kept. Actions that call a gxobject are renamed to
			// UserUpdate or UserDelete instead.
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (String.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasUpdate = true;
						updateCondition = actionNode.Attributes["condition"].Value;
						ConvertParallelTransaction(actionNode as XmlElement);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserUpdate";
					}
				}

				if (actionNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (String.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasDelete = true;
						deleteCondition = actionNode.Attributes["condition"].Value;
						ConvertParallelTransaction(actionNode as XmlElement);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserDelete";
					}
				}
			}
			#endregion

			// Both attributes are created with an empty value and are set to "False" only when no
			// matching action was found.
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));

			if (!hasUpdate)
				modesElement.Attributes["Update"].Value = "False";

			if (!hasDelete)
				modesElement.Attributes["Delete"].Value = "False";

			if (updateCondition != "")
			{
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesElement.Attributes["UpdateCondition"].Value = updateCondition;
			}

			if (deleteCondition != "")
			{
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesElement.Attributes["DeleteCondition"].Value = deleteCondition;
			}

			// When modes already existed, AppendChild moves it to the end of the tab rather than
			// copying it.
			entityManagerTab.AppendChild(modesElement);

			// The old web panel named by wcname is recorded as obsolete on both paths.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// The general path runs when the tab has no related transaction or relates to the main
			// one, and only if no general tab has been converted yet.
			if ((related == "" || related == mainTransactionName) && !hasGeneralTab)
			{
				// For example, a tab with wcname "Info" becomes "<default>" if the old settings
				// name Info as the general tab's web panel, and "HInfo" otherwise.
				if (GetGeneralTabWCName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

				foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (attributeNode.SelectSingleNode("link") != null)
					{
						string dependentWCName = attributeNode.SelectSingleNode("link").Attributes["webpanel"].Value;

						if (dependentWCName != null)
						{
							// The link target is looked up under its converted name, "H" plus the
							// camel-cased web panel name.
							var dependentWC = Jalnora.Genexus.Common.Objects.WebPanel.Get(currentModel, new QualifiedName("H" + GetCamelCase(dependentWCName)));

							if (dependentWC == null)
							{
								LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", dependentWCName, attributeNode.Attributes["attribute"].Value));
							}
							else if (currentModel.GetTransactionAttribute(attributeNode.Attributes["attribute"].Value) != null)
							{
								// The link arguments become a comma-separated parameter string
								// built by ConvertParametersNodeToString.
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Convert.ToString(currentModel.GetTransactionAttribute(attributeNode.Attributes["attribute"].Value)), new KBObjectReference(dependentWC.Key), ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
							}
							else
							{
								LogInstanceError(entityManagerTab, String.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
							}
						}
						else
						{
							LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", dependentWCName, attributeNode.Attributes["attribute"].Value));
						}
					}

					// Only attributes whose autolink is "false", in any letter case, get an entry
					// that switches auto-linking off. A linked attribute already got an entry
					// above, so one attribute can receive two.
					if (attributeNode.Attributes["autolink"].Value.ToLower() != "false")
						continue;

					if (currentModel.GetTransactionAttribute(attributeNode.Attributes["attribute"].Value) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Convert.ToString(currentModel.GetTransactionAttribute(attributeNode.Attributes["attribute"].Value)), "False"));
					}
				}

				//Append in action display event "K2BTrnMode.Display"
				foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
				{
					// Every action is limited to display mode. For example, an empty condition
					// becomes "&Mode = K2BTrnMode.Display", and "&X > 0" becomes "&X > 0 and
					// (&Mode = K2BTrnMode.Display)".
					if (String.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
					{
						actionNode.Attributes["condition"].Value = @"&Mode = K2BTrnMode.Display";
					}
					else
					{
						actionNode.Attributes["condition"].Value = String.Concat(actionNode.Attributes["condition"].Value, @" and (&Mode = K2BTrnMode.Display)");
					}
				}

				ConvertParallelTransaction(entityManagerTab, @"general");
				return true;
			}

			// Reached with an empty related name only when a general tab already exists; the tab
			// is then bound to the main transaction.
			if (related == string.Empty)
				related = mainTransactionName;

			string relatedWCName = GetTabWCName(mainTransactionName, related);

			// The tab whose web panel matches the related transaction's tab web panel becomes the
			// default tab; the others get an "H"-prefixed name.
			if (entityManagerTab.Attributes["wcname"].Value == relatedWCName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			SetRelatedTransactionInTab(entityManagerTab, related);

			ConvertParallelTransaction(entityManagerTab, @"paralelTransaction");
			return false;
		}

		#region XMLNodeList --> string function
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Arguments without a value child are skipped. For example, values "&CustomerId" and
			// "10" give "&CustomerId, 10", and a list with no values gives an empty string.
			if (xmlNodeList.Count == 0)
				return string.Empty;

			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(p => p.SelectSingleNode("value") != null).Select(p => p.SelectSingleNode("value").InnerText));
		}
		#endregion

		#region SetPropertyInTransactionAttribute function
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Jalnora.Genexus.Common.Objects.Transaction trn, string attributeName, string propertyName, object value)
		{
			// Uses the first attribute whose name equals attributeName exactly; when none matches,
			// it returns false and changes nothing.
			TransactionAttribute transactionAttribute =
				trn.TransactionAttributes.FirstOrDefault(trnAttribute => (string)trnAttribute.Name == attributeName);

			if (transactionAttribute == null)
				return false;

			transactionAttribute.Properties.SetPropertyValue(propertyName, value);

			return true;
		}
		#endregion
	}
}
