/*
 * Converts one exported entity-manager tab element into the pattern's tab form, editing the XML in
 * place. ConvertTabularNode turns the tab's update and delete actions into a modes element and
 * records the tab's old web component as obsolete. It then takes one of two paths. A tab for the
 * main transaction, or with no transaction, becomes the general tab when no other general tab
 * exists; its attribute links become auto-link entries and its actions are limited to display
 * mode. Any other tab is bound to a related transaction. SetPropertyInTransactionAttribute sets
 * one property on a named transaction attribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.WorkWithDevices;
using Artech.Udm.Framework;


namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Returns true when the tab became the general tab and false when it was bound to a
		/// related transaction. It appends to obsoleteObjects and, on the general path, to
		/// _autoLinkTransactionAttribute. Example: with mainTransactionName "Customer" and a tab
		/// transaction name of "Invoice", relatedTransaction is "CustomerInvoice" and the result is
		/// false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string name;
			XmlElement modesNode;
			bool hasUpdate = false, hasDelete = false;
			string updateCondition, DeleteCondition;
			XmlAttribute tranAttibute;
			IEnumerator actionElements;
			string webpanelProperty;
			Jalnora.Genexus.Common.Objects.WebPanel webPanel;
			string relatedTransaction;
			// Append replaces any existing attribute with the same name, so the tab ends up with a
			// single useTransaction="NotInDisplay".
			if (!useTransactionInTabularAttributes)
			{
				tranAttibute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				tranAttibute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(tranAttibute);
			}
			// This copies the name before name is rewritten further down, so description keeps the
			// tab's original name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			name = GetTabTransactionName(entityManagerTab);
			// An existing modes element is reused. Because AppendChild later moves it to the end,
			// it is never duplicated.
			modesNode = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			updateCondition = "";
			DeleteCondition = "";

			actionElements = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
			try
			{
				while (actionElements.MoveNext())
				{
					XmlNode actionNode = (XmlNode)actionElements.Current;
					// An update action with its own gxobject is renamed UserUpdate. Only a
					// built-in update (empty gxobject) enables Update mode and supplies the
					// condition, and if there are several, the last one's condition wins. The
					// name, gxobject and condition attributes must exist, or the lookup throws.
					if (actionNode.Attributes["name"].Value.ToLower() == "update")
					{
						if (!string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
						{
							actionNode.Attributes["name"].Value = "UserUpdate";
						}
						else
						{
							hasUpdate = true;
							updateCondition = actionNode.Attributes["condition"].Value;
							ConvertEditorExportGeneralTabAction((XmlElement)actionNode);
						}
					}
					// Delete actions follow the same rule, with UserDelete as the renamed form.
					if (actionNode.Attributes["name"].Value.ToLower() == "delete")
					{
						if (!string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
						{
							actionNode.Attributes["name"].Value = "UserDelete";
						}
						else
						{
							hasDelete = true;
							DeleteCondition = actionNode.Attributes["condition"].Value;
							ConvertEditorExportGeneralTabAction((XmlElement)actionNode);
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = actionElements as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			// These fresh attributes replace any existing Update or Delete attributes. Each is
			// left empty when its mode is present and set to "False" when it is absent.
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Update"));
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdate)
			{
				modesNode.Attributes["Update"].Value = "False";
			}
			if (!hasDelete)
			{
				modesNode.Attributes["Delete"].Value = "False";
			}
			// A condition attribute is written only when the matching built-in action had a
			// non-empty condition.
			if (updateCondition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesNode.Attributes["UpdateCondition"].Value = updateCondition;
			}
			if (DeleteCondition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesNode.Attributes["DeleteCondition"].Value = DeleteCondition;
			}
			entityManagerTab.AppendChild(modesNode);

			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// This is the general-tab path, taken only when hasGeneralTab is false.
			if ((name == "" || name == mainTransactionName) && !hasGeneralTab)
			{
				// When the old settings map the main transaction to a different web component, the
				// tab is named "H" plus wcname, so wcname "CustGen" gives "HCustGen". Otherwise it
				// is named "<default>".
				if ((string)oldSettingsFile[mainTransactionName] != entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}

				actionElements = entityManagerTab.SelectNodes("attributes/attribute").GetEnumerator();
				try
				{
					while (actionElements.MoveNext())
					{
						XmlNode attributeNode = (XmlNode)actionElements.Current;

						// For a linked attribute, the target panel is "H" plus the
						// prefix-evaluated webpanel value. A missing link value, an unknown panel
						// or an unknown attribute each log an error and skip only this entry.
						if (attributeNode.SelectSingleNode("link") != null)
						{
							// Get the web panel
							webpanelProperty = attributeNode.SelectSingleNode("link").Attributes["webpanel"]?.Value;
							if (webpanelProperty == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webpanelProperty, attributeNode.Attributes["attribute"].Value));
							}
							else
							{
								webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + EvaluatePrefix(webpanelProperty)));
								if (webPanel == null)
								{
									LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webpanelProperty, attributeNode.Attributes["attribute"].Value));
								}
								else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value) == null)
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
								}
								else
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value).Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
								}
							}
						}

						// The autolink attribute must be present. An attribute can receive both a
						// link entry and a "False" entry.
						if (attributeNode.Attributes["autolink"].Value.ToLower() == "false")
						{
							if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value) != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value).Name, "False"));
							}
						}
					}
				}
				finally
				{
					IDisposable disposable = actionElements as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}

				// Every action is restricted to display mode. A condition of "&X > 0" becomes "&X
				// > 0 and (&Mode = K2BTrnMode.Display)", and an empty condition becomes the mode
				// test alone.
				actionElements = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
				try
				{
					while (actionElements.MoveNext())
					{
						XmlNode actionNode = (XmlNode)actionElements.Current;
						if (!string.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
						{
							actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
						}
						else
						{
							actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
						}
					}
				}
				finally
				{
					IDisposable disposable = actionElements as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}

				ConvertGeneralTabFilters(entityManagerTab, "general");
				return true;
			}

			// This is reached with an empty name only when a general tab already exists. Example:
			// main "Customer" with an empty name gives relatedTransaction "CustomerCustomer".
			if (name == string.Empty)
			{
				name = mainTransactionName;
			}
			relatedTransaction = mainTransactionName + name;
			// The tab keeps "<default>" only when its web component name equals main transaction
			// plus tab transaction name. Otherwise it is named "H" plus wcname.
			if (entityManagerTab.Attributes["wcname"].Value == relatedTransaction)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			SetRelatedTransactionInTab(entityManagerTab, name);
			ConvertGeneralTabFilters(entityManagerTab, "paralelTransaction");
			return false;
		}

		/// <summary>
		/// Builds a comma-separated argument list; an empty node list gives an empty string. Only
		/// arguments whose expression holds exactly one parameter are kept, and each parameter
		/// value is mapped through _parameters. Example: arguments with parameters "A", "B" plus a
		/// two-parameter argument yield the mappings of A and B joined as "x, y".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList?.Count == 0)
			{
				return String.Empty;
			}
			return string.Join(", ",
				xmlNodeList.Cast<XmlNode>()
				.Where(xn => xn.SelectNodes("expression/parameter")?.Count == 1)
				.Select(xn => _parameters[Utility.GetNodeValue(xn, "expression/parameter").ToString()]));

		}

		/// <summary>
		/// Returns false with no change when trn has no attribute named attributeName. Otherwise it
		/// assigns value to the given property and returns true.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Jalnora.Genexus.Common.Objects.Transaction trn, string attributeName, string propertyName, object value)
		{
			Jalnora.Genexus.Common.Parts.TransactionAttribute transactionAttribute = (Jalnora.Genexus.Common.Parts.TransactionAttribute)trn.Attributes[attributeName];
			if (transactionAttribute == null)
			{
				return false;
			}
			else
			{
				transactionAttribute.Properties[propertyName] = value;
			}
			return true;
		}
	}
}
