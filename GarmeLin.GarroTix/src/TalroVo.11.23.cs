/*
 * Converts one tab element of old pattern settings XML in place: it copies the name into the
 * description, builds a modes element with Update and Delete flags and conditions, and records the
 * tab's old web component in obsoleteObjects. ConvertTabularNode then takes one of two paths. A
 * tab bound to another transaction, or any tab when hasGeneralTab is set, is converted as
 * "paralelTransaction" and yields false. Other tabs get attribute link entries added to
 * _autoLinkTransactionAttribute and display-only action conditions, then are converted as
 * "general" and yield true. ConvertParametersNodeToString builds the argument text for those link
 * entries.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structures;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Control;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{

		#region esDesigner replaced methods

		/// <summary>
		/// The return value tells the caller which path ran: false for a parallel-transaction tab,
		/// true for a main-transaction tab.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			XmlAttribute useTransaction;
			// Only when transaction attributes are not used in the tabular view is
			// useTransaction="NotInDisplay" added to the tab.
			if (!useTransactionInTabularAttributes)
			{
				useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransaction);
			}
			// The description takes the original name here, before the name is rewritten to
			// "<default>" or "H" plus wcname further down.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string tabTransactionName = GetTabTransactionName(entityManagerTab);

			string updateConditionValue;
			string deleteConditionValue;
			bool hasUpdate;
			bool hasDelete;
			string trnNameWebPanel;
			// An existing modes element is reused; a new one is created otherwise. AppendChild
			// further down attaches a new one or moves an existing one to the end of the tab.
			XmlElement actions = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (actions == null)
			{
				actions = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			hasUpdate = false;
			hasDelete = false;
			updateConditionValue = "";
			deleteConditionValue = "";

			// Update and delete actions that name a gxobject become UserUpdate or UserDelete.
			// Those without one switch on the standard mode and keep their condition. If several
			// match, the last condition wins. Names are compared case-insensitively.
			foreach (XmlNode xmlNode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (xmlNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (!string.IsNullOrEmpty(xmlNode.Attributes["gxobject"].Value))
					{
						xmlNode.Attributes["name"].Value = "UserUpdate";
					}
					else
					{
						hasUpdate = true;
						updateConditionValue = xmlNode.Attributes["condition"].Value;
						ConvertActionNode((XmlElement)xmlNode);
					}
				}

				if (xmlNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (!string.IsNullOrEmpty(xmlNode.Attributes["gxobject"].Value))
					{
						xmlNode.Attributes["name"].Value = "UserDelete";
					}
					else
					{
						hasDelete = true;
						deleteConditionValue = xmlNode.Attributes["condition"].Value;
						ConvertActionNode((XmlElement)xmlNode);
					}
				}
			}

			// Appending an attribute whose name already exists replaces the old one, so both flags
			// start empty. Each is then set to "False" only when no standard action was found.
			actions.Attributes.Append(actions.OwnerDocument.CreateAttribute("Update"));
			actions.Attributes.Append(actions.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdate)
				actions.Attributes["Update"].Value = "False";
			if (!hasDelete)
				actions.Attributes["Delete"].Value = "False";
			// Condition attributes are written only when a non-empty condition was captured.
			if (updateConditionValue != "")
			{
				actions.Attributes.Append(actions.OwnerDocument.CreateAttribute("UpdateCondition"));
				actions.Attributes["UpdateCondition"].Value = updateConditionValue;
			}
			if (deleteConditionValue != "")
			{
				actions.Attributes.Append(actions.OwnerDocument.CreateAttribute("DeleteCondition"));
				actions.Attributes["DeleteCondition"].Value = deleteConditionValue;
			}
			entityManagerTab.AppendChild(actions);

			// The old web component named by wcname is recorded as obsolete on both paths.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// Example: main "Invoice" and tab transaction "Customer" take this branch. With an
			// empty tab transaction and hasGeneralTab true, "Invoice" is used as the related
			// transaction.
			if ((tabTransactionName != "" && tabTransactionName != mainTransactionName) || hasGeneralTab)
			{
				if (tabTransactionName == string.Empty)
					tabTransactionName = mainTransactionName;

				// If wcname matches the generated component name, the tab becomes "<default>";
				// otherwise wcname "ABC" becomes "HABC".
				if (entityManagerTab.Attributes["wcname"].Value == GetTabWebComponentName(mainTransactionName, tabTransactionName))
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

				ConvertGeneralNode(entityManagerTab, "paralelTransaction");
				return false;
			}

			// On the main-transaction path, the default tab is identified from the old settings
			// file instead.
			if (GetDefaultTabWebComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			// A link is recorded only when it names a webpanel, the web panel "H" plus that
			// transaction name exists, and the attribute has a model entry. Each failure logs an
			// error and records nothing for that link.
			XmlNodeList list = entityManagerTab.SelectNodes("attributes/attribute");
			foreach (XmlNode attributeNode in list)
			{
				WebPanel linkedWebPanel = null;
				if (attributeNode.SelectSingleNode("link") != null)
				{
					trnNameWebPanel = attributeNode.SelectSingleNode("link").Attributes["webpanel"] != null ? attributeNode.SelectSingleNode("link").Attributes["webpanel"].Value : null;

					if (trnNameWebPanel == null)
					{
						LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", trnNameWebPanel, attributeNode.Attributes["attribute"].Value));
					}
					else
					{
						linkedWebPanel = (Genexus.Common.Objects.WebPanel)currentModel.GetObject(new QualifiedName("H" + GetTransactionName(trnNameWebPanel)));

						if (linkedWebPanel == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", trnNameWebPanel, attributeNode.Attributes["attribute"].Value));
						}
						else if (currentModel.GetNameValueCollectionEntry(attributeNode.Attributes["attribute"].Value) == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
						}
						else
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute((string)(currentModel.GetNameValueCollectionEntry(attributeNode.Attributes["attribute"].Value).Clone()), new KBObjectReference(linkedWebPanel.Key), ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
						}
					}
				}

				// This check is independent of the link handling, so one attribute can add both a
				// link entry and a "False" autolink entry.
				if (attributeNode.Attributes["autolink"].Value.ToLower() == "false")
				{
					if (currentModel.GetNameValueCollectionEntry(attributeNode.Attributes["attribute"].Value) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute((string)(currentModel.GetNameValueCollectionEntry(attributeNode.Attributes["attribute"].Value).Clone()), "False"));
					}
				}
			}

			// Example: an empty condition becomes "&Mode = K2BTrnMode.Display", and "X" becomes "X
			// and (&Mode = K2BTrnMode.Display)". This also covers the update and delete actions
			// processed above.
			foreach (XmlNode conditionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (string.IsNullOrEmpty(conditionNode.Attributes["condition"].Value))
					conditionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
				else
					conditionNode.Attributes["condition"].Value = conditionNode.Attributes["condition"].Value + @" and (&Mode = K2BTrnMode.Display)";
			}
			ConvertGeneralNode(entityManagerTab, "general");

			return true;
		}

		/// <summary>
		/// Comment nodes are skipped and the inner texts are joined, so arguments "&amp;A" and
		/// "&amp;B" give "&amp;A, &amp;B". An empty list gives an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
				return string.Empty;
			else
				return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(x => x.NodeType != XmlNodeType.Comment).Select(x => x.InnerText));
		}

		/// <summary>
		/// Returns false, leaving trn unchanged, when trn has no attribute with that name.
		/// Otherwise it sets the property on the underlying attribute and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute thisAttribute;
			thisAttribute = (TransactionAttribute)trn.Attributes[attributeName];
			if (thisAttribute == null)
				return false;

			thisAttribute.Attribute.SetPropertyValue(propertyName, value);

			return true;
		}

		#endregion

	}

}
