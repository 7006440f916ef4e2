/*
 * Converts one tabular tab element of an entity-manager settings XML into its new form, inside a
 * PatternImportHelper subclass. ConvertTabularNode first folds the tab's plain update and delete
 * actions into a modes element and marks the tab's old web component as obsolete. It then takes
 * one of two paths. If the tab belongs to the main transaction and no general tab exists yet, it
 * becomes the general tab and collects attribute link settings in _autoLinkTransactionAttribute.
 * Otherwise it is tied to its related transaction. The returned bool lets the caller pass
 * hasGeneralTab on later tabs.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Funcion para convertir los Nodos tipo Tabular
		/// </summary>
		/// <param name="hasGeneralTab">Si la transaccion posee Tab general ya convertida</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// The useTransaction attribute is added only when the flag is false; with the flag
			// true the tab gets none here.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute attribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				attribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(attribute);
			}

			// The description must copy the original name before the name is overwritten below
			// with <default> or an H-prefixed name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string relatedTrnName = GetTabTransactionName(entityManagerTab);

			// Se determina donde deben agregarse la condiciones de UpdateCondition y DeleteCondition
			XmlElement xmlElementModes = entityManagerTab.SelectSingleNode("modes") as XmlElement;
			// A missing modes element is created here and attached to the tab only after the
			// actions loop.
			if (xmlElementModes == null)
				xmlElementModes = entityManagerTab.OwnerDocument.CreateElement("modes");

			bool convertUpdate = false;
			bool convertDelete = false;
			string useInUpdate = "";
			string useInDelete = "";

			// Update and delete actions with an empty gxobject are standard modes: their condition
			// is kept and the node removed. Those with a gxobject become UserUpdate or UserDelete
			// custom actions. The name match ignores case, and other actions are left untouched.
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				switch (action.Attributes["name"].Value.ToLower())
				{
					case "update":
						if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
						{
							convertUpdate = true;
							useInUpdate = action.Attributes["condition"].Value;
							RemoveActionNode((XmlElement)action);
						}
						else
						{
							action.Attributes["name"].Value = "UserUpdate";
						}
						break;
					case "delete":
						if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
						{
							convertDelete = true;
							useInDelete = action.Attributes["condition"].Value;
							RemoveActionNode((XmlElement)action);
						}
						else
						{
							action.Attributes["name"].Value = "UserDelete";
						}
						break;
				}
			}

			// Both attributes are always added empty and set to False only when no plain action
			// was found; a tab with only a plain delete action ends with Update="False" and Delete
			// empty.
			xmlElementModes.Attributes.Append(xmlElementModes.OwnerDocument.CreateAttribute("Update"));
			xmlElementModes.Attributes.Append(xmlElementModes.OwnerDocument.CreateAttribute("Delete"));

			if (!convertUpdate)
				xmlElementModes.Attributes["Update"].Value = "False";

			if (!convertDelete)
				xmlElementModes.Attributes["Delete"].Value = "False";

			// A condition attribute is written only when the removed action's condition was
			// nonempty.
			if (useInUpdate != "")
			{
				xmlElementModes.Attributes.Append(xmlElementModes.OwnerDocument.CreateAttribute("UpdateCondition"));
				xmlElementModes.Attributes["UpdateCondition"].Value = useInUpdate;
			}

			if (useInDelete != "")
			{
				xmlElementModes.Attributes.Append(xmlElementModes.OwnerDocument.CreateAttribute("DeleteCondition"));
				xmlElementModes.Attributes["DeleteCondition"].Value = useInDelete;
			}

			entityManagerTab.AppendChild(xmlElementModes);

			// The old web component is recorded as obsolete on both paths.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			if ((relatedTrnName == "" || relatedTrnName == mainTransactionName) && !hasGeneralTab)
			{
				// Matching the general web panel from the old settings makes this the default tab;
				// otherwise wcname Customer gives the name HCustomer.
				if (GetGeneralWebPanelName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

				foreach (XmlNode tabAttributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					string attributeName = tabAttributeNode.Attributes["attribute"].Value;
					XmlNode linkNode = tabAttributeNode.SelectSingleNode("link");

					// The link target is the converted panel named "H" plus GenerateNewName of the
					// old name. An autolink entry is recorded only when that panel and the
					// attribute both exist in the model; otherwise an error is logged against the
					// tab.
					if (linkNode != null)
					{
						string webPanelName = linkNode.Attributes["webpanel"] == null ? null : linkNode.Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
						}
						else
						{
							WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GenerateNewName(webPanelName)));
							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
							}
							else if (Attribute.Get(currentModel, attributeName) != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(currentModel, attributeName).Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
							}
							else
							{
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
							}
						}
					}

					// Transaction Attribute Link Cases
					if (tabAttributeNode.Attributes["autolink"].Value.ToLower() == "false" && Attribute.Get(currentModel, attributeName) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(currentModel, attributeName).Name, "False"));
					}
				}

				// Remaining actions are limited to display mode: an empty condition becomes "&Mode
				// = K2BTrnMode.Display", and "&X > 0" becomes "&X > 0 and (&Mode =
				// K2BTrnMode.Display)".
				foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
				{
					if (string.IsNullOrEmpty(action.Attributes["condition"].Value))
						action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					else
						action.Attributes["condition"].Value = action.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
				}

				ProcessTabGeneralData(entityManagerTab, "general");

				return true;
			}

			// An empty related name reaches here only when a general tab already exists, and it
			// falls back to the main transaction.
			if (relatedTrnName == string.Empty)
				relatedTrnName = mainTransactionName;

			// This uses the same default-or-H naming rule, checked against the tab web panel for
			// this pair of transactions.
			string tabWebPanelName = GetTabWebPanelName(mainTransactionName, relatedTrnName);
			if (entityManagerTab.Attributes["wcname"].Value == tabWebPanelName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			SetRelatedTransactionInTab(entityManagerTab, relatedTrnName);

			// Tabs from Parallel Trans
			ProcessTabGeneralData(entityManagerTab, "paralelTransaction");

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
				return string.Empty;

			// Only arguments whose text starts with & are kept, so &A, B, &C gives "&A, &C".
			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(parammeterNode => parammeterNode.InnerText[0] == '&').Select(parammeterNode => parammeterNode.InnerText));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute trnAttribute = (TransactionAttribute)trn.Attributes.Get(attributeName);

			// A missing attribute returns false and leaves the transaction unchanged; otherwise
			// the method returns true after setting the property.
			if (trnAttribute == null)
			{
				return false;
			}
			else
			{
				trnAttribute.Properties.SetPropertyValue(propertyName, value);
				return true;
			}
		}
	}
}
