/*
 * Rewrites one tab element of an older pattern instance's XML into the newer layout during import.
 * ConvertTabularNode adjusts the tab's attributes and turns its update and delete actions into
 * flags on a "modes" child. It also queues the tab's web component as obsolete, then takes either
 * a general-tab path or a transaction-tab path. The general-tab path gathers link settings into
 * _autoLinkTransactionAttribute and limits action conditions; the transaction-tab path binds the
 * tab to a related transaction. The methods share instance state such as currentModel,
 * mainTransactionName and oldSettingsFile, and append to obsoleteObjects.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.LanguageService;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Source.Design.Custom;
using Jalnora.SELDAZO.Common.Source.Design.Custom.Import;
using Jalnora.SELDAZO.Common.Source.Design.Custom.Target;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Properties;
using Artech.Packages.Patterns.Structure;
using GarmeLin.WorkWithDevices.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Utils;
using Artech.Udm.Utils.UI;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

namespace GarmeLin.GarroTix
{
	#region Older Import helper
	#region Helper

	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab was converted as the general tab and false when it was bound
		/// to a transaction. The general path needs the tab's transaction to be empty or the
		/// instance's main transaction; passing hasGeneralTab as true always forces the transaction
		/// path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransaction);
			}

			// The description copies the old name here because both later paths overwrite name
			// with "<default>" or "H" plus the web component name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string tabMainTransactionName = GetTabTransactionName(entityManagerTab);

			// An existing modes child is reused and otherwise created; the AppendChild call
			// further down either attaches the new node or moves the existing one to the end.
			XmlElement level2modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (level2modes == null)
			{
				level2modes = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			bool existsUpdate = false;
			bool existsDel = false;
			string updCondition = "";
			string delCondition = "";

			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				// An update action with an empty gxobject is treated as the built-in one: it is
				// flagged, its condition kept and the action converted to a method. One that names
				// a gxobject is renamed UserUpdate instead. With several built-in updates, the
				// last condition wins.
				if (action.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						existsUpdate = true;
						updCondition = action.Attributes["condition"].Value;
						ConvertActionToMethod((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserUpdate";
					}
				}

				if (action.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						existsDel = true;
						delCondition = action.Attributes["condition"].Value;
						ConvertActionToMethod((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			// Both flags start out empty and are set to "False" only when no built-in action was
			// found. For example, a tab with a built-in delete but no built-in update ends with
			// Update="False" and an empty Delete.
			level2modes.Attributes.Append(level2modes.OwnerDocument.CreateAttribute("Update"));
			level2modes.Attributes.Append(level2modes.OwnerDocument.CreateAttribute("Delete"));

			if (!existsUpdate)
			{
				level2modes.Attributes["Update"].Value = "False";
			}
			if (!existsDel)
			{
				level2modes.Attributes["Delete"].Value = "False";
			}

			// Condition attributes are added only when a non-empty condition was captured.
			if (updCondition != "")
			{
				level2modes.Attributes.Append(level2modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				level2modes.Attributes["UpdateCondition"].Value = updCondition;
			}
			if (delCondition != "")
			{
				level2modes.Attributes.Append(level2modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				level2modes.Attributes["DeleteCondition"].Value = delCondition;
			}

			entityManagerTab.AppendChild(level2modes);

			// The old web component is queued as obsolete on both paths.
			string wcName = entityManagerTab.Attributes["wcname"].Value;
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(wcName)));

			if ((tabMainTransactionName == "" || tabMainTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				// If the component matches the general tab component in the old settings, the tab
				// becomes "<default>". Otherwise wcName "CustInfo" becomes "HCustInfo".
				if (GetGeneralTabComponentName(oldSettingsFile, mainTransactionName) == wcName)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + wcName;
				}

				// For each linked attribute, the web panel is looked up under "H" plus the
				// corrected name. Only when both the panel and the attribute exist is an autolink
				// entry recorded with the argument text; otherwise an instance error is logged.
				foreach (XmlNode att in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					string attributeName = att.Attributes["attribute"].Value;
					XmlNode link = att.SelectSingleNode("link");
					if (link != null)
					{
						string webPanelName = link.Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
						}
						else
						{
							WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + CorrectPatternObjectNamingForVersion(webPanelName)));
							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
							}
							else
							{
								Jalnora.Genexus.Common.Objects.Attribute linkedAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
								if (linkedAttribute == null)
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
								}
								else
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(linkedAttribute.Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
								}
							}
						}
					}

					// Attributes marked autolink="false" record a "False" entry; one missing from
					// the model is skipped without logging.
					if (att.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute autoLinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
						if (autoLinkAttribute != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(autoLinkAttribute.Name, "False"));
						}
					}
				}

				// General tab actions may only run in display mode: an empty condition becomes
				// "&Mode = K2BTrnMode.Display", and an existing condition "X" becomes "(X) and
				// (&Mode = K2BTrnMode.Display)".
				foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
				{
					XmlAttribute condition = action.Attributes["condition"];
					if (string.IsNullOrEmpty(condition.Value))
					{
						condition.Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						condition.Value = "(" + condition.Value + ") and (&Mode = K2BTrnMode.Display)";
					}
				}

				// The general marker is dropped only on this path, before reporting the tab as the
				// general one.
				RemoveAttribute(entityManagerTab, "general");
				return true;
			}

			//Old tabs didn't have default transaction so we need to discover which one to use.
			if (tabMainTransactionName == string.Empty)
			{
				tabMainTransactionName = mainTransactionName;
			}

			// The tab takes "<default>" when its component equals the one derived from the main
			// and tab transaction names.
			if (wcName == GetTabComponentName(mainTransactionName, tabMainTransactionName))
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + wcName;
			}

			// The tab is bound to its transaction before the old paralelTransaction attribute is
			// removed.
			SetRelatedTransactionInTab(entityManagerTab, tabMainTransactionName);
			RemoveAttribute(entityManagerTab, "paralelTransaction");
			return false;
		}

		/// <summary>
		/// Arguments lacking an "attribute" attribute are skipped. Each remaining one is rendered
		/// as type followed by attribute and joined with ", ", so (type "T", attribute "A") and
		/// (type "U", attribute "B") give "TA, UB". An empty list gives an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}

			return string.Join(", ", xmlNodeList.Cast<XmlNode>()
											.Where(v => v.Attributes["attribute"] != null)
											.Select(v => v.Attributes["type"].Value + v.Attributes["attribute"].Value));

		}

		/// <summary>
		/// Returns false without changing anything when the transaction structure has no attribute
		/// with that name. Otherwise it sets the property and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			Jalnora.Genexus.Common.Parts.TransactionAttribute attr = null;

			attr = trn.Structure.GetAttribute(attributeName);

			if (attr == null)
			{
				return false;
			}

			attr.Properties.Set(propertyName, value);

			return true;
		}
	}
	#endregion
	#endregion
}
