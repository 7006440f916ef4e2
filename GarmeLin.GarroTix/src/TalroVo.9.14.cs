/*
 * Rewrites one XML tab element of a pattern instance in place and appends a modes element built
 * from its update and delete actions. A tab with no transaction, or with the main one, becomes the
 * general tab when none exists yet; it queues autolink entries for its attributes and limits its
 * actions to display mode. Any other tab becomes a parallel-transaction tab bound to its
 * transaction's KB name. Shared class state is read and filled here: mainTransactionName,
 * currentModel, oldSettingsFile, obsoleteObjects and _autoLinkTransactionAttribute.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows.Forms;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Strings;
using Artech.Common.Helpers.Structure.XmlSerializableData;
using Artech.Common.Helpers;
using Artech.Common;
using Artech.Architecture.Common.Objects;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;

using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Artech.Common.Framework.Folders;
using GarmeLin.WorkWithDevices.Custom;
using Artech.Common.Helpers.IO.Win32;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.UI.Framework.Services;
using Artech.LanviRa.Utils;
using Artech.Architecture.Language.Services;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Framework.Reorg;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when the tab becomes the general tab, and false when it becomes a
		/// parallel-transaction tab. Passing hasGeneralTab as true keeps a second tab from taking
		/// the general role.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public  bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab) {
			string levelTransactionName;
			XmlElement _modes;
			bool hasUpdate, hasDelete;
			string levelGeneratedTransactionConditions, levelGeneratedTransactionUpdateConditions;
			XmlAttribute useTransaction;
			string webPanelPropertiesValue;
			Jalnora.Genexus.Common.Objects.WebPanel _wtmp;
			string levelWebComponentName;

			if (!useTransactionInTabularAttributes)
			{
				// Tab attributes are not shown in the transaction display
				useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransaction);
			}

			// The description is copied from the name here, before the name is rewritten further
			// down, so it keeps the tab's incoming name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			levelTransactionName = GetTabTransactionName(entityManagerTab);

			// Get modes element
			_modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			// A newly created modes element is detached until the AppendChild call below attaches
			// it. An existing one is moved by that call to the end of the tab's children.
			if (_modes == null)
			{
				_modes = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			hasUpdate = false;
			hasDelete = false;
			levelGeneratedTransactionUpdateConditions = "";
			levelGeneratedTransactionConditions = "";

			// Names are matched case-insensitively through ToLower. An update or delete action
			// with a gxobject is renamed UserUpdate or UserDelete. One without it marks the mode
			// as generated and hands the action to ConvertModesNode. With several matching
			// actions, the last condition seen wins.
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				if (action.Attributes["name"].Value.ToLower() == "update")
				{
					if (!string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						action.Attributes["name"].Value = "UserUpdate";
					}
					else
					{
						hasUpdate = true;
						levelGeneratedTransactionUpdateConditions = action.Attributes["condition"].Value;
						ConvertModesNode(this, (XmlElement)action);
					}
				}
				if (action.Attributes["name"].Value.ToLower() == "delete")
				{
					if (!string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						action.Attributes["name"].Value = "UserDelete";
					}
					else
					{
						hasDelete = true;
						levelGeneratedTransactionConditions = action.Attributes["condition"].Value;
						ConvertModesNode(this, (XmlElement)action);
					}
				}
			}

			// Appending an attribute whose name already exists replaces the old one, so an
			// existing Update or Delete value is reset to empty. Only a missing mode then gets
			// "False", and an enabled mode keeps the empty value.
			_modes.Attributes.Append(_modes.OwnerDocument.CreateAttribute("Update"));
			_modes.Attributes.Append(_modes.OwnerDocument.CreateAttribute("Delete"));

			if (!hasUpdate)
			{
				_modes.Attributes["Update"].Value = "False";
			}
			if (!hasDelete)
			{
				_modes.Attributes["Delete"].Value = "False";
			}

			// Conditions are written only when non-empty. For example, an update action with
			// condition "&Status = 1" yields UpdateCondition="&Status = 1".
			if (levelGeneratedTransactionUpdateConditions != "")
			{
				_modes.Attributes.Append(_modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				_modes.Attributes["UpdateCondition"].Value = levelGeneratedTransactionUpdateConditions;
			}
			if (levelGeneratedTransactionConditions != "")
			{
				_modes.Attributes.Append(_modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				_modes.Attributes["DeleteCondition"].Value = levelGeneratedTransactionConditions;
			}

			entityManagerTab.AppendChild(_modes);

			// The web panel named by wcname is queued as obsolete before the branch, so this
			// happens for both kinds of tab.
			obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// The tab is named "<default>" when its wcname equals the web component the old
			// settings give for the main transaction. Otherwise it gets "H" plus the wcname, so
			// "CustomerGeneral" becomes "HCustomerGeneral".
			if ((levelTransactionName == "" || levelTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				// Make General Tab from Transaction Level Attributes.
				if (oldSettingsFile.GetWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = string.Concat("H", entityManagerTab.Attributes["wcname"].Value);
				}

				foreach (XmlNode _attribute in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					// A link is queued only when the web panel is named, exists in the model under
					// the "H" prefix, and the attribute exists. Each failed check logs an error on
					// the instance and skips the link.
					string _entityAttributeName = _attribute.Attributes["attribute"].Value;
					XmlNode _link = _attribute.SelectSingleNode("link");
					if (_link != null)
					{
						webPanelPropertiesValue = _link.Attributes["webpanel"] == null ? null : _link.Attributes["webpanel"].Value;
						if (webPanelPropertiesValue == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelPropertiesValue, _entityAttributeName));
						}
						else
						{
							// The panel is looked up by "H" plus its KB name, the same prefix
							// given to converted tab names.
							_wtmp = Jalnora.Genexus.Common.Objects.WebPanel.Get(currentModel, new QualifiedName(string.Concat("H", GetWebPanelNameInKB(webPanelPropertiesValue))));
							if (_wtmp == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelPropertiesValue, _entityAttributeName));
							}
							else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, _entityAttributeName) == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", _entityAttributeName));
							}
							else
							{
								// Add transaction attribute link to the web panel
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute
								(
									Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, _entityAttributeName).Name,
									new KBObjectReference(_wtmp.Key),
									ConvertParametersNodeToString(_link.SelectNodes("arguments/argument"))
								));
							}
						}
					}

					// autolink="false" queues a "False" entry so the attribute is not linked
					// automatically. This happens only when the attribute exists in the model.
					if (_attribute.Attributes["autolink"].Value.ToLower() == "false" && Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, _entityAttributeName) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute
						(
							Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, _entityAttributeName).Name,
							"False"
						));
					}
				}

				// Actions are only available in display mode.
				foreach (XmlNode _action in entityManagerTab.SelectNodes("actions/action"))
				{
					// The display-mode test is joined with "and". For example, "&Total > 0"
					// becomes "&Total > 0 and (&Mode = K2BTrnMode.Display)", and an empty
					// condition becomes the bare test.
					if (!string.IsNullOrEmpty(_action.Attributes["condition"].Value))
					{
						_action.Attributes["condition"].Value = string.Concat(_action.Attributes["condition"].Value, " and (&Mode = K2BTrnMode.Display)");
					}
					else
					{
						_action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
				}

				SetTabType(entityManagerTab, "general");
				return true;
			}

			// This point is reached when the tab names another transaction, or when a general tab
			// already exists. An empty name then falls back to the main transaction.
			if (levelTransactionName == string.Empty)
			{
				levelTransactionName = mainTransactionName;
			}

			// The default web component name is the main and level transaction names joined. With
			// main "Customer" and level "Address", a wcname of "CustomerAddress" makes the tab
			// "<default>".
			levelWebComponentName = string.Concat(mainTransactionName, levelTransactionName);
			if (entityManagerTab.Attributes["wcname"].Value == levelWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = string.Concat("H", entityManagerTab.Attributes["wcname"].Value);
			}

			// Mapping to the KB name happens after levelWebComponentName is built, so the
			// comparison above uses the unmapped name.
			levelTransactionName = GetTransactionNameInKB(levelTransactionName);
			SetRelatedTransactionInTab(entityManagerTab, levelTransactionName);
			SetTabType(entityManagerTab, "paralelTransaction");
			return false;
		}

		/// <summary>
		/// Joins the inner text of each element's name child with ", ". Arguments named
		/// "&amp;CustomerId" and "&amp;Mode" give "&amp;CustomerId, &amp;Mode". Non-element nodes
		/// are skipped, and an empty list gives an empty string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(System.Xml.XmlNodeList xmlNodeList) {
			return xmlNodeList.Count == 0 ? string.Empty : string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(_node => _node as  XmlElement != null).Select(_node => ((XmlElement)(_node)).SelectSingleNode("name").InnerText).ToArray() as string[] );
		}

		/// <summary>
		/// Looks up the attribute by name in the transaction and sets the property through SetValue
		/// on its serializable properties, then returns true. Returns false and changes nothing
		/// when the transaction has no such attribute.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Jalnora.Genexus.Common.Objects.Transaction trn, string attributeName, string propertyName, object value) {
			var _attribute = (TransactionAttribute)trn.Attributes.Get(attributeName);

			if (_attribute != null)
			{
				SetValue(_attribute.SerializableProperties, propertyName, value);
				return true;
			}
			else return false;
		}
	}
}
