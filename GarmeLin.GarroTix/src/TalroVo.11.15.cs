/*
 * Converts one tab element of a settings XML document in place, for a pattern import. The main
 * method fills the tab's modes element from its built-in update and delete actions and registers
 * the tab's old web component as obsolete. It then renames the tab and either binds it to a
 * related transaction, or records attribute links and limits action conditions to display mode. It
 * relies on helper state and methods of the same partial class. The two smaller methods build an
 * argument list string and set a property on a transaction attribute.
 */
using System.Xml;
using System.Linq;

using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns false when the tab belongs to another transaction and is converted as a parallel
		/// transaction tab. Returns true when it is converted as the general tab.
		/// </summary>
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string transactionName;
			XmlElement modesElement;
			bool updateActionFound = false;
			bool deleteActionFound = false;
			string deleteConditionStr = "", updateConditionStr = "";

			// When tabular attributes do not use the transaction, the tab is marked with
			// useTransaction set to NotInDisplay.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute modeTransaction = entityManagerTab.OwnerDocument.CreateAttribute ("useTransaction");
				modeTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append (modeTransaction);
			}
			// This runs before the name is rewritten below, so the description keeps the tab's
			// original name.
			entityManagerTab.Attributes.GetNamedItem ("description").Value = entityManagerTab.Attributes.GetNamedItem ("name").Value;

			transactionName = GetTabTransactionName (entityManagerTab);
			modesElement = (XmlElement)entityManagerTab.SelectSingleNode ("modes");
			// A newly created modes element is attached to the tab further down; an existing one
			// is moved to the tab's end by that same call.
			if (modesElement == null)
				modesElement = entityManagerTab.OwnerDocument.CreateElement ("modes");

			// An update or delete action with an empty gxobject counts as the built-in mode: it
			// sets the flag, keeps its condition and is converted. If several match, the last
			// one's condition is kept. An action that has a gxobject is renamed to UserUpdate or
			// UserDelete instead.
			foreach (XmlNode node in entityManagerTab.SelectNodes ("actions/action"))
			{
				string actionName = node.Attributes.GetNamedItem ("name").Value.ToLower ();
				if (actionName == "update")
				{
					if (string.IsNullOrEmpty (node.Attributes.GetNamedItem ("gxobject").Value))
					{
						updateActionFound = true;
						updateConditionStr = node.Attributes.GetNamedItem ("condition").Value;
						ConvertGxObject (node as XmlElement);
					}
					else
					{
						node.Attributes.GetNamedItem ("name").Value = "UserUpdate";
					}
				}
				else if (actionName == "delete")
				{
					if (string.IsNullOrEmpty (node.Attributes.GetNamedItem ("gxobject").Value))
					{
						deleteActionFound = true;
						deleteConditionStr = node.Attributes.GetNamedItem ("condition").Value;
						ConvertGxObject (node as XmlElement);
					}
					else
					{
						node.Attributes.GetNamedItem ("name").Value = "UserDelete";
					}
				}
			}

			// Both attributes start empty and are set to False only when no built-in action of
			// that kind was found.
			modesElement.Attributes.Append (modesElement.OwnerDocument.CreateAttribute ("Update"));
			modesElement.Attributes.Append (modesElement.OwnerDocument.CreateAttribute ("Delete"));
			if (!updateActionFound)
				modesElement.Attributes.GetNamedItem ("Update").Value = "False";
			if (!deleteActionFound)
				modesElement.Attributes.GetNamedItem ("Delete").Value = "False";

			// Condition attributes are written only for a non-empty condition.
			if (updateConditionStr != "")
			{
				modesElement.Attributes.Append (modesElement.OwnerDocument.CreateAttribute ("UpdateCondition"));
				modesElement.Attributes.GetNamedItem ("UpdateCondition").Value = updateConditionStr;
			}
			if (deleteConditionStr != "")
			{
				modesElement.Attributes.Append (modesElement.OwnerDocument.CreateAttribute ("DeleteCondition"));
				modesElement.Attributes.GetNamedItem ("DeleteCondition").Value = deleteConditionStr;
			}
			entityManagerTab.AppendChild (modesElement);

			// The tab's wcname is queued as an obsolete web panel in the current model.
			obsoleteObjects.Add (new KBObjectNameKey (currentModel, ObjClass.WebPanel, new QualifiedName (entityManagerTab.Attributes.GetNamedItem ("wcname").Value)));

			// For example, if mainTransactionName is Customer, transactionName is empty and there
			// is no general tab, this branch applies. The tab becomes <default> only when its
			// wcname matches the old general tab name; otherwise it becomes H plus the wcname.
			if ((transactionName == "" || transactionName == mainTransactionName) && !hasGeneralTab)
			{
				if (oldSettingsFile.GetGeneralTabName (mainTransactionName) == entityManagerTab.Attributes.GetNamedItem ("wcname").Value)
					entityManagerTab.Attributes.GetNamedItem ("name").Value = "<default>";
				else
					entityManagerTab.Attributes.GetNamedItem ("name").Value = "H" + entityManagerTab.Attributes.GetNamedItem ("wcname").Value;
			}
			else
			{
				if (transactionName == string.Empty)
					transactionName = mainTransactionName;

				// For example, with main Customer and related Invoice, a wcname of CustomerInvoice
				// gives <default>. An empty transaction name falls back to the main one, giving
				// CustomerCustomer.
				string tabWebComponentName = mainTransactionName + transactionName;
				if (entityManagerTab.Attributes.GetNamedItem ("wcname").Value == tabWebComponentName)
					entityManagerTab.Attributes.GetNamedItem ("name").Value = "<default>";
				else
					entityManagerTab.Attributes.GetNamedItem ("name").Value = "H" + entityManagerTab.Attributes.GetNamedItem ("wcname").Value;

				SetRelatedTransactionInTab (entityManagerTab, transactionName);
				ConvertGeneralTab (entityManagerTab, "paralelTransaction");
				return false;
			}

			string webComponentName;

			//Set autolink property
			foreach (XmlNode attribute in entityManagerTab.SelectNodes("attributes/attribute"))
			{
				// A linked web panel is looked up as H plus the normalized name. When both the
				// panel and the attribute exist, an autolink entry with the panel reference and
				// the joined arguments is recorded. Otherwise an error is logged on the instance.
				XmlNode link = attribute.SelectSingleNode ("link");
				if (link != null) 
				{
					webComponentName = link.Attributes.GetNamedItem ("webpanel").Value;
					if (webComponentName != null)
					{
						WebPanel obj = WebPanel.Get (currentModel, new QualifiedName ("H" + NormalizeName (webComponentName)));
						if (obj == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webComponentName, attribute.Attributes.GetNamedItem("attribute").Value));
						}
						else
						{
							Jalnora.Genexus.Common.Objects.Attribute linkedAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get (currentModel, attribute.Attributes.GetNamedItem ("attribute").Value);
							if (linkedAttribute != null)
								_autoLinkTransactionAttribute.Add (new AutoLinkTransactionAttribute (linkedAttribute.Name, new KBObjectReference (obj.Key), ConvertParametersNodeToString (link.SelectNodes ("arguments/argument"))));
							else
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attribute.Attributes.GetNamedItem ("attribute").Value));
						}
					}
					else
					{
						LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webComponentName, attribute.Attributes.GetNamedItem("attribute").Value));
					}
				}

				// An attribute with autolink set to false gets an entry with the value False,
				// whether or not it also had a link.
				if (attribute.Attributes.GetNamedItem ("autolink").Value.ToLower () == "false")
				{
					Jalnora.Genexus.Common.Objects.Attribute noLinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get (currentModel, attribute.Attributes.GetNamedItem ("attribute").Value);
					if (noLinkAttribute != null)
						_autoLinkTransactionAttribute.Add (new AutoLinkTransactionAttribute (noLinkAttribute.Name, "False"));
				}
			}

			// Every action is limited to display mode. For example, the condition &X > 0 becomes
			// &X > 0 and (&Mode = K2BTrnMode.Display).
			foreach (XmlNode action in entityManagerTab.SelectNodes ("actions/action")) 
			{
				XmlNode condition = action.Attributes.GetNamedItem ("condition");
				if (!string.IsNullOrEmpty (condition.Value)) 
				{
					condition.Value += " and (&Mode = K2BTrnMode.Display)";
				} 
				else 
				{
					condition.Value = "&Mode = K2BTrnMode.Display";
				}
			}

			ConvertGeneralTab (entityManagerTab, "general");
			return true;
		}
		/// <summary>
		/// Joins the value attributes with a comma and a space and drops any &amp;BSExptCsv entry.
		/// For example, the values A, &amp;BSExptCsv and B give "A, B". An empty list gives an
		/// empty string.
		/// </summary>
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
				return string.Empty;

			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => !node.Attributes["value"].Value.Equals("&BSExptCsv")).Select(node => node.Attributes["value"].Value));
		}
		/// <summary>
		/// Returns true only when the transaction has an attribute with that name, after setting
		/// the property on it.
		/// </summary>
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{			
			TransactionAttribute attribute;
			if ((attribute = trn.Attributes.Get(attributeName)) != null) 
			{
				attribute.Properties.Set(propertyName, value);
				return true;
			} 
			return false;
		}
	}
}
