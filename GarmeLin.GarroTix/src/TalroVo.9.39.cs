/*
 * Rewrites one tab element from a pattern XML file into a new layout, then reports whether it
 * stays a tab of the main transaction. It relabels the tab and builds a modes element from its
 * update and delete actions. It queues the tab's old web component as obsolete, then takes one of
 * two branches. If the tab is tied to another transaction or a general tab exists, it is linked to
 * that transaction and false is returned. Otherwise it collects auto-link settings for its
 * attributes, limits its actions to display mode and returns true. The class fields currentModel,
 * mainTransactionName, oldSettingsFile, obsoleteObjects and _autoLinkTransactionAttribute are read
 * or filled here.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections;
	using System.Xml;
	using System.Linq;
	using System.Xml.XPath;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.Types;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common.Utils;
	using Artech.Packages.Patterns.Custom;
	using Artech.Udm.Framework;
	using Artech.Architecture.Common.Services;
	using CommonEntities = Artech.Architecture.Common.Entities;
	using Helpers = Artech.Architecture.Common.Helpers;
	using LanviRaCommon;
	using System.Windows.Forms;
	using Artech.Common;

			internal partial class TalroVo : PatternImportHelper
		{
	/// <summary>
	/// The tab element is changed in place, so callers see the new attributes and children after
	/// the call. Every action element is expected to carry name, gxobject and condition attributes,
	/// and every listed attribute node an autolink attribute.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]

			/// <summary>
			/// Converts the tabular nodes of the patterns xml file.
			/// </summary>
			/// <param name="levelElement">The levelElement containing the table node.</param>
			/// <returns>True if the tab is converted as a tab of the main transaction; otherwise, false.</returns>
			public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
			{
				string tabTransactionName;
				XmlElement modesElement;
				bool hasUpdateMode;
				bool hasDeleteMode;
				string updateCondition;
				string deleteCondition;

				#region General tab

				// When the flag is false, the tab is marked useTransaction="NotInDisplay".
				if (!useTransactionInTabularAttributes)
				{
					XmlAttribute useTransactionAttr = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
					useTransactionAttr.Value = "NotInDisplay";
					entityManagerTab.Attributes.Append(useTransactionAttr);
				}

				// The description must be copied before the name is overwritten further down with
				// either "<default>" or an "H"-prefixed name.
				entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

				tabTransactionName = GetTabTransactionName(entityManagerTab);

				#endregion

				#region Modes section
				// An existing modes element is reused; otherwise a new one is built and attached
				// by the AppendChild call below.
				modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
				if (modesElement == null)
				{
					modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
				}

				hasUpdateMode = false;
				hasDeleteMode = false;
				updateCondition = String.Empty;
				deleteCondition = String.Empty;

				// An update or delete action with an empty gxobject counts as a built-in mode and
				// keeps its condition. One naming a gxobject is renamed UserUpdate or UserDelete
				// instead. A renamed action no longer matches the delete test that follows. Names
				// are compared after ToLower, so "Update" and "UPDATE" both match.
				foreach (XmlNode modeElement in entityManagerTab.SelectNodes("actions/action"))
				{
					if (modeElement.Attributes["name"].Value.ToLower() == "update")
					{
						if (String.IsNullOrEmpty(modeElement.Attributes["gxobject"].Value))
						{
							hasUpdateMode = true;
							updateCondition = modeElement.Attributes["condition"].Value;
							ConvertUseTransactionAttributesToNewUserExitFunctionality((XmlElement)modeElement);
						}
						else
						{
							modeElement.Attributes["name"].Value = "UserUpdate";
						}
					}

					if (modeElement.Attributes["name"].Value.ToLower() == "delete")
					{
						if (String.IsNullOrEmpty(modeElement.Attributes["gxobject"].Value))
						{
							hasDeleteMode = true;
							deleteCondition = modeElement.Attributes["condition"].Value;
							ConvertUseTransactionAttributesToNewUserExitFunctionality((XmlElement)modeElement);
						}
						else
						{
							modeElement.Attributes["name"].Value = "UserDelete";
						}
					}
				}

				// Both attributes start empty and are set to "False" only when no built-in mode
				// was found.
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
				modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));

				if (!hasUpdateMode)
					modesElement.Attributes["Update"].Value = "False";

				if (!hasDeleteMode)
					modesElement.Attributes["Delete"].Value = "False";

				// Conditions are copied only when non-empty. If several update actions exist, the
				// last one's condition is kept.
				if (updateCondition != String.Empty)
				{
					modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("UpdateCondition"));
					modesElement.Attributes["UpdateCondition"].Value = updateCondition;
				}

				if (deleteCondition != String.Empty)
				{
					modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("DeleteCondition"));
					modesElement.Attributes["DeleteCondition"].Value = deleteCondition;
				}

				entityManagerTab.AppendChild(modesElement);
				#endregion

				// The old web component is queued as obsolete on both branches below.
				obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

				// Example: with main transaction "Customer" and tab transaction "Invoice", this
				// branch runs. With an empty tab transaction and hasGeneralTab true, it also runs,
				// and the tab is tied to "Customer".
				if (hasGeneralTab || (tabTransactionName != String.Empty && tabTransactionName != mainTransactionName))
				{
					if (tabTransactionName == string.Empty)
						tabTransactionName = mainTransactionName;

					string defaultWcName = GetTabWebComponentName(mainTransactionName, tabTransactionName);
					// When wcname equals the computed default name, the tab is named "<default>".
					// Otherwise it gets an "H" prefix, so wcname "CustomerTab" becomes
					// "HCustomerTab".
					if (entityManagerTab.Attributes["wcname"].Value == defaultWcName)
					{
						entityManagerTab.Attributes["name"].Value = "<default>";
					}
					else
					{
						entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
					}

					SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);
					ConvertParalelTransactionIfExists(entityManagerTab, "paralelTransaction");
					return false;
				}

				// For main-transaction tabs, the default test uses the web component name stored
				// under the main transaction's name in the old settings.
				if (oldSettingsFile.GetProperty<string>(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				#region AutoLinkTransactionAttribute for WebPanelProperty
				// A linked web panel is looked up under "H" plus its converted name. When both the
				// panel and the attribute exist in the model, an auto-link entry with the link's
				// arguments is recorded. Otherwise an instance error is logged.
				foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					XmlNode linkNode = attributeNode.SelectSingleNode("link");
					if (linkNode != null)
					{
						string webPanelName = linkNode.Attributes["webpanel"].Value;
						if (webPanelName != null)
						{
							WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetConvertedObjectName(webPanelName)));
							if (webPanel != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute linkedAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value);
								if (linkedAttribute != null)
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(linkedAttribute.Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
								}
								else
								{
									LogInstanceError(entityManagerTab, String.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
								}
							}
							else
							{
								LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
							}
						}
						else
						{
							LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
						}
					}

					// autolink="false" records an entry with the value "False" for that attribute,
					// when the attribute exists in the model.
					if (attributeNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute noLinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value);
						if (noLinkAttribute != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(noLinkAttribute.Name, "False"));
						}
					}
				}
				#endregion

				// Example: the condition "&X > 0" becomes "&X > 0 and (&Mode =
				// K2BTrnMode.Display)". An empty condition becomes the display-mode test alone.
				XmlNodeList conditionNodeList = entityManagerTab.SelectNodes("actions/action");
				foreach (XmlNode conditionNode in conditionNodeList)
				{
					//Add restriction of Tab exist only in Display Mode
					if (!String.IsNullOrEmpty(conditionNode.Attributes["condition"].Value))
						conditionNode.Attributes["condition"].Value = conditionNode.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
					else
						conditionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
				}

				ConvertParalelTransactionIfExists(entityManagerTab, "general");

				return true;
			}
			
			#region MethodHelpers
	/// <summary>
	/// Only nodes passing IsParameterNode are kept, each mapped through GetParameterValue and
	/// joined with ", ". Example: kept values A and B give "A, B"; an empty list gives an empty
	/// string.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]

			/// <summary>
			/// Converts the ParametersNode to String
			/// </summary>
			/// <param name="xmlNodeList">XML list of parameters</param>
			/// <returns>parameters separated by commas</returns>
			public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
			{
				var parametersNode = xmlNodeList.Count;
				if (parametersNode == 0)
					return String.Empty;

				return String.Join(", ", ((IEnumerable)xmlNodeList).Cast<XmlNode>().Where(IsParameterNode).Select(GetParameterValue));
			}

	[MethodImpl(MethodImplOptions.NoInlining)]

			/// <summary>
			/// Sets value for transaction's attribute
			/// </summary>
			/// <param name="trn">[in] Transaction object</param>
			/// <param name="attributeName">[in] Attribute's Name</param>
			/// <param name="propertyName">[in] Property's Name</param>
			/// <param name="value">[in] Property's value</param>
			/// <returns>True if the operation succed; False on failure</returns>
			public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
			{
				// The structure lookup is cast to TransactionAttribute. A null result means the
				// attribute is not in the transaction, and false is returned without changing
				// anything.
				TransactionAttribute trnAttribute = (TransactionAttribute)
						trn.Structure.GetAttribute(attributeName);

				if (null == trnAttribute)
					return false;

				// The property is set on the attribute object that the transaction attribute
				// refers to, not on the transaction-level entry itself.
				trnAttribute.Attribute.SetPropertyValue(propertyName, value);

				return true;
			}
			#endregion
		}
}
