/*
 * Rewrites one tab element of an older pattern settings XML into the newer layout during pattern
 * import, and records side effects in state shared across the partial class. ConvertTabularNode
 * adjusts the tab's attributes, folds plain update and delete actions into a modes element, and
 * queues the tab's old web component as obsolete. It then branches: a non-general tab is renamed
 * and tied to its related transaction, while the general tab also queues link and autolink
 * settings for transaction attributes and limits every remaining action to display mode.
 * ConvertParametersNodeToString builds the argument text for those links, and
 * SetPropertyInTransactionAttribute sets one property on a root-level transaction attribute.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

// ReSharper disable once CheckNamespace
namespace GarmeLin.GarroTix
{
	internal partial class TalroVo:PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// Only when the caller reports the transaction is not used in tabular attributes does
			// the tab get useTransaction="NotInDisplay"; otherwise the attribute stays absent.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionInTabular = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionInTabular.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionInTabular);
			}

			// The description must be copied before this point's name value is replaced further
			// down with "<default>" or "H" plus wcname.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string trnForWorkWith = GetTabTransactionName(entityManagerTab);

			// An existing modes child is reused; a new one stays detached until AppendChild below,
			// which also moves a reused one to the last position.
			XmlElement modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");

			if (modesElement == null)
			{
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			bool hasUpdate = false;
			bool hasDelete = false;
			string updateCondition = "";
			string deleteCondition = "";

			// Update or delete actions without a gxobject are removed and their conditions kept
			// for the modes element; those with a gxobject are renamed UserUpdate or UserDelete.
			IEnumerator actions = entityManagerTab.SelectNodes("actions/action").GetEnumerator();

			try
			{
				while (actions.MoveNext())
				{
					XmlNode action = (XmlNode)actions.Current;

					if (action.Attributes["name"].Value.ToLower() == "update")
					{
						if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
						{
							hasUpdate = true;
							updateCondition = action.Attributes["condition"].Value;
							RemoveNodeFromParent((XmlElement)action);
						}
						else
						{
							action.Attributes["name"].Value = "UserUpdate";
						}
					}

					// A separate check, not else: an action already renamed to UserUpdate no
					// longer matches "delete".
					if (action.Attributes["name"].Value.ToLower() == "delete")
					{
						if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
						{
							hasDelete = true;
							deleteCondition = action.Attributes["condition"].Value;
							RemoveNodeFromParent((XmlElement)action);
						}
						else
						{
							action.Attributes["name"].Value = "UserDelete";
						}
					}
				}
			}
			finally
			{
				IDisposable D1 = actions as IDisposable;
				if (D1 != null) D1.Dispose();
			}

			// Both attributes are appended empty, replacing any of the same name on a reused modes
			// element, and set to "False" only when no matching action was found.
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
			modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));

			if (!hasUpdate)
				modesElement.Attributes["Update"].Value = "False";

			if (!hasDelete)
				modesElement.Attributes["Delete"].Value = "False";

			// A found action with an empty condition leaves no condition attribute.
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

			// Runs for both kinds of tab, keyed by the tab's wcname.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// Example: an empty tab transaction with hasGeneralTab false makes this the general
			// tab; with hasGeneralTab true the same tab is handled as a normal tab on the main
			// transaction.
			bool isGeneralTab = (trnForWorkWith == "" || trnForWorkWith == mainTransactionName) && !hasGeneralTab;

			if (!isGeneralTab)
			{
				if (trnForWorkWith == string.Empty)
					trnForWorkWith = mainTransactionName;

				// Example: main "Customer" and tab transaction "Invoice" give "CustomerInvoice"; a
				// tab whose wcname equals it is named "<default>", any other becomes "H" plus
				// wcname.
				string defaultWebComponentName = mainTransactionName + trnForWorkWith;

				if (entityManagerTab.Attributes["wcname"].Value == defaultWebComponentName)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				SetRelatedTransactionInTab(entityManagerTab, trnForWorkWith);
				RemoveAttribute(entityManagerTab, "paralelTransaction");

				// False tells the caller a non-general tab was converted; true at the end marks
				// the general tab.
				return false;
			}

			// For the general tab the default name comes from the old settings file rather than
			// the name concatenation.
			if (oldSettingsFile.GetGeneralWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}

			// For each linked attribute the target panel is looked up as "H" plus its converted
			// name; a missing panel or KB attribute is logged against the tab and skipped.
			IEnumerator attributes = entityManagerTab.SelectNodes("attributes/attribute").GetEnumerator();

			try
			{
				while (attributes.MoveNext())
				{
					XmlNode attrib = (XmlNode)attributes.Current;
					XmlNode link = attrib.SelectSingleNode("link");

					if (link != null)
					{
						string webPanelName = link.Attributes["webpanel"].Value;
						WebPanel webPanel = null;

						if (webPanelName != null)
						{
							webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetConvertedObjectName(webPanelName)));
						}

						if (webPanel == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attrib.Attributes["attribute"].Value));
						}
						else if (Attribute.Get(currentModel, attrib.Attributes["attribute"].Value) != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(
								Attribute.Get(currentModel, attrib.Attributes["attribute"].Value).Name,
								new KBObjectReference(webPanel.Key),
								ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
						}
						else
						{
							LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attrib.Attributes["attribute"].Value));
						}
					}

					// Independent of any link, autolink "false" queues a second entry that
					// disables autolink; attributes absent from the KB are skipped without a log.
					if (attrib.Attributes["autolink"].Value.ToLower() == "false" && Attribute.Get(currentModel, attrib.Attributes["attribute"].Value) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(currentModel, attrib.Attributes["attribute"].Value).Name, "False"));
					}
				}
			}
			finally
			{
				IDisposable D1 = attributes as IDisposable;
				if (D1 != null) D1.Dispose();
			}

			// Queried again after the first pass removed plain update and delete actions. Example:
			// condition "&A > 0" becomes "&A > 0 and (&Mode = K2BTrnMode.Display)".
			actions = entityManagerTab.SelectNodes("actions/action").GetEnumerator();

			try
			{
				while (actions.MoveNext())
				{
					XmlNode action = (XmlNode)actions.Current;
					XmlAttribute conditionAttribute = action.Attributes["condition"];

					if (string.IsNullOrEmpty(conditionAttribute.Value))
					{
						conditionAttribute.Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
					}
				}
			}
			finally
			{
				IDisposable D1 = actions as IDisposable;
				if (D1 != null) D1.Dispose();
			}

			RemoveAttribute(entityManagerTab, "general");

			return true;
		}


        [MethodImpl(MethodImplOptions.NoInlining)] 
	    public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{

			// Only elements named argument count, each contributing its first attribute's value;
			// two arguments with values "&Id" and "&Name" give "&Id, &Name".
			if (xmlNodeList.Count == 0)
				return string.Empty;

			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(x => x is XmlElement && x.Attributes != null && ((XmlElement) x).Name == "argument").Select(
					x => x.Attributes[0].Value
				));
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Only the root level of the structure is searched; false reports that no property was
			// set.
			TransactionAttribute trnAttribute = trn.Structure.Root.GetAttribute(attributeName);

			if (trnAttribute == null)
			{
				return false;
			}

			trnAttribute.Properties.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
