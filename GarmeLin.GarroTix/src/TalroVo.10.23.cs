/*
 * Converts one entity-manager tab element of pattern XML into the newer tab form, editing the
 * element in place. ConvertTabularNode builds a modes element from the tab's built-in update and
 * delete actions and registers the tab's old web panel in obsoleteObjects. It then takes one of
 * two paths: a tab of the main transaction, when no general tab exists yet, becomes the general
 * tab and returns true; any other tab becomes a parallel-transaction tab and returns false. Both
 * paths use the shared fields currentModel and mainTransactionName, and the general-tab path also
 * adds entries to _autoLinkTransactionAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when this tab was turned into the general tab.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(System.Xml.XmlElement levelElement, System.Xml.XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			bool hasUpdate = false;
			bool hasDelete = false;
			string updateCondition = "";
			string deleteCondition = "";
			// Only tabs that do not use the transaction in their tabular attributes get
			// useTransaction="NotInDisplay".
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransaction);
			}
			// The description is copied now because the name is overwritten later on both paths.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string transactionName = GetTabTransactionName(entityManagerTab);
			XmlElement modesElement = (XmlElement)entityManagerTab["modes"];
			// An existing modes element is reused; a new one is only attached by the AppendChild
			// further down.
			if (modesElement == null)
			{
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			System.Collections.IEnumerator actionsEnum = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
			try
			{
				while (actionsEnum.MoveNext())
				{
					XmlNode action = (XmlNode)actionsEnum.Current;
					// Names are compared in lower case and only update and delete are handled. An
					// empty gxobject marks a built-in action, whose condition is kept and which is
					// converted. An action with a gxobject is renamed to UserUpdate or UserDelete
					// instead. If several built-in actions match, the last condition wins.
					switch (action.Attributes["name"].Value.ToLower())
					{
						case "update":
							{
								if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
								{
									hasUpdate = true;
									updateCondition = action.Attributes["condition"].Value;
									ConvertActionElement((XmlElement)action);
								}
								else
								{
									action.Attributes["name"].Value = "UserUpdate";
								}
								break;
							}
						case "delete":
							{
								if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
								{
									hasDelete = true;
									deleteCondition = action.Attributes["condition"].Value;
									ConvertActionElement((XmlElement)action);
								}
								else
								{
									action.Attributes["name"].Value = "UserDelete";
								}
								break;
							}
					}
				}
			}
			finally
			{
				var enum0 = actionsEnum as IDisposable;
				if (enum0 != null)
				{
					enum0.Dispose();
				}
			}
			// Append replaces an attribute of the same name, so a reused modes element holds a
			// single Update and Delete. These stay empty unless set to False below.
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdate)
			{
				modesElement.Attributes["Update"].Value = "False";
			}
			if (!hasDelete)
			{
				modesElement.Attributes["Delete"].Value = "False";
			}
			// Condition attributes are written only when a condition was found.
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
			entityManagerTab.AppendChild(modesElement);
			// The old web panel is marked obsolete whichever path is taken afterwards.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// The general-tab path applies when the tab has no transaction name or names the main
			// transaction, and no general tab has been converted yet.
			if ((string.Empty == transactionName || transactionName == mainTransactionName) && !hasGeneralTab)
			{
				// A tab whose wcname matches the configured general name becomes "<default>".
				// Otherwise it is renamed with an H prefix, so wcname Foo gives HFoo.
				if (entityManagerTab.Attributes["wcname"].Value == GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName))
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				System.Collections.IEnumerator attribEnum = entityManagerTab.SelectNodes("attributes/attribute").GetEnumerator();
				try
				{
					while (attribEnum.MoveNext())
					{
						XmlNode attribute = (XmlNode)attribEnum.Current;
						string webPanelName;
						// A linked web panel is looked up under "H" plus its converted name. The
						// autolink entry, with its arguments, is added only when both that panel
						// and the named attribute exist; otherwise an error is logged.
						if (attribute["link"] != null)
						{
							webPanelName = attribute["link"].Attributes["webpanel"].Value;
							if (webPanelName != null)
							{
								WebPanel wp = (WebPanel)currentModel.Get(new QualifiedName("H" + GetNewKBName(webPanelName)));
								if (wp == null)
								{
									LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attribute.Attributes["attribute"].Value));
								}
								else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value) != null)
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value).Name, new KBObjectReference(wp.Key), ConvertParametersNodeToString(attribute["link"].SelectNodes("arguments/argument"))));
								}
								else
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in {1} General Tab not found on KB", attribute.Attributes["attribute"].Value, 90));
								}
							}
							else
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attribute.Attributes["attribute"].Value));
							}
						}
						// An attribute with autolink false gets its own entry, also only if the
						// attribute exists.
						if (attribute.Attributes["autolink"].Value.ToLower() == "false" && Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value) != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value).Name, "False"));
						}
					}
				}
				finally
				{
					var enum2 = attribEnum as IDisposable;
					if (enum2 != null)
					{
						enum2.Dispose();
					}
				}
				actionsEnum = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
				try
				{
					while (actionsEnum.MoveNext())
					{
						XmlNode action = (XmlNode)actionsEnum.Current;
						// Every action is limited to display mode. An empty condition becomes
						// "&Mode = K2BTrnMode.Display", and a condition X becomes "X and (&Mode =
						// K2BTrnMode.Display)".
						if (string.IsNullOrEmpty(action.Attributes["condition"].Value))
						{
							action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
						}
						else
						{
							action.Attributes["condition"].Value = action.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
						}
					}
				}
				finally
				{
					var enum1 = actionsEnum as IDisposable;
					if (enum1 != null)
					{
						enum1.Dispose();
					}
				}

				ConvertSchemaActionsForGeneralTab(entityManagerTab, "general");
				return true;
			}

			// An empty transaction name only reaches this point when a general tab already exists;
			// it falls back to the main transaction.
			if (string.Empty == transactionName)
			{
				transactionName = mainTransactionName;
			}
			// For example, main Customer and tab transaction Invoice give CustomerInvoice. A
			// wcname equal to that makes the tab "<default>".
			string tabWebComponentName = mainTransactionName + transactionName;
			if (entityManagerTab.Attributes["wcname"].Value == tabWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			SetRelatedTransactionInTab(entityManagerTab, transactionName);
			ConvertSchemaActionsForGeneralTab(entityManagerTab, "paralelTransaction");
			return false;
		}

		/// <summary>
		/// Joins argument texts with ", " and drops any text containing a dot. For example, &amp;A,
		/// Trn.B and &amp;C give "&amp;A, &amp;C"; an empty list gives an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
				return string.Empty;
			else
				return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(
						x => x.InnerText.IndexOf(".") == -1
					).Select(x => x.InnerText));
		}

		/// <summary>
		/// Returns false without changes when the transaction has no attribute of that name.
		/// Otherwise it sets the property on the attribute's web panel properties and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute attribute = (TransactionAttribute)trn.Attributes.Get(attributeName);
			if (attribute == null)
			{
				return false;
			}
			attribute.WebPanelProperties.SetPropertyValue(propertyName, value);
			return true;
		}
	}

}
