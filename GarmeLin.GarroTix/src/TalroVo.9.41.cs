/*
 * Converts an entity-manager tab XML element in place into a transaction-based tab and reports
 * which kind it became. It rewrites the tab's attributes, builds a "modes" child from its update
 * and delete actions, and adds the tab's old web panel to obsoleteObjects. A tab for the main
 * transaction, when there is no general tab, becomes a display tab and the method returns true.
 * There its linked and non-autolinked attributes are recorded in _autoLinkTransactionAttribute,
 * and every action is limited to display mode. Any other tab is tied to its related transaction
 * and the method returns false.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using System.Xml;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Entities.ESFactory;
using Jalnora.Genexus.Common;
using GarmeLin.K2B.Common;
using Jalnora.Common.Factories;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Assumes the tab carries description, name and wcname attributes, and that each action
		/// carries name, gxobject and condition.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{

			string mode = "";
			string target = "";

			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute attributeUseTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				attributeUseTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(attributeUseTransaction);
			}
			// This must run first, because name is later overwritten with "<default>" or "H" plus
			// wcname in both branches.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// get the transaction name
			mode = GetTabTransactionName(entityManagerTab);
			// An existing modes child is reused; otherwise a detached one is created and attached
			// at the end of the method.
			XmlElement modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			bool hasUpdate = false;
			bool hasDelete = false;
			string updateCondition = "";
			string deleteCondition = "";

			//Loop for CRUD actions
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				// Only actions with an empty gxobject count as the update or delete mode. Their
				// conditions are kept, and if several match, the last one wins. Actions that have
				// a gxobject are renamed so they stay ordinary actions.
				if (action.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasUpdate = true;
						updateCondition = action.Attributes["condition"].Value;
						RenameCRUDStyleTabTrnActions((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserUpdate";
					}
				}
				// The name is read again, so an action already renamed to UserUpdate is not
				// treated as a delete.
				if (action.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasDelete = true;
						deleteCondition = action.Attributes["condition"].Value;
						RenameCRUDStyleTabTrnActions((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			//Clean up nodes
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));
			// Both attributes start empty, and only a missing built-in action sets "False". For
			// example, a tab with only a built-in delete conditioned "&X > 0" ends with
			// Update="False", Delete="" and DeleteCondition="&X > 0".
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

			// This happens before the branch, so the old web panel is registered as obsolete
			// whichever path follows.
			obsoleteObjects.Add(new KBObjectNameKey((KBModel)this.currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			if ((mode == "" || mode == this.mainTransactionName) && !hasGeneralTab)
			{
				// Only the tab that the old settings name as the general tab becomes the default;
				// the others get "H" plus wcname.
				if (oldSettingsFile.GetGeneralTabName(this.mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					//Set HTransactionName
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				foreach (XmlNode attribute in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					WebPanel webPanel;
					// The linked web panel is looked up as "H" plus the prefixed name. When the
					// panel or the attribute is missing, an error is logged and the loop
					// continues.
					if (attribute.SelectSingleNode("link") != null)
					{
						string webpanelName = attribute.SelectSingleNode("link").Attributes["webpanel"].Value;

						if (webpanelName != null)
						{
							webPanel = WebPanel.Get(this.currentModel, new QualifiedName("H" + SetWebPanelNameWithAutolinkPrefix(webpanelName)));
							if (webPanel != null)
							{
								if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attribute.Attributes["attribute"].Value) != null)
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attribute.Attributes["attribute"].Value).Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(attribute.SelectSingleNode("link").SelectNodes("arguments/argument"))));
								}
								else
								{
									LogInstanceError(entityManagerTab, "Attribute " + attribute.Attributes["attribute"].Value + " referenced in 90 General Tab not found on KB");
								}
							}
							else
							{
								LogInstanceError(entityManagerTab, "Link to web panel " + webpanelName + " not found. Add link to converted object in " + attribute.Attributes["attribute"].Value + " transaction attribute webpanelproperty");
							}
						}
						else
						{
							LogInstanceError(entityManagerTab, "Link to web panel " + webpanelName + " not found. Add link to converted object in " + attribute.Attributes["attribute"].Value + " transaction attribute webpanelproperty");
						}
					}
					// This is checked apart from any link, so one attribute can add two entries: a
					// link and autolink "False".
					if (attribute.Attributes["autolink"].Value.ToLower() == "false" && Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attribute.Attributes["attribute"].Value) != null)
					{
						//Auto link has to be false for the attributes that have it disabled in the tab
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attribute.Attributes["attribute"].Value).Name, "False"));
					}
				}

				foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
				{
					// An empty condition becomes "&Mode = K2BTrnMode.Display". A condition like
					// "&A > 1" becomes "&A > 1 and (&Mode = K2BTrnMode.Display)".
					if (string.IsNullOrEmpty(action.Attributes["condition"].Value))
					{
						action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						action.Attributes["condition"].Value = action.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
					}
				}
				// In this branch the general element is removed and paralelTransaction is kept.
				RemoveElement(entityManagerTab, "general");
				return true;
			}

			// Here mode can only be empty when hasGeneralTab is true.
			if (mode == string.Empty)
			{
				mode = this.mainTransactionName;
			}
			// For example, with main name "Customer" and mode "Invoice", target is
			// "CustomerInvoice". With an empty mode, target is "CustomerCustomer".
			target = this.mainTransactionName + mode;
			if (entityManagerTab.Attributes["wcname"].Value == target)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			SetRelatedTransactionInTab(entityManagerTab, mode);
			RemoveElement(entityManagerTab, "paralelTransaction");
			return false;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// The early return gives the same result as joining an empty list. Only elements named
			// argument are joined, so arguments "A" and "B" give "A, B".
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			else
			{
				return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(n => n.Name == "argument").Select(n => n.InnerText));
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns false and changes nothing when the transaction has no such attribute.
			// Otherwise it sets the property and returns true.
			TransactionAttribute attribute = trn.Attributes.Get(attributeName);
			if(attribute == null)
			{
				return false;
			}
            else
            {
				attribute.Properties.Set(propertyName, value);
			}
			return true;
		}
	}
}
