/*
 * Rewrites one tab element of an XML settings document in place and classifies it as either the
 * general tab or a parallel-transaction tab. Update and delete actions without a gxobject are
 * folded into a modes element. The tab's web panel is recorded in the inherited obsoleteObjects
 * set. For a general tab, attribute links and autolink flags are turned into entries in the
 * inherited _autoLinkTransactionAttribute list.
 */
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Returns true when the tab becomes the general tab and false when it becomes a
		/// parallel-transaction tab. Passing hasGeneralTab as true always forces the parallel path,
		/// so at most one general tab is produced per call sequence that tracks this flag.
		/// </summary>
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}
			// The tab must carry both description and name attributes; indexing a missing one
			// yields null and throws here.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string relatedTransaction = GetTabTransactionName(entityManagerTab);
			XmlElement modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			// A newly created modes element is detached until it is appended below, after its
			// attributes are filled in.
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			bool hasUpdate = false;
			bool hasDelete = false;
			string updateCondition = string.Empty;
			string deleteCondition = string.Empty;

			XmlNodeList actions = entityManagerTab.SelectNodes("actions/action");
			// If several update or delete actions lack a gxobject, the condition of the last one
			// wins.
			foreach (XmlNode action in actions)
			{
				switch (action.Attributes["name"].Value.ToLower())
				{
					case "update":
						if (!string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
						{
							action.Attributes["name"].Value = "UserUpdate";
						}
						else
						{
							hasUpdate = true;
							updateCondition = action.Attributes["condition"].Value;
							RemoveNode((XmlElement)action);
						}
						break;
					case "delete":
						if (!string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
						{
							action.Attributes["name"].Value = "UserDelete";
						}
						else
						{
							hasDelete = true;
							deleteCondition = action.Attributes["condition"].Value;
							RemoveNode((XmlElement)action);
						}
						break;
				}
			}

			// Both attributes are always added; they keep an empty value when the matching action
			// was found and removed.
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

			if (updateCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				modes.Attributes["UpdateCondition"].Value = updateCondition;
			}

			if (deleteCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				modes.Attributes["DeleteCondition"].Value = deleteCondition;
			}
			entityManagerTab.AppendChild(modes);

			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel,
				  new QualifiedName(entityManagerTab.GetAttribute("wcname"))));

			// Example: a tab with no related transaction, or one naming the main transaction,
			// becomes general only while no general tab exists yet.
			if ((relatedTransaction == "" || relatedTransaction == mainTransactionName) && !hasGeneralTab)
			{
				// A tab whose wcname matches the old setting stored for the main transaction is
				// named "<default>"; otherwise wcname "Abc" gives "HAbc".
				if (oldSettingsFile[mainTransactionName] == entityManagerTab.GetAttribute("wcname"))
				{
					entityManagerTab.SetAttribute("name", "<default>");
				}
				else
				{
					entityManagerTab.SetAttribute("name", "H" + entityManagerTab.GetAttribute("wcname"));
				}

				string wc = null;
				foreach (XmlNode linkAttr in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (null != linkAttr.SelectSingleNode("link"))
					{
						wc = linkAttr.SelectSingleNode("link").Attributes["webpanel"].Value;
						// The lookup prefixes "H", matching the names given to converted panels in
						// this method.
						if (wc == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty",
								wc, linkAttr.Attributes["attribute"].Value));
						}
						else
						{
							WebPanel panel = (WebPanel)currentModel.GetObject(new QualifiedName("H" + GetKBObjectName(wc)));
							if (panel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty",
									wc, linkAttr.Attributes["attribute"].Value));
							}
							else if (currentModel.GetAttribute(linkAttr.Attributes["attribute"].Value) == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB",
									linkAttr.Attributes["attribute"].Value));
							}
							else
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GetObjectNameWithoutPrefix(currentModel.GetAttribute(linkAttr.Attributes["attribute"].Value)),
									  new KBObjectReference(panel.Key), ConvertParametersNodeToString(linkAttr.SelectSingleNode("link").SelectNodes("arguments/argument"))));
							}
						}
					}

					// An attribute marked autolink="false" that exists in the model gets an entry
					// whose value is "False", independent of any link handled above.
					if (linkAttr.Attributes["autolink"].Value.ToLower() == "false" && currentModel.GetAttribute(linkAttr.Attributes["attribute"].Value) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GetObjectNameWithoutPrefix(currentModel.GetAttribute(linkAttr.Attributes["attribute"].Value)),
						  "False"));
					}
				}

				actions = entityManagerTab.SelectNodes("actions/action");
				foreach (XmlNode action in actions)
				{
					// Confines every remaining action to display mode, so condition "X" becomes "X
					// and (&Mode = K2BTrnMode.Display)".
					if (string.IsNullOrEmpty(action.Attributes["condition"].Value))
					{
						action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						action.Attributes["condition"].Value = action.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
					}
				}
				SetTabType(entityManagerTab, "general");
				return true;
			}

			// Reached for an empty related transaction only when a general tab already exists;
			// such tabs are tied to the main transaction.
			if (relatedTransaction == string.Empty)
			{
				relatedTransaction = mainTransactionName;
			}
			string defaultWcName = GetDefaultWebComponentName(mainTransactionName, relatedTransaction);
			if (entityManagerTab.GetAttribute("wcname") == defaultWcName)
			{
				entityManagerTab.SetAttribute("name", "<default>");
			}
			else
			{
				entityManagerTab.SetAttribute("name", "H" + entityManagerTab.GetAttribute("wcname"));
			}

			SetRelatedTransactionInTab(entityManagerTab, relatedTransaction);
			SetTabType(entityManagerTab, "paralelTransaction");
			return false;
		}

		/// <summary>
		/// Joins the non-empty expression attributes of the argument nodes; expressions "A", "" and
		/// "B" give "A, B".
		/// </summary>
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
				return string.Empty;
			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(x => !string.IsNullOrEmpty(x.Attributes["expression"].Value)).Select(w => w.Attributes["expression"].Value));
		}

		/// <summary>
		/// Returns false and changes nothing when the transaction has no attribute with that name.
		/// </summary>
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute att;
			att = (TransactionAttribute)trn.TransactionAttributes.Get(attributeName);
			if (att == null)
				return false;
			att.Properties.Set(propertyName, value);
			return true;
		}
	}
}
