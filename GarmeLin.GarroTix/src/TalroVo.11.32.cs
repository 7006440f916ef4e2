/*
 * Converts entity-manager tab elements from an older pattern settings XML into the new tab layout,
 * and sets properties on transaction attributes. ConvertTabularNode rewrites one tab element in
 * place: it adjusts attributes, derives the Update and Delete modes from the tab's actions, and
 * records the tab's old web panel in obsoleteObjects. It then classifies the tab as the general
 * tab or as a parallel-transaction tab. For a general tab it adds link and autolink settings to
 * _autoLinkTransactionAttribute, using ConvertParametersNodeToString to turn link arguments into
 * text. It relies on class state such as currentModel, mainTransactionName and oldSettingsFile.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.Xml;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab is marked "general" and false when it is marked
		/// "paralelTransaction".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
        string name;
        XmlElement modes;
        bool hasUpdate;
        bool hasDelete;
        string updateCondition;
        string deleteCondition;
        XmlAttribute useTransaction;
        string linkWCName;
        WebPanel webPanel;
        string tabWebPanelName;

        if (!useTransactionInTabularAttributes)
        {
        // Removing and re-adding the attribute moves it to the end of the attribute collection,
        // and its value is then set to NotInDisplay.
        useTransaction = (XmlAttribute)entityManagerTab.Attributes.RemoveNamedItem("useTransaction");
        useTransaction.Value = "NotInDisplay";
        entityManagerTab.Attributes.SetNamedItem(useTransaction);
        }

        // The tab's description is overwritten with its original name here, before the name itself
        // is rewritten further down.
        entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
        name = GetTabTransactionName(entityManagerTab);

        modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
        if (modes == null)
        {
        entityManagerTab.Attributes.RemoveNamedItem("modes");
        }

        hasUpdate = false;
        hasDelete = false;
        updateCondition = "";
        deleteCondition = "";

        // Both name checks run for every action. An action renamed to UserUpdate no longer matches
        // "delete", and the same holds for UserDelete and "update".
        foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
        {
        if (actionNode.Attributes["name"].Value.ToLowerInvariant() == "update")
        {
        // Only an action with an empty gxobject turns on the built-in mode and supplies its
        // condition. An action that names its own object is renamed to UserUpdate or UserDelete
        // instead.
        if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
        {
        hasUpdate = true;
        updateCondition = actionNode.Attributes["condition"].Value;
        analyzeAttribute((XmlElement)actionNode);
        }
        else
        {
        actionNode.Attributes["name"].Value = "UserUpdate";
        }
        }

        if (actionNode.Attributes["name"].Value.ToLowerInvariant() == "delete")
        {
        if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
        {
        hasDelete = true;
        deleteCondition = actionNode.Attributes["condition"].Value;
        analyzeAttribute((XmlElement)actionNode);
        }
        else
        {
        actionNode.Attributes["name"].Value = "UserDelete";
        }
        }
        }

        // Remove-then-set moves Update and Delete to the end of the modes attributes before their
        // values are overwritten.
        modes.Attributes.SetNamedItem(modes.Attributes.RemoveNamedItem("Update"));
        modes.Attributes.SetNamedItem(modes.Attributes.RemoveNamedItem("Delete"));

        if (!hasUpdate)
        {
        modes.Attributes["Update"].Value = "False";
        }

        if (!hasDelete)
        {
        modes.Attributes["Delete"].Value = "False";
        }

        // An empty condition leaves the existing UpdateCondition untouched, and so does an update
        // action that keeps its own gxobject.
        if (updateCondition != "")
        {
        modes.Attributes.SetNamedItem(modes.Attributes.RemoveNamedItem("UpdateCondition"));
        modes.Attributes["UpdateCondition"].Value = updateCondition;
        }

        if (deleteCondition != "")
        {
        modes.Attributes.SetNamedItem(modes.Attributes.RemoveNamedItem("DeleteCondition"));
        modes.Attributes["DeleteCondition"].Value = deleteCondition;
        }

        // Appending a node that is already a child moves it, so modes becomes the last child of
        // the tab.
        entityManagerTab.AppendChild(modes);

        obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

        // The tab counts as the general tab only when it maps to no transaction or to the main
        // one, and no general tab has been seen yet.
        if ((name == "" || name == mainTransactionName) && !hasGeneralTab)
        {
        if (GetGeneralTabComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
        {
        entityManagerTab.Attributes["name"].Value = "<default>";
        }
        else
        {
        // If wcname is "Foo", the tab is renamed "HFoo". It is named "<default>" only when its web
        // panel is the old general tab component.
        entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
        }

        foreach (XmlNode nAttrib in entityManagerTab.SelectNodes("attributes/attribute"))
        {
        if (nAttrib.SelectSingleNode("link") != null)
        {
        linkWCName = nAttrib.SelectSingleNode("link").Attributes["webpanel"].Value;

        if (linkWCName != null)
        {
        // The link target is looked up under the "H"-prefixed normalized name, which is the same
        // prefix used when tabs are renamed.
        webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetNormalizedKBObjectName(linkWCName)));

        if (webPanel == null)
        {
        LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkWCName, nAttrib.Attributes["attribute"].Value));
        }
        else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, nAttrib.Attributes["attribute"].Value) != null)
        {
        // Records the KB attribute name, the found web panel and its input parameters, so the link
        // can later be set on the transaction attribute.
        _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, nAttrib.Attributes["attribute"].Value).Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(nAttrib.SelectSingleNode("link").SelectNodes("arguments/argument"))));
        }
        else
        {
        LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", nAttrib.Attributes["attribute"].Value));
        }
        }
        else
        {
        LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkWCName, nAttrib.Attributes["attribute"].Value));
        }
        }

        // An explicit autolink="false" is recorded only for attributes that exist in the KB. Other
        // attributes are skipped silently.
        if (nAttrib.Attributes["autolink"].Value.ToLowerInvariant() == "false")
        {
        if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, nAttrib.Attributes["attribute"].Value) != null)
        {
        _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, nAttrib.Attributes["attribute"].Value).Name, "False"));
        }
        }
        }

        // Every action is restricted to display mode. For example, "&X > 0" becomes "&X > 0 and
        // (&Mode = K2BTrnMode.Display)", and an empty condition becomes the display check alone.
        foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
        {
        if (!string.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
        {
        actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
        }
        else
        {
        actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
        }
        }

        SetTabType(entityManagerTab, "general");
        return true;
        }

        // A tab with no transaction name falls back to the main transaction. This happens only
        // when a general tab already exists.
        if (name == string.Empty)
        {
        name = mainTransactionName;
        }

        tabWebPanelName = GetTabComponentName(mainTransactionName, name);

        // The tab is named "<default>" when its web panel matches the component name computed for
        // this transaction, and "H" plus wcname otherwise.
        if (entityManagerTab.Attributes["wcname"].Value == tabWebPanelName)
        {
        entityManagerTab.Attributes["name"].Value = "<default>";
        }
        else
        {
        entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
        }

        SetRelatedTransactionInTab(entityManagerTab, name);
        SetTabType(entityManagerTab, "paralelTransaction");

        return false;

        }
		/// <summary>
		/// Returns "" for an empty list. Otherwise it joins the parameter values of the arguments
		/// whose type is "input", separated by ", ".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
        if (xmlNodeList.Count == 0)
        {
        return string.Empty;
        }

        // For arguments (input p1, output p2, input p3) the result is "p1, p3". Arguments with no
        // type are dropped, and a missing parameter joins as an empty entry.
        return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => node.Attributes["type"]?.Value == "input").Select(node => node.Attributes["parameter"]?.Value));

        }
		/// <summary>
		/// Returns false and changes nothing when the transaction has no attribute with that name.
		/// Otherwise it sets the property and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
        TransactionAttribute a;

        a = (TransactionAttribute)trn.Attributes.Get(attributeName);
        if (a == null)
        {
        return false;
        }
            a.Properties.SetPropertyValue(propertyName, value);
            return true;

        }
	}
}
