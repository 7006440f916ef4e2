/*
 * Rewrites an entity-manager tab element from an imported pattern instance into its converted
 * form. ConvertTabularNode moves built-in update and delete actions into a modes child and queues
 * the tab's web component as obsolete. A tab tied to the main transaction, when no general tab
 * exists yet, becomes the general tab and collects attribute link and autolink settings into
 * _autoLinkTransactionAttribute; any other tab is bound to its related transaction. Both paths
 * hand the tab to ImportHelper.PostImport, and the boolean result tells the caller which path ran.
 */
using System.Linq;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Public Methods

		/// <summary>
		/// Returns true when the tab was turned into the general tab and false when it was treated
		/// as a parallel-transaction tab, so a caller can pass true as hasGeneralTab for later
		/// tabs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string tabTransactionName = string.Empty;
			XmlElement modes = null;
			bool hasUpdateAction = false;
			bool hasDeleteAction = false;

			string emUpdateCondition = string.Empty;
			string emDeleteCondition = string.Empty;

			// The attribute is added only when the caller says tabular attributes should not use
			// the transaction.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransaction);
			}

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			tabTransactionName = GetTabTransactionName(entityManagerTab);

			// An existing modes element is reused; otherwise a new one is created here and
			// attached at the end.
			modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			XmlNodeList levelActions = entityManagerTab.SelectNodes("actions/action");
			foreach (XmlNode levelAction in levelActions)
			{
				string actionName = levelAction.Attributes["name"].Value.ToLower();
				if (actionName == "update")
				{
					// An update action with a gxobject is user-defined and kept under a new name;
					// one without it is removed and recorded in modes instead.
					if (!string.IsNullOrEmpty(levelAction.Attributes["gxobject"].Value))
					{
						levelAction.Attributes["name"].Value = "UserUpdate";
					}
					else
					{
						hasUpdateAction = true;
						emUpdateCondition = levelAction.Attributes["condition"].Value;
						RemoveAction((XmlElement)levelAction);
					}
				}
				else if (actionName == "delete")
				{
					if (!string.IsNullOrEmpty(levelAction.Attributes["gxobject"].Value))
					{
						levelAction.Attributes["name"].Value = "UserDelete";
					}
					else
					{
						hasDeleteAction = true;
						emDeleteCondition = levelAction.Attributes["condition"].Value;
						RemoveAction((XmlElement)levelAction);
					}
				}
			}

			// Both attributes are always added. They get the value False only when no matching
			// built-in action was found, and keep an empty value otherwise.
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

			// A condition is copied only from a removed built-in action, since only that branch
			// sets these variables.
			if (emUpdateCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				modes.Attributes["UpdateCondition"].Value = emUpdateCondition;
			}
			if (emDeleteCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				modes.Attributes["DeleteCondition"].Value = emDeleteCondition;
			}

			entityManagerTab.AppendChild(modes);

			// The original web component no longer has a use after conversion, so it is queued in
			// obsoleteObjects.
			string webComponentName = entityManagerTab.Attributes["wcname"].Value;
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(webComponentName)));

			if ((tabTransactionName == "" || tabTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				// The tab becomes the default tab when it was the general tab in the old settings;
				// otherwise its name is the web component name prefixed with H.
				if (oldSettingsFile.GetGeneralTabName(mainTransactionName) == webComponentName)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
				}

				XmlNodeList levelAttributes = entityManagerTab.SelectNodes("attributes/attribute");
				foreach (XmlNode levelAttribute in levelAttributes)
				{
					string attributeName = levelAttribute.Attributes["attribute"].Value;
					XmlNode link = levelAttribute.SelectSingleNode("link");

					if (link != null)
					{
						string webpanel = link.Attributes["webpanel"].Value;
						if (webpanel == null)
						{
							LogInstanceError(entityManagerTab,
								string.Format(
									"Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty",
									webpanel, attributeName));
						}
						else
						{
							// The link target is looked up under its converted name with the H
							// prefix, the same naming used for converted tabs.
							WebPanel p = WebPanel.Get(currentModel, new QualifiedName("H" + GetConvertedObjectName(webpanel)));
							if (p == null)
							{
								LogInstanceError(entityManagerTab,
									string.Format(
										"Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty",
										webpanel, attributeName));
							}
							else
							{
								Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
								if (attribute == null)
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
								}
								else
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(attribute.Name, new KBObjectReference(p.Key), ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
								}
							}
						}
					}

					// Autolink disabled on the tab attribute is carried over as a False autolink
					// entry, but only when the attribute exists in the model.
					if (levelAttribute.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
						if (attribute != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(attribute.Name, "False"));
						}
					}
				}

				// Runs after the update and delete loop, so it touches the remaining actions,
				// including those renamed to UserUpdate and UserDelete. A condition X becomes "X
				// and (&Mode = K2BTrnMode.Display)", and an empty one becomes the display-mode
				// test alone.
				XmlNodeList levelRowAddingOptions = entityManagerTab.SelectNodes("actions/action");
				foreach (XmlNode levelRowAddingOption in levelRowAddingOptions)
				{
					XmlAttribute condition = levelRowAddingOption.Attributes["condition"];
					if (string.IsNullOrEmpty(condition.Value))
					{
						condition.Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						condition.Value = condition.Value + " and (&Mode = K2BTrnMode.Display)";
					}
				}

				ImportHelper.PostImport(this, entityManagerTab, "general");
				return true;
			}

			// A tab with no transaction of its own falls back to the main transaction before
			// naming and binding.
			if (tabTransactionName == string.Empty)
			{
				tabTransactionName = mainTransactionName;
			}

			// For example, with main transaction Customer, tab transaction Invoice and web
			// component CustomerInvoice, the tab becomes <default>; any other component name gets
			// the H prefix.
			if (webComponentName == mainTransactionName + tabTransactionName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
			}

			SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

			//Parallel transaction needs to iterate after main transaction is imported
			ImportHelper.PostImport(this, entityManagerTab, "paralelTransaction");
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			// Text nodes are skipped and each argument's VALUE is joined, so arguments with values
			// A and B give "A, B".
			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(x => x.Name != "#text").Select(x => x.Attributes["VALUE"].Value));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns false and changes nothing when the transaction has no attribute with this
			// name.
			TransactionAttribute attribute = trn.Attributes.Get(attributeName);
			if (attribute == null)
			{
				return false;
			}
			attribute.Properties.SetPropertyValue(propertyName, value);
			return true;
		}
		
		#endregion
	}
}
