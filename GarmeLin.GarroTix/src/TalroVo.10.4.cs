/*
 * Converts one tab node of an XML pattern instance into a tab for a new instance. Standard update
 * and delete actions become flags on a modes element, user-defined ones are renamed, and the tab's
 * web component is recorded as obsolete. ConvertTabularNode reads and fills state inherited from
 * PatternImportHelper (currentModel, mainTransactionName, oldSettingsFile, obsoleteObjects,
 * _autoLinkTransactionAttribute). It then takes one of two paths: a general tab of the main
 * transaction, whose attribute links are collected as auto-link entries, or a tab bound to another
 * transaction. The other two methods are helpers for building link argument lists and setting
 * transaction attribute properties.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab was handled as the main transaction's general tab, and false
		/// when it was bound to a related transaction.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string attValue;
			XmlElement modesElement;
			bool hasUpdateAction, hasDeleteAction;
			string updateTrnCondition;
			string deleteTrnCondition;
			XmlAttribute attrTrn;

			// Tabs whose attributes are not shown through the transaction get
			// useTransaction="NotInDisplay".
			if (!useTransactionInTabularAttributes)
			{
				attrTrn = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				attrTrn.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(attrTrn);
			}

			// The description copies the current name here because the name is overwritten further
			// down with "<default>" or an "H"-prefixed value.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			//Get transaction object of the tab
			attValue = GetTabTransactionName(entityManagerTab);

			// An existing modes element is reused; otherwise a new one is created, and the
			// AppendChild further down attaches it to the tab.
			modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesElement == null)
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");

			hasUpdateAction = false;
			hasDeleteAction = false;
			updateTrnCondition = "";
			deleteTrnCondition = "";

			//standard update and delete actions are converted to modes; user defined ones are renamed
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				// Matching ignores case. An action with an empty gxobject is a standard action,
				// while any other match is renamed so it no longer reads as "update" or "delete".
				if (action.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasUpdateAction = true;
						updateTrnCondition = action.Attributes["condition"].Value;
						ConvertStandardAction((XmlElement)action);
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
						hasDeleteAction = true;
						deleteTrnCondition = action.Attributes["condition"].Value;
						ConvertStandardAction((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			// Both attributes start with an empty value. They are set to "False" only when no
			// standard action was found, so a tab with a standard update keeps Update="".
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));

			if (!hasUpdateAction)
				modesElement.Attributes["Update"].Value = "False";

			if (!hasDeleteAction)
				modesElement.Attributes["Delete"].Value = "False";

			// If several standard update actions exist, the condition of the last one seen is
			// kept. An empty condition adds no attribute.
			if (updateTrnCondition != "")
			{
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesElement.Attributes["UpdateCondition"].Value = updateTrnCondition;
			}

			if (deleteTrnCondition != "")
			{
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesElement.Attributes["DeleteCondition"].Value = deleteTrnCondition;
			}

			entityManagerTab.AppendChild(modesElement);

			// The old web panel named by wcname is queued as obsolete on both paths.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			//tab of the main transaction without general tab
			if ((attValue == "" || attValue == mainTransactionName) && !hasGeneralTab)
			{
				// A tab matching the old general web component becomes "<default>". Any other is
				// renamed, e.g. wcname "WCOrders" becomes "HWCOrders".
				if (oldSettingsFile.GetGeneralWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

				foreach (XmlNode attribute in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					string attributeName = attribute.Attributes["attribute"].Value;
					XmlNode link = attribute.SelectSingleNode("link");
					if (link != null)
					{
						string webPanelName = link.Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
						}
						else
						{
							// The link target is looked up under the converted name, i.e. "H" plus
							// the base name of the old web panel.
							WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetWebPanelBaseName(webPanelName)));
							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
							}
							else
							{
								Jalnora.Genexus.Common.Objects.Attribute kbAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
								if (kbAttribute != null)
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(kbAttribute.Name, new KBObjectReference((EntityKey)webPanel.Key), ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
								else
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
							}
						}
					}

					// Attributes with autolink off get an auto-link entry with value "False",
					// provided the attribute exists in the KB.
					if (attribute.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute kbAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
						if (kbAttribute != null)
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(kbAttribute.Name, "False"));
					}
				}

				//actions of the tab are only shown in display mode
				foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
				{
					// Every action is restricted to display mode, e.g. condition "&Total > 0"
					// becomes "&Total > 0 and (&Mode = K2BTrnMode.Display)".
					XmlAttribute condition = action.Attributes["condition"];
					if (string.IsNullOrEmpty(condition.Value))
						condition.Value = "&Mode = K2BTrnMode.Display";
					else
						condition.Value = condition.Value + " and (&Mode = K2BTrnMode.Display)";
				}

				SetK2BTrnXmlProperty(entityManagerTab, "general");
				return true;
			}

			// An empty name here stands for the main transaction, so the web component name is
			// derived from it.
			if (attValue == string.Empty)
				attValue = mainTransactionName;

			string tabWebComponentName = GetTabWebComponentName(mainTransactionName, attValue);
			if (entityManagerTab.Attributes["wcname"].Value == tabWebComponentName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			//Get the trn in the KB
			attValue = GetTransactionNameInKB(attValue);

			// The tab is bound to the transaction name resolved in the KB and marked as a parallel
			// transaction.
			SetRelatedTransactionInTab(entityManagerTab, attValue);
			SetK2BTrnXmlProperty(entityManagerTab, "paralelTransaction");
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			// Arguments whose attribute contains "MODE" (case-sensitive) are dropped. For example,
			// "CustomerId", "TRNMODE" and "OrderId" give "CustomerId, OrderId".
			return string.Join(", ", (from XmlNode node in xmlNodeList where !node.Attributes["attribute"].Value.Contains("MODE") select node.Attributes["attribute"].Value).ToArray());

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns false without setting anything when the structure has no attribute with that
			// name.
			TransactionAttribute attribute = (TransactionAttribute)trn.Structure.GetAttribute(attributeName);
			if (attribute == null)
				return false;

			attribute.Properties.SetPropertyValue(propertyName, value);

			return true;
		}
	}
}
