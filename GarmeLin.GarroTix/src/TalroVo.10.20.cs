/*
 * Rewrites one tab element of an older XML settings layout in place into a newer tab layout.
 * Update and delete actions become attributes on a modes child, and the tab's web panel is
 * recorded in the shared obsoleteObjects list. Tabs served by another transaction, or any tab when
 * a general tab exists, are marked with a related transaction. Other tabs gather link and autolink
 * settings into the shared _autoLinkTransactionAttribute list, and their action conditions are
 * limited to display mode. The remaining methods join link arguments into one string and set a
 * property on a transaction attribute.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Converts a tab element of the old format to the new K2BESManager tab format
		/// returns true if the tab belongs to the main transaction, false if it was converted as a tab with its own related transaction
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransaction);
			}

			// The description is copied from name here because name is overwritten further down
			// with "<default>" or an "H" prefix.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string tabTrnName = GetTabTransactionName(entityManagerTab);

			// An existing modes child is reused; otherwise a new one is made, and it is only
			// attached by the AppendChild call after the actions loop.
			XmlElement modes = entityManagerTab["modes"];
			if (modes == null)
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");

			bool hasUpdate = false;
			bool hasDelete = false;
			string updateCondition = "";
			string deleteCondition = "";

			//Conditions
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				// An update or delete action with no gxobject becomes a mode, and its condition is
				// kept. If several match, the last one's condition wins. An action with a gxobject
				// is renamed instead, so it is left as a user action.
				if (actionNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasUpdate = true;
						updateCondition = actionNode.Attributes["condition"].Value;
						ConvertActionNode((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserUpdate";
					}
				}
				if (actionNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasDelete = true;
						deleteCondition = actionNode.Attributes["condition"].Value;
						ConvertActionNode((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			//set Update/Delete properties
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			// Both attributes start with the empty value CreateAttribute gives them, and are set
			// to "False" only when no matching mode action was found.
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdate)
				modes.Attributes["Update"].Value = "False";
			if (!hasDelete)
				modes.Attributes["Delete"].Value = "False";

			// The conditions are copied here, before the last loop appends the display-mode clause
			// to action conditions, so modes keeps each condition as it was.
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

			obsoleteObjects.Add(new KBObjectNameKey(this.currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// An empty transaction name counts as the main transaction.
			bool isMainTransactionTab = tabTrnName == "" || tabTrnName == mainTransactionName;
			if (!isMainTransactionTab || hasGeneralTab)
			{
				//the tab has a related transaction
				if (tabTrnName == string.Empty)
					tabTrnName = mainTransactionName;

				// For example, a main transaction "Customer" with tab transaction "Invoice" gives
				// "CustomerInvoice". A tab whose wcname equals that name becomes "<default>", and
				// any other becomes "H" plus its wcname.
				string tabComponentName = mainTransactionName + tabTrnName;
				if (entityManagerTab.Attributes["wcname"].Value == tabComponentName)
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

				SetRelatedTransactionInTab(entityManagerTab, tabTrnName);//assure that the webpanel has a "related" attribute that assigns the transaction

				ConvertGeneralTabElement(entityManagerTab, "paralelTransaction");
				return false;
			}

			// On the main-transaction path, the default tab is the one matching the general tab
			// name from the old settings file.
			if (oldSettingsFile.GetGeneralTabName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			#region Auto-link transaction attribute - Transfer arguments from old WWs to the transaction attribute web panel property
			foreach (XmlNode attNode in entityManagerTab.SelectNodes("attributes/attribute"))
			{
				string attName = attNode.Attributes["attribute"].Value;

				if (attNode["link"] != null)
				{
					string webPanel = attNode["link"].Attributes["webpanel"].Value;
					if (webPanel == null)
					{
						LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanel, attName));
					}
					else
					{
						// The converted panel is looked up under "H" plus the name GetOldObject
						// maps the old one to, matching the prefix given to renamed tabs above.
						WebPanel wp = WebPanel.Get(currentModel, new QualifiedName("H" + GetOldObject(webPanel)));
						if (wp == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanel, attName));
						}
						else
						{
							var trnAtt = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attName);
							if (trnAtt != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(trnAtt.Name, new Jalnora.Architecture.Common.Objects.KBObjectReference(wp.Key), ConvertParametersNodeToString(attNode["link"].SelectNodes("arguments/argument"))));
							}
							else
							{
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attName));
							}
						}
					}
				}

				// An autolink of "false" is recorded separately from any link, so one attribute
				// may produce two entries.
				if (attNode.Attributes["autolink"].Value.ToLower() == "false")
				{
					var trnAtt = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attName);
					if (trnAtt != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(trnAtt.Name, "False"));
					}
				}
			}
			#endregion

			//the conditions of the actions apply only in display mode
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				XmlAttribute condition = actionNode.Attributes["condition"];
				if (string.IsNullOrEmpty(condition.Value) == false)
				{
					// For example, "&X > 0" becomes "&X > 0 and (&Mode = K2BTrnMode.Display)", and
					// an empty condition becomes only the mode test.
					condition.Value = condition.Value + " and (&Mode = K2BTrnMode.Display)";
				}
				else
				{
					condition.Value = "&Mode = K2BTrnMode.Display";
				}
			}

			ConvertGeneralTabElement(entityManagerTab, "general");

			return true;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            // Entries with empty text are dropped, so arguments "&A", "" and "&B" give "&A, &B".
            // An empty list, or one with only empty entries, gives an empty string.
            if (xmlNodeList.Count == 0)
                return string.Empty;

            return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(x => !string.IsNullOrEmpty(x.InnerText)).Select(x => x.InnerText).ToList());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Jalnora.Genexus.Common.Objects.Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns false when no attribute of that name is found or the found item is not a
			// TransactionAttribute. Otherwise it sets the property and returns true.
			var att = trn.Attributes.Find(attributeName) as Jalnora.Genexus.Common.Parts.TransactionAttribute;
			if (att == null)
				return false;

			att.SetPropertyValue(propertyName, value);

			return true;
		}
	}
}
