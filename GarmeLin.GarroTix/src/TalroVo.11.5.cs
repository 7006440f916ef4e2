/*
 * Rewrites one tab element of an XML settings document in place. It first turns plain update and
 * delete actions into a modes element and records the tab's web component as obsolete. It then
 * classifies the tab either as the general tab of the main transaction or as a tab bound to a
 * parallel transaction. ConvertTabularNode drives this using inherited state it does not declare
 * (currentModel, mainTransactionName, oldSettingsFile, obsoleteObjects,
 * _autoLinkTransactionAttribute). ConvertParametersNodeToString builds the argument text stored in
 * auto-link records, and SetPropertyInTransactionAttribute writes a single property on a named
 * transaction attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Package;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;


namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(System.Xml.XmlElement levelElement, System.Xml.XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string newTabTransactionName = string.Empty;
			XmlElement modesElement;
			bool hasUpdateAction = false;
			bool hasDeleteAction = false;
			string updateCondition;
			string deleteCondition;
			System.Collections.IEnumerator iter;

			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}
			// The description must be copied before the name is overwritten below with "<default>"
			// or an "H"-prefixed name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			newTabTransactionName = this.GetTabTransactionName(entityManagerTab);

			// An existing modes element is reused; AppendChild at the end moves it rather than
			// duplicating it.
			modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesElement == null)
			{
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			updateCondition = "";
			deleteCondition = "";

			// Standard update and delete actions become modes
			iter = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
			while (iter.MoveNext())
			{
				XmlNode node = (XmlNode)iter.Current;
				// An action with an empty gxobject is the standard one: its condition moves to
				// modes. One that calls an object is renamed UserUpdate, so the delete check below
				// no longer matches it. If several standard actions exist, the last condition
				// wins.
				if (node.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
					{
						hasUpdateAction = true;
						updateCondition = node.Attributes["condition"].Value;
						this.NormalizeActionNode((XmlElement)node);
					}
					else
					{
						node.Attributes["name"].Value = "UserUpdate";
					}
				}
				if (node.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
					{
						hasDeleteAction = true;
						deleteCondition = node.Attributes["condition"].Value;
						this.NormalizeActionNode((XmlElement)node);
					}
					else
					{
						node.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			// Both attributes are always added; they are set to "False" only when no standard
			// action of that kind was found.
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdateAction)
			{
				modesElement.Attributes["Update"].Value = "False";
			}
			if (!hasDeleteAction)
			{
				modesElement.Attributes["Delete"].Value = "False";
			}
			// Conditions are written only when non-empty, so a standard action without a condition
			// adds no condition attribute.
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

			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// The general-tab branch applies when the tab names no transaction, or names the main
			// one, and no general tab has been converted yet.
			if ((newTabTransactionName == "" || newTabTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				if (GetGeneralTabWebComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					// For example, wcname "Tab1" gives the name "HTab1".
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				iter = entityManagerTab.SelectNodes("attributes/attribute").GetEnumerator();
				while (iter.MoveNext())
				{
					System.Xml.XmlNode attributeRefNode = (System.Xml.XmlNode)iter.Current;
					string attributeName = attributeRefNode.Attributes["attribute"].Value;

					// Link failures are only logged and the loop continues; a resolved link adds
					// an auto-link record with the attribute, the "H"-prefixed web panel and the
					// argument string.
					XmlNode linkNode = attributeRefNode.SelectSingleNode("link");
					if (linkNode != null)
					{
						string webPanelName = linkNode.Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
						}
						else
						{
							WebPanel wp = WebPanel.Get(currentModel, new QualifiedName("H" + this.ConvertObjectName(webPanelName)));
							if (wp == null)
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
									this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(linkedAttribute.Name, new KBObjectReference(wp.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
								}
							}
						}
					}

					// autolink="false" is recorded only for attributes that exist in the model;
					// missing ones are skipped silently.
					if (attributeRefNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute autoLinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
						if (autoLinkAttribute != null)
						{
							this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(autoLinkAttribute.Name, "False"));
						}
					}
				}

				// Remaining actions are only available in display mode
				iter = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
				while (iter.MoveNext())
				{
					XmlNode node = (XmlNode)iter.Current;
					XmlAttribute conditionAttribute = node.Attributes["condition"];
					if (string.IsNullOrEmpty(conditionAttribute.Value))
					{
						// An empty condition becomes the display test alone; "&X > 0" becomes "&X
						// > 0 and (&Mode = K2BTrnMode.Display)".
						conditionAttribute.Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
					}
				}

				this.SetTabType(entityManagerTab, "general");
				return true;
			}

			// A tab naming no transaction is treated as belonging to the main transaction.
			if (newTabTransactionName == string.Empty)
			{
				newTabTransactionName = (string)mainTransactionName;
			}

			string tabWebComponentName = GetTabWebComponentName(mainTransactionName, newTabTransactionName);
			// The same naming rule as the general tab, but compared against the web component
			// derived from the main and tab transaction names.
			if (entityManagerTab.Attributes["wcname"].Value == tabWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}

			// The name is resolved against the KB before it is stored as the tab's related
			// transaction.
			newTabTransactionName = GetTransactionNameInKB(newTabTransactionName);
			SetRelatedTransactionInTab(entityManagerTab, newTabTransactionName);
			this.SetTabType(entityManagerTab, "paralelTransaction");
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// An empty list gives an empty string. A list whose arguments are all filtered out
			// also yields an empty string from Join.
			if (xmlNodeList.Count == 0)
			{
				return String.Empty;
			}
			// Arguments whose ismediate equals "True" (any case) are dropped. Each remaining
			// argument becomes "attribute type rule", joined by ", ", e.g. two arguments give "A
			// t1 r1, B t2 r2".
			return String.Join(", ", xmlNodeList.Cast<XmlNode>().Where(argument => !argument.GetValue("ismediate").EqualsIgnoreCase("True")).Select(parameter => parameter.GetValue("attribute") + " " + GetParameterType(parameter) + " " + ParameterTypeToRule(parameter.GetValue("parameter"))));
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{				
			TransactionAttribute trnAtt = (TransactionAttribute)trn.Attributes.
						GetAttribute(attributeName);
			// False means the attribute is not in the transaction's structure and nothing was
			// changed.
			if (trnAtt == null)
			{
				return false;
			}

			trnAtt.Properties.SetPropertyValue(propertyName, value);
			return true;
		}
	}

}
