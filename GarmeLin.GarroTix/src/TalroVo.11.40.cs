/*
 * Rewrites entity-manager tab XML elements during a pattern import. It turns their update and
 * delete actions into a modes element and marks each tab as either a general tab or a
 * parallel-transaction tab. ConvertTabularNode does the work, editing the tab element in place and
 * queuing the tab's old web component in obsoleteObjects. For a general tab it also collects
 * auto-link entries into _autoLinkTransactionAttribute, with ConvertParametersNodeToString
 * building the link argument text. SetPropertyInTransactionAttribute separately sets one property
 * on a named attribute of a transaction structure.
 */
using System;
using System.Xml;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Common;
using Artech.Common.Framework;
using Artech.Common.Classes;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Collections;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using LanviRa.Utils;
using Artech.Udm.Framework.References;
using Artech.Architecture.Language.Services;
using Artech.Udm.Framework.Model;
using GarmeLin.K2B.Common.Utilities;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.References;

namespace GarmeLin.GarroTix
{
	class TalroVo: PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab is converted as the general tab and false when it becomes a
		/// parallel-transaction tab. When hasGeneralTab is true, the general branch is skipped even
		/// for a tab on the main transaction.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// The useTransaction attribute, set to NotInDisplay, is added only when transaction
			// attributes are not used in the tabular view. Otherwise the element gets no such
			// attribute.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}
			// The original name is copied into description before later steps overwrite name with
			// <default> or an H-prefixed component name. The element must already have a
			// description attribute.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].GetTextValueOrEmpty();
			string paralelTrnName = GetTabTransactionName(entityManagerTab);
			XmlElement modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesElement == null)
			{
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			bool updateReferenced = false;
			bool deleteReferenced = false;
			string updateCondition = "";
			string deleteCondition = "";
			// An update or delete action with no gxobject becomes the built-in mode, compared
			// case-insensitively; if several match, the last one's condition wins. Actions that do
			// name a gxobject are renamed UserUpdate or UserDelete and stay ordinary actions.
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].GetTextValueOrEmpty().ToLower() == "update")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].GetTextValueOrEmpty()))
					{
						updateReferenced = true;
						updateCondition = actionNode.Attributes["condition"].GetTextValueOrEmpty();
						this.ConvertRelatedGxObject((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserUpdate";
					}
				}
				else if (actionNode.Attributes["name"].GetTextValueOrEmpty().ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].GetTextValueOrEmpty()))
					{
						deleteReferenced = true;
						deleteCondition = actionNode.Attributes["condition"].GetTextValueOrEmpty();
						this.ConvertRelatedGxObject((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserDelete";
					}
				}
			}
			// Appending replaces any Update or Delete attribute already on a reused modes element.
			// Both start empty and are set to False only when no built-in action was found.
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));
			if (!updateReferenced)
			{
				modesElement.Attributes["Update"].Value = "False";
			}
			if (!deleteReferenced)
			{
				modesElement.Attributes["Delete"].Value = "False";
			}
			// A condition is copied only when non-empty. For example, an update action with
			// condition &Status = 1 yields UpdateCondition set to &Status = 1.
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
			// Appending a modes element that is already a child moves it to the end instead of
			// duplicating it.
			entityManagerTab.AppendChild(modesElement);
			// The old web component is queued as obsolete before the branch, so both the general
			// and the parallel paths record it.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].GetTextValueOrEmpty())));

			// A tab becomes general when it names no transaction, or names the main transaction,
			// and no general tab has been flagged yet.
			if ((paralelTrnName == "" || paralelTrnName == mainTransactionName) && !hasGeneralTab)
			{
				// Only the tab matching the general-tab component in the old settings gets
				// <default>. Any other tab gets H plus its component name.
				if (GetGeneralTabWebComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].GetTextValueOrEmpty())
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].GetTextValueOrEmpty();
				}
				foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					string attributeName = attributeNode.Attributes["attribute"].GetTextValueOrEmpty();
					XmlNode linkNode = attributeNode.SelectSingleNode("link");
					if (linkNode != null)
					{
						string wpName = linkNode.Attributes["webpanel"].GetTextValueOrEmpty();
						if (wpName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wpName, attributeName));
						}
						else
						{
							// The link target is looked up under its converted name with an H
							// prefix. Each failure, either a missing web panel or a missing
							// attribute, logs an error and adds no entry.
							WebPanel wp = WebPanel.Get(currentModel, new QualifiedName("H" + GetConvertedWebPanelName(wpName)));
							if (wp == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wpName, attributeName));
							}
							else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
							}
							else
							{
								this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, new KBObjectReference(wp.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
							}
						}
					}
					// An autolink of false is recorded separately from any link, so one attribute
					// can add two entries. Attributes absent from the model are skipped without
					// logging.
					if (attributeNode.Attributes["autolink"].GetTextValueOrEmpty().ToLower() == "false")
					{
						if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) != null)
						{
							this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, "False"));
						}
					}
				}
				// Every action on the general tab, including the update and delete actions handled
				// above, is limited to display mode. An empty condition becomes the display test,
				// and &Flag becomes &Flag and (&Mode = K2BTrnMode.Display).
				foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["condition"].GetTextValueOrEmpty()))
					{
						actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						XmlAttribute conditionAttribute = actionNode.Attributes["condition"];
						conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
					}
				}
				this.SetTabType(entityManagerTab, "general");
				return true;
			}

			// Reaching here with an empty name means hasGeneralTab was true. The tab then uses the
			// main transaction as its parallel transaction.
			if (paralelTrnName == string.Empty)
			{
				paralelTrnName = mainTransactionName;
			}
			// A tab whose component matches the name derived from the main and parallel
			// transactions gets <default>. Any other tab gets H plus its component name.
			string newWpName = GetParallelTabWebComponentName(mainTransactionName, paralelTrnName);
			if (entityManagerTab.Attributes["wcname"].GetTextValueOrEmpty() == newWpName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].GetTextValueOrEmpty();
			}
			SetRelatedTransactionInTab(entityManagerTab, paralelTrnName);
			this.SetTabType(entityManagerTab, "paralelTransaction");
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Arguments with empty text are dropped and the rest are joined with a comma and a
			// space. For example, &Id, an empty argument and &Name give "&Id, &Name".
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			return string.Join(", ", (from XmlNode node in xmlNodeList
			where !string.IsNullOrEmpty(node.InnerText)
			select node.InnerText).ToArray<string>());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Jalnora.Genexus.Common.Objects.Transaction trn, string attributeName, string propertyName, object value)
		{
			// When the structure has no attribute with that name, nothing is changed and false is
			// returned.
			TransactionAttribute transactionAttribute = trn.Structure.GetAttribute(attributeName);
			if (transactionAttribute != null)
			{
				transactionAttribute.Properties.Set(propertyName, value);
				return true;
			}
			return false;
		}
	}
}
