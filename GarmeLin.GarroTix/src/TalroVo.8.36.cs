/*
 * Converts one tab element from an old settings XML into entity-manager form by editing the
 * element in place. ConvertTabularNode turns the tab's built-in update and delete actions into a
 * modes element and records the tab's old web component as obsolete. It then renames the tab and
 * takes one of two paths: it returns false after converting the tab as a parallel-transaction tab,
 * or it returns true after recording attribute links and autolink flags, limiting actions to
 * display mode and converting the tab as the general tab. It reads and fills inherited state such
 * as currentModel, mainTransactionName, obsoleteObjects and _autoLinkTransactionAttribute.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Preconditions;
using GarmeLin.K2B.Common.ExtensionMethods;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Artech.Common.Generic;
using Artech.Packages.Patterns.CommonDomain;
using Artech.Common.Framework.Commands;
using System.Windows.Forms;
using Artech.Packages.Patterns.Custom;
using GarmeLin.WorkWithDevices;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Preconditions;
using Artech.Genexus.Common;
using static Jalnora.Packages.Patterns.CommonDomain.ConstNodePatternRule;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Helper that adds tab conversion to the base import helper, whose fields and conversion
	/// methods it relies on.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			XmlElement modes;
			bool anyUpdateIncluded, anyDeleteIncluded;
			string updateCondition;
			string deleteCondition;
			XmlAttribute useT;
			IEnumerator nodeEnum;
			string webPanel;
			WebPanel linkWebPanel;
			string entityManagerTabTrnName;

			// When tabular attributes do not use the transaction, the tab is marked with
			// useTransaction="NotInDisplay".
			if (!useTransactionInTabularAttributes)
			{
				useT = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useT.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useT);
			}
			// The description takes the tab's current name here, before the renaming further down
			// can replace that name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			entityManagerTabTrnName = GetTabTransactionName(entityManagerTab);
			modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			// Creates modes when it is missing, so the attribute appends below always have an
			// element to write to.
			if (modes == null)
			{
				modes = (XmlElement)entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.CreateElement("modes"));
			}
			anyUpdateIncluded = false;
			anyDeleteIncluded = false;
			updateCondition = "";
			deleteCondition = "";
			nodeEnum = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
			try
			{
				while (nodeEnum.MoveNext())
				{
					XmlNode action = (XmlNode)nodeEnum.Current;
					// An update action with an empty gxobject is the built-in mode, and its
					// condition is kept; if several match, the last condition wins. An action with
					// a gxobject is renamed UserUpdate and stays an ordinary user action.
					if (action.Attributes["name"].Value.ToLower() == "update")
					{
						if (String.IsNullOrEmpty(action.Attributes["gxobject"].Value))
						{
							anyUpdateIncluded = true;
							updateCondition = action.Attributes["condition"].Value;
							AddActionAndParameters((XmlElement)action);
						}
						else
						{
							action.Attributes["name"].Value = "UserUpdate";
						}
					}
					if (action.Attributes["name"].Value.ToLower() == "delete")
					{
						if (String.IsNullOrEmpty(action.Attributes["gxobject"].Value))
						{
							anyDeleteIncluded = true;
							deleteCondition = action.Attributes["condition"].Value;
							AddActionAndParameters((XmlElement)action);
						}
						else
						{
							action.Attributes["name"].Value = "UserDelete";
						}
					}
				}
			}
			finally { var disposable = nodeEnum as IDisposable; if (disposable != null) disposable.Dispose(); }
			// Both mode attributes start empty and are set to "False" only when no built-in action
			// of that kind was found.
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));

			if (!anyUpdateIncluded)
			{
				modes.Attributes["Update"].Value = "False";
			}
			if (!anyDeleteIncluded)
			{
				modes.Attributes["Delete"].Value = "False";
			}
			// Condition attributes are written only when a built-in action carried a non-empty
			// condition.
			if (updateCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				modes.Attributes["UpdateCondition"].Value = updateCondition;
			}
			if (deleteCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				modes.Attributes["DeleteCondition"].Value = deleteCondition;
			}

			ConvertWebModesNode(entityManagerTab, modes);

			// The tab's old web component is recorded as obsolete on both paths below.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// A tab with no transaction, or with the main one, becomes the general tab unless one
			// already exists. It is named "<default>" when its wcname matches the general-tab
			// component in the old settings; otherwise it gets "H" plus the wcname, so "Orders"
			// becomes "HOrders".
			if ((entityManagerTabTrnName == "" || entityManagerTabTrnName == mainTransactionName) && !hasGeneralTab)
			{
				if (GetGeneralTabWebComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
			}
			else
			{
				// Here an empty transaction name means a general tab already exists, so the tab
				// falls back to the main transaction.
				if (entityManagerTabTrnName == string.Empty)
				{
					entityManagerTabTrnName = mainTransactionName;
				}
				webPanel = GetTabularWebComponentName(mainTransactionName, entityManagerTabTrnName);
				if (entityManagerTab.Attributes["wcname"].Value == webPanel)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				SetRelatedTransactionInTab(entityManagerTab, entityManagerTabTrnName);
				ConvertGeneralTab(entityManagerTab, "paralelTransaction");
				// False tells the caller that the tab was converted as a parallel transaction and
				// not as the general tab.
				return false;
			}

			nodeEnum = entityManagerTab.SelectNodes("attributes/attribute").GetEnumerator();
			try
			{
				while (nodeEnum.MoveNext())
				{
					XmlNode attribute = (XmlNode)nodeEnum.Current;
					XmlNode linkNode;
					string link;
					linkNode = attribute.SelectSingleNode("link");
					if (linkNode != null)
					{
						link = linkNode.Attributes["webpanel"].Value;
						if (link != null)
						{
							// The target panel is looked up under "H" plus its converted name, the
							// same prefix the tab renaming uses.
							linkWebPanel = (WebPanel)currentModel.GetObject(new QualifiedName("H" + ConvertObjectName(link)));
							if (linkWebPanel == null)
							{
								LogInstanceError(entityManagerTab, $"Link to web panel {link} not found. Add link to converted object in {attribute.Attributes["attribute"].Value} transaction attribute webpanelproperty");
							}
							else if (currentModel.Attributes.Get(attribute.Attributes["attribute"].Value) != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(currentModel.Attributes.Get(attribute.Attributes["attribute"].Value).Name,
									new KBObjectReference(linkWebPanel.Key),
									ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
							}
							else
							{
								LogInstanceError(entityManagerTab, $"Attribute {attribute.Attributes["attribute"].Value} referenced in 90 General Tab not found on KB");
							}
						}
						else
						{
							LogInstanceError(entityManagerTab, $"Link to web panel {link} not found. Add link to converted object in {attribute.Attributes["attribute"].Value} transaction attribute webpanelproperty");
						}
					}
					// An autolink="false" flag is stored as "False" only for attributes that exist
					// in the KB; unknown attributes are skipped without a log entry.
					if (attribute.Attributes["autolink"].Value.ToLower() == "false" && currentModel.Attributes.Get(attribute.Attributes["attribute"].Value) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(currentModel.Attributes.Get(attribute.Attributes["attribute"].Value).Name, "False"));
					}
				}
			}
			finally { var disposable = nodeEnum as IDisposable; if (disposable != null) disposable.Dispose(); }

			// Every action, including the built-in ones, is limited to display mode. For example,
			// "&X > 0" becomes "&X > 0 and (&Mode = K2BTrnMode.Display)", and an empty condition
			// becomes the mode test alone.
			nodeEnum = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
			try
			{
				while (nodeEnum.MoveNext())
				{
					var node = (XmlNode)nodeEnum.Current;
					XmlAttribute condition = node.Attributes["condition"];
					if (String.IsNullOrEmpty(condition.Value))
					{
						condition.Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						condition.Value = condition.Value + " and (&Mode = K2BTrnMode.Display)";
					}
				}
			}
			finally { var disposable = nodeEnum as IDisposable; if (disposable != null) disposable.Dispose(); }

			ConvertGeneralTab(entityManagerTab, "general");
			return true;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
				return string.Empty;

			// Joins only arguments of type "content". For example, the content values "&A" and
			// "&B" give "&A, &B".
			return string.Join(
				", ",
				xmlNodeList
					.Cast<XmlNode>()
					.Where(xmlNode => xmlNode.Attributes["type"].Value == "content")
					.Select(xmlNode => xmlNode.Attributes["value"].Value));
		}
		/// <summary>
		/// Returns false when the transaction has no attribute with that name; otherwise it assigns
		/// the property value and returns true.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute currentAtt;

			currentAtt = (TransactionAttribute)trn.Attributes.Get(attributeName);
			if (currentAtt == null)
				return false;

			currentAtt.Properties.Get(propertyName).Value = value;
			return true;
		}
	}
}
