/*
 * Rewrites one tab element of an older pattern instance's XML into the newer tab layout and queues
 * changes for related objects. ConvertTabularNode turns plain Update/Delete actions into a "modes"
 * element, renames the tab, and records its old web component in obsoleteObjects. It then either
 * links the tab to a related transaction and returns false, or treats it as the general tab. In
 * that case it adds attribute link settings to _autoLinkTransactionAttribute, limits the remaining
 * actions to display mode and returns true. ConvertParametersNodeToString builds link argument
 * text, and SetPropertyInTransactionAttribute sets one property on a transaction attribute.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab was converted as the general tab, and false when it was bound
		/// to a related transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// The useTransaction attribute is written only when the flag is false; otherwise the
			// tab keeps whatever it already has.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}
			// This copies the old name into description before the name is replaced further down,
			// so the readable label survives the rename.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string transactionName = this.GetTabTransactionName(entityManagerTab);
			XmlElement modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			// When no modes child exists, a new one is built here and attached at the front of the
			// tab after the action loop.
			if (modesElement == null)
			{
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			bool hasDefaultUpdate = false;
			bool hasDefaultDelete = false;
			string updateCondition = "";
			string deleteCondition = "";
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				// An update action that has a gxobject is kept as a user action under the name
				// "UserUpdate". Without one it is the built-in update: its condition is saved for
				// the modes element and the action element is removed.
				if (action.Attributes["name"].Value.ToLower() == "update")
				{
					if (!string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						action.Attributes["name"].Value = "UserUpdate";
					}
					else
					{
						hasDefaultUpdate = true;
						updateCondition = action.Attributes["condition"].Value;
						this.RemoveElement((XmlElement)action);
					}
				}
				// This check reads the name again, so an action renamed to "UserUpdate" above no
				// longer matches "delete".
				if (action.Attributes["name"].Value.ToLower() == "delete")
				{
					if (!string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						action.Attributes["name"].Value = "UserDelete";
					}
					else
					{
						hasDefaultDelete = true;
						deleteCondition = action.Attributes["condition"].Value;
						this.RemoveElement((XmlElement)action);
					}
				}
			}
			// Both mode attributes start empty and are set to "False" only when no built-in action
			// was found; otherwise they stay empty.
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));
			if (!hasDefaultUpdate)
			{
				modesElement.Attributes["Update"].Value = "False";
			}
			if (!hasDefaultDelete)
			{
				modesElement.Attributes["Delete"].Value = "False";
			}
			// A condition attribute is added only when the removed action had a non-empty
			// condition.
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
			entityManagerTab.PrependChild(modesElement);
			this.obsoleteObjects.Add(new KBObjectNameKey(this.currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));
			// The tab counts as the general tab when it has no transaction or uses the main one,
			// and the caller reports no general tab yet.
			if ((transactionName == "" || transactionName == this.mainTransactionName) && !hasGeneralTab)
			{
				if (entityManagerTab.Attributes["wcname"].Value == GetGeneralWebComponentName(this.oldSettingsFile, this.mainTransactionName))
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					// If the tab's wcname does not match the generated name, the tab is named
					// after its old component, for example wcname "Tab1" becomes "HTab1".
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
			}
			else
			{
				// An empty transaction name falls back to the main transaction before the expected
				// component name is built.
				if (transactionName == string.Empty)
				{
					transactionName = this.mainTransactionName;
				}
				string tabWebComponentName = GetTabWebComponentName(this.mainTransactionName, transactionName);
				if (entityManagerTab.Attributes["wcname"].Value == tabWebComponentName)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				// The name is mapped to its knowledge base name before it is stored on the tab,
				// and paralelTransaction is then removed.
				transactionName = this.GetTransactionNameInKB(transactionName);
				this.SetRelatedTransactionInTab(entityManagerTab, transactionName);
				this.RemoveAttribute(entityManagerTab, "paralelTransaction");
				return false;
			}
			string webPanelName;
			foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
			{
				XmlNode linkNode = attributeNode.SelectSingleNode("link");
				if (linkNode != null)
				{
					webPanelName = linkNode.Attributes["webpanel"].Value;
					if (webPanelName == null)
					{
						this.LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
					}
					else
					{
						// The target web panel is looked up by "H" plus the transaction name taken
						// from the old panel name, which follows the same "H" prefix used for
						// renamed tabs.
						WebPanel webPanel = WebPanel.Get(this.currentModel, new QualifiedName("H" + this.GetTransactionNameFromWebPanel(webPanelName)));
						if (webPanel == null)
						{
							this.LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
						}
						else if (Attribute.Get(this.currentModel, attributeNode.Attributes["attribute"].Value) == null)
						{
							this.LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
						}
						else
						{
							// This records the attribute's name, a reference to the web panel and
							// the argument text as one auto-link entry.
							this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(this.currentModel, attributeNode.Attributes["attribute"].Value).Name, new KBObjectReference(webPanel.Key), this.ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
						}
					}
				}
				// An attribute marked autolink "false" is recorded with the value "False", but
				// only if it exists in the model.
				if (attributeNode.Attributes["autolink"].Value.ToLower() == "false")
				{
					Attribute attribute = Attribute.Get(this.currentModel, attributeNode.Attributes["attribute"].Value);
					if (attribute != null)
					{
						this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(attribute.Name, "False"));
					}
				}
			}
			// Every action left on the general tab is limited to display mode. For example, "&A >
			// 0" becomes "&A > 0 and (&Mode = K2BTrnMode.Display)".
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				if (string.IsNullOrEmpty(action.Attributes["condition"].Value))
				{
					action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
				}
				else
				{
					XmlAttribute conditionAttribute = action.Attributes["condition"];
					conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
				}
			}
			this.RemoveAttribute(entityManagerTab, "general");
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			// Each argument that has a source gives "source = attribute". For example, source
			// "&Id" with attribute "CustId" gives "&Id = " plus the resolved name, and arguments
			// without a source are skipped.
			return string.Join(", ", from XmlNode node in xmlNodeList.Cast<XmlNode>()
			where node.Attributes["source"] != null
			select node.Attributes["source"].Value + " = " + this.GetTransactionAttributeName(this.currentModel, node.Attributes["attribute"].Value));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Jalnora.Genexus.Common.Objects.Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns false without changing anything when the structure has no attribute with
			// that name.
			TransactionAttribute transactionAttribute = (TransactionAttribute)trn.Structure.GetAttribute(attributeName);
			if (transactionAttribute != null)
			{
				transactionAttribute.SetPropertyValue(propertyName, value);
				return true;
			}
			return false;
		}
	}
}
