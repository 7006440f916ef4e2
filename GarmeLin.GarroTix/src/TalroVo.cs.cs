/*
 * Converts one tab element of an imported entity manager XML document into the new tab layout. It
 * first rewrites the tab's update and delete actions into a "modes" child and queues the tab's old
 * web component as an obsolete web panel. It then classifies the tab. A tab whose level
 * transaction is empty or the main transaction, when no general tab exists yet, becomes the
 * general tab: attribute links and autolink flags go into the auto-link list, and every action is
 * restricted to display mode. Any other tab is tied to its level transaction as a
 * "paralelTransaction" tab. Two smaller helpers join argument nodes into a parameter string and
 * set a property on a transaction attribute.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Linq;
	using System.Xml;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Packages.Patterns.Custom;
	using Artech.Udm.Framework;

	/// <summary>
	///     The K2B entity services import helper.
	/// </summary>
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Converts the tabular node.
		/// </summary>
		/// <param name="levelElement">The level element.</param>
		/// <param name="entityManagerTab">The entity manager tab.</param>
		/// <param name="useTransactionInTabularAttributes">if set to <c>true</c> [use transaction in tabular attributes].</param>
		/// <param name="hasGeneralTab">if set to <c>true</c> [has general tab].</param>
		/// <returns>True if the tab was converted as a general tab; otherwise false</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
            string levelTransactionName = string.Empty;
            XmlElement modes = null;
            bool existesInsert = false;
            bool existesDelete = false;
            string strUpdateCondition = string.Empty;
            string strDeleteCondition = string.Empty;
            XmlAttribute useTransactionAttribute;

            // The useTransaction="NotInDisplay" marker is added only when tabular attributes
            // should not use the transaction; otherwise the tab gets no such attribute.
            if (!useTransactionInTabularAttributes)
            {
                useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransactionAttribute.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransactionAttribute);
            }

            // The description is copied from the current name before both branches below overwrite
            // "name" with "<default>" or "H" plus wcname, so this step must stay ahead of them.
            entityManagerTab.SetAttribute("description", entityManagerTab.GetAttribute("name"));

            // levelTransactionName an empty string means Level Transaction is the web component embedded Transaction
            levelTransactionName = GetTabTransactionName(entityManagerTab);

            // Mode Update/Delete mapping
            modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            // An existing "modes" child is reused; otherwise a new detached element is created,
            // which is attached to the tab further down.
            if (modes == null)
            {
                modes = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            // An update or delete action with an empty gxobject is the built-in one: its condition
            // is kept for "modes" and the action is moved to the transaction level. One with a
            // gxobject is renamed "UserUpdate" or "UserDelete", so it no longer matches either
            // name check. If several built-in actions share a name, the last condition read wins.
            foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
            {
                if (node.Attributes["name"].Value.ToLower() == "update")
                {
                    if (string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
                    {
                        existesInsert = true;
                        strUpdateCondition = node.Attributes["condition"].Value;
                        SetActionInTransactionLevel((XmlElement)node);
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
                        existesDelete = true;
                        strDeleteCondition = node.Attributes["condition"].Value;
                        SetActionInTransactionLevel((XmlElement)node);
                    }
                    else
                    {
                        node.Attributes["name"].Value = "UserDelete";
                    }
                }
            }

            // Both mode attributes start out empty and are set to "False" only when no built-in
            // action of that kind was found. For example, with only a built-in update action, the
            // result is Update="" and Delete="False".
            modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
            modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));
            if (!existesInsert)
            {
                modes.Attributes["Update"].Value = "False";
            }

            if (!existesDelete)
            {
                modes.Attributes["Delete"].Value = "False";
            }

            // A condition attribute is added only when the captured condition is non-empty.
            if (strUpdateCondition != "")
            {
                modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
                modes.Attributes["UpdateCondition"].Value = strUpdateCondition;
            }

            if (strDeleteCondition != "")
            {
                modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
                modes.Attributes["DeleteCondition"].Value = strDeleteCondition;
            }

            // If "modes" was already a child of the tab, appending it again moves it to the last
            // child position instead of duplicating it.
            entityManagerTab.AppendChild(modes);

            // The tab's old web component is queued as obsolete on both the general and the
            // parallel path.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.GetAttribute("wcname"))));

            // Tab mapping
            if ((levelTransactionName == "" || levelTransactionName == mainTransactionName) && !hasGeneralTab)
            {
                // The general tab is named "<default>" when its wcname matches the value stored in
                // the old settings under the main transaction name. Otherwise it is named after
                // its web component, so wcname "TabX" gives "HTabX".
                if (oldSettingsFile.GetValue(mainTransactionName) == entityManagerTab.GetAttribute("wcname"))
                {
                    entityManagerTab.SetAttribute("name", "<default>");
                }
                else
                {
                    entityManagerTab.SetAttribute("name", "H" + entityManagerTab.GetAttribute("wcname"));
                }

                // For each attribute with a link, the target panel is looked up as "H" plus the
                // indexed identifier of the linked name. When both the panel and the attribute
                // exist in the model, an auto-link entry is recorded with the attribute name, the
                // panel reference and the argument string; otherwise an error is logged and the
                // loop continues.
                foreach (XmlNode node in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    XmlNode linkNode = node.SelectSingleNode("link");
                    if (linkNode != null)
                    {
                        string linkedWebPanelName = linkNode.Attributes["webpanel"].Value;
                        if (linkedWebPanelName == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkedWebPanelName, node.Attributes["attribute"].Value));
                        }
                        else
                        {
                            WebPanel linkedWebPanel = (WebPanel)currentModel.Objects.Get(new QualifiedName("H" + this.GetIndexedIdentifier(linkedWebPanelName)));

                            if (linkedWebPanel == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkedWebPanelName, node.Attributes["attribute"].Value));
                            }
                            else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes["attribute"].Value) != null)
                            {
                                _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes["attribute"].Value).Name, new KBObjectReference(linkedWebPanel.Key), this.ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
                            }
                            else
                            {
                                LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", node.Attributes["attribute"].Value));
                            }
                        }
                    }

                    // This check is independent of the link handling above. An autolink value of
                    // "false", in any letter case, records a "False" entry, so one attribute can
                    // end up with two entries.
                    if (node.Attributes["autolink"].Value.ToLower() == "false"
                        && Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes["attribute"].Value) != null)
                    {
                        _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes["attribute"].Value).Name, "False"));
                    }
                }

                // Every action on the general tab is limited to display mode. An empty condition
                // becomes "&Mode = K2BTrnMode.Display", and "&A > 0" becomes "&A > 0 and (&Mode =
                // K2BTrnMode.Display)".
                foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
                {
                    if (string.IsNullOrEmpty(node.Attributes["condition"].Value))
                    {
                        node.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                    }
                    else
                    {
                        node.Attributes["condition"].Value += " and (&Mode = K2BTrnMode.Display)";
                    }
                }

                // Returns true so the caller knows this tab became the general tab.
                SetTabType(entityManagerTab, "general");
                return true;
            }

            // A tab reaches this point when it has a non-main level transaction or when a general
            // tab already exists. An empty level name is treated as the main transaction here.
            if (levelTransactionName == string.Empty)
            {
                levelTransactionName = mainTransactionName;
            }

            // The expected web component name joins the main and level names. With main "Customer"
            // and level "Invoice", this gives "CustomerInvoice"; with an empty level, it gives
            // "CustomerCustomer".
            string tabWebComponentName = string.Concat(mainTransactionName, levelTransactionName);
            if (entityManagerTab.GetAttribute("wcname") == tabWebComponentName)
            {
                entityManagerTab.SetAttribute("name", "<default>");
            }
            else
            {
                entityManagerTab.SetAttribute("name", "H" + entityManagerTab.GetAttribute("wcname"));
            }

            // The tab is linked to its level transaction and marked as a parallel transaction tab,
            // and false is returned because it is not the general tab.
            SetRelatedTransactionInTab(entityManagerTab, levelTransactionName);
            SetTabType(entityManagerTab, "paralelTransaction");
            return false;
		}

		/// <summary>
		/// Converts the parameters node to string.
		/// </summary>
		/// <param name="xmlNodeList">The XML node list.</param>
		/// <returns>Parameters converted to string</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// An empty node list returns an empty string at once.
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}

			// Arguments that carry a "custom" attribute are skipped, and the inner text of the
			// rest is joined with ", ". For example, A, B (custom) and C give "A, C".
			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(parameter => parameter.Attributes["custom"] == null).Select(parameter => parameter.InnerText));
		}

		/// <summary>
		/// Sets the property in transaction attribute.
		/// </summary>
		/// <param name="trn">The Transaction.</param>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="value">The value.</param>
		/// <returns>True/False whether property set adequately</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// The attribute is looked up by name on the transaction. If it is missing, nothing
			// changes and false is returned; if it exists, the property is set and true is
			// returned.
			TransactionAttribute tAttribute = (TransactionAttribute)trn.Attributes.Get(attributeName);
			if (tAttribute != null)
			{
				tAttribute.Properties.SetPropertyValue(propertyName, value);
				return true;
			}

			return false;
		}
	}
}
