/*
 * Rewrites one tab element of an entity manager XML description in place during a pattern import,
 * and gives a helper to set a property on a transaction attribute. ConvertTabularNode turns the
 * tab's update and delete actions into a modes element and adds a WebPanel key named by wcname to
 * base.obsoleteObjects. It then makes the tab either the general tab, returning true, or a
 * parallel-transaction tab, returning false. For the general tab it adds link and autolink entries
 * to the shared base._autoLinkTransactionAttribute list, using ConvertParametersNodeToString for
 * link arguments.
 */
#region Using clauses

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.UI.Base;
using Artech.Packages.Patterns.UI.Import;
using Artech.Udm.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using Artech.Genexus.Common.Entities;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Common.Objects.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using LanviRa.ModelMerge;
using K2BCommon;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Props;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelBuilderDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils.UI;
using Artech.Common.Helpers.XML;
using LanviRa.Utils;
using LanviRa.Utils.UI.Wizards;
using SELDAZO.Packages.Editors.UI.Utils;
using Artech.Common.Util.FileUtil;
using Artech.Common.Helpers.FileUtil;
using Artech.Architecture.Common.Helpers.IDEActions;
using Artech.GXplorer.Common;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.UI.Framework;
using Artech.Udm.Framework.References;

#endregion Using clauses

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Expects the tab to carry description, name and wcname attributes, and every action to
		/// carry name, gxobject and condition; a missing one throws NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string text = null;
			XmlElement xmlElement = null;
			bool isUpdateModeDefined = false;
			bool isDeleteModeDefined = false;
			string updateCondition = string.Empty;
			string deleteCondition = string.Empty;
			// Only when tabular attributes do not use the transaction is
			// useTransaction="NotInDisplay" added to the tab.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute xmlAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				xmlAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(xmlAttribute);
			}
			// Copies name into description before name is overwritten with "<default>" or "H" plus
			// wcname further down.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			text = GetTabTransactionName(entityManagerTab);
			// An existing modes child is reused; a new one stays detached until AppendChild below.
			xmlElement = entityManagerTab["modes"];
			if (xmlElement == null)
			{
				xmlElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			IEnumerator enumerator = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode xmlNode = (XmlNode)enumerator.Current;
					// Update and delete actions with an empty gxobject become the built-in modes.
					// Those pointing at an object are renamed UserUpdate or UserDelete, so the
					// delete check below never matches a renamed update action. If several match,
					// the last condition read wins.
					if (xmlNode.Attributes["name"].Value.ToLower() == "update")
					{
						if (string.IsNullOrEmpty(xmlNode.Attributes["gxobject"].Value))
						{
							isUpdateModeDefined = true;
							updateCondition = xmlNode.Attributes["condition"].Value;
							this.ConvertActionsNodesWithDeleteName((XmlElement)xmlNode);
						}
						else
						{
							xmlNode.Attributes["name"].Value = "UserUpdate";
						}
					}
					if (xmlNode.Attributes["name"].Value.ToLower() == "delete")
					{
						if (string.IsNullOrEmpty(xmlNode.Attributes["gxobject"].Value))
						{
							isDeleteModeDefined = true;
							deleteCondition = xmlNode.Attributes["condition"].Value;
							this.ConvertActionsNodesWithDeleteName((XmlElement)xmlNode);
						}
						else
						{
							xmlNode.Attributes["name"].Value = "UserDelete";
						}
					}
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
			// Both attributes start empty; an empty value stands for a defined mode and "False"
			// marks one with no matching action.
			xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("Update"));
			xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("Delete"));
			if (!isUpdateModeDefined)
			{
				xmlElement.Attributes["Update"].Value = "False";
			}
			if (!isDeleteModeDefined)
			{
				xmlElement.Attributes["Delete"].Value = "False";
			}
			// A condition attribute is written only for a defined mode whose condition was not
			// empty.
			if (updateCondition != "")
			{
				xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("UpdateCondition"));
				xmlElement.Attributes["UpdateCondition"].Value = updateCondition;
			}
			if (deleteCondition != "")
			{
				xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("DeleteCondition"));
				xmlElement.Attributes["DeleteCondition"].Value = deleteCondition;
			}
			entityManagerTab.AppendChild(xmlElement);
			base.obsoleteObjects.Add(new KBObjectNameKey((KBModel)base.currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));
			// The general-tab branch runs when the tab's transaction is empty or the main one and
			// no general tab exists yet. For example, text "" with hasGeneralTab true skips it and
			// becomes a parallel tab on the main transaction.
			if ((text == "" || text == mainTransactionName) && !hasGeneralTab)
			{
				// The tab becomes "<default>" only when its wcname equals the default general web
				// component from the old settings file; otherwise wcname "X" gives the name "HX".
				if (GetDefaultGeneralTabWCName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				// Each attribute element must have an attribute named attribute. Links need a web
				// panel "H" plus the modulated name and the attribute present in the KB, or an
				// error is logged for the tab.
				foreach (XmlNode current in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (current["link"] != null)
					{
						string webPanelName = current["link"].Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							base.LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, current.Attributes["attribute"].Value));
						}
						else
						{
							WebPanel webPanel = WebPanel.Get(base.currentModel, new QualifiedName("H" + base.GetModulatedEntityName(webPanelName)));
							if (webPanel == null)
							{
								base.LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, current.Attributes["attribute"].Value));
							}
							else if (Jalnora.Genexus.Common.Objects.Attribute.Get(base.currentModel, current.Attributes["attribute"].Value) == null)
							{
								base.LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", current.Attributes["attribute"].Value));
							}
							else
							{
								// Registers the attribute's KB name, the web panel reference and
								// the argument string built from the link's arguments.
								base._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(base.currentModel, current.Attributes["attribute"].Value).Name, new KBObjectReference(webPanel.Key), this.ConvertParametersNodeToString(current["link"].SelectNodes("arguments/argument"))));
							}
						}
					}
					// Every attribute element needs an autolink attribute. A "false" value, in any
					// case, registers the KB attribute with "False".
					if (current.Attributes["autolink"].Value.ToLower() == "false" && Jalnora.Genexus.Common.Objects.Attribute.Get(base.currentModel, current.Attributes["attribute"].Value) != null)
					{
						base._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(base.currentModel, current.Attributes["attribute"].Value).Name, "False"));
					}
				}
				enumerator = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						XmlNode actionNode = (XmlNode)enumerator.Current;
						// Runs after the mode conditions were captured above, so modes keep the
						// unsuffixed condition. Example: "&A > 0" becomes "&A > 0 and (&Mode =
						// K2BTrnMode.Display)", and an empty condition becomes just the Display
						// test.
						if (string.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
						{
							actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
						}
						else
						{
							XmlAttribute conditionAttribute = actionNode.Attributes["condition"];
							conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
						}
					}
				}
				finally
				{
					IDisposable disposable2;
					if ((disposable2 = (enumerator as IDisposable)) != null)
					{
						disposable2.Dispose();
					}
				}
				this.SetTabType(entityManagerTab, "general");
				return true;
			}
			// Reached with an empty transaction only when a general tab already exists; the tab is
			// then treated as a parallel tab of the main transaction.
			if (text == string.Empty)
			{
				text = mainTransactionName;
			}
			string defaultWCName = GetDefaultTabWCName(mainTransactionName, text);
			if (entityManagerTab.Attributes["wcname"].Value == defaultWCName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			// The default wcname is computed from the name in the description, but the tab is
			// linked to the name looked up in the KB.
			text = this.GetTransactionNameInKB(text);
			base.SetRelatedTransactionInTab(entityManagerTab, text);
			this.SetTabType(entityManagerTab, "paralelTransaction");
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			// Keeps only argument nodes whose inner XML starts with "&" and joins what GetText
			// returns for them with ", ". For arguments &A, 5 and &B the 5 is dropped; if none
			// qualify, the join also gives an empty string.
			return string.Join(", ", Enumerable.Select(Enumerable.Where(xmlNodeList.Cast<XmlNode>(), (XmlNode n) => n.Name == "argument" && n.InnerXml.StartsWith("&")), (XmlNode node) => node.GetText()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns false without changes when the transaction has no attribute of that name, so
			// callers can tell a missing attribute from a set property.
			TransactionAttribute transactionAttribute = (TransactionAttribute)trn.Attributes.Get(attributeName);
			if (transactionAttribute == null)
			{
				return false;
			}
			transactionAttribute.Properties.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
