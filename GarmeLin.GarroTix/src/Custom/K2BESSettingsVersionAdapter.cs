/*
 * Upgrades a pattern's stored settings XML before it is read, running one migration step for each
 * settings version crossed between the stored and the target version. ConvertBeforeRead checks the
 * versions in ascending order and applies each matching step to the same XmlDocument, so later
 * steps see earlier edits. Most steps rewrite attributes under Config/Transaction,
 * Config/StandardActions, Config/Template or Config/Layout. The 10.84 step also turns custom
 * rules-layout web panels into layout objects, saves them, and prunes emptied rules nodes from the
 * XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Custom
{
	internal class K2BESSettingsVersionAdapter : PatternSettingsVersionAdapter
	{
		/// <summary>
		/// Cached 14.1 boundary; the other steps build their Version values inline.
		/// </summary>
		static readonly Version V14_1 = new Version(14, 1);

		protected override bool ConvertBeforeRead(PatternBaseData patternObj, XmlDocument document, Version fromVersion, Version toVersion)
		{
			bool changes = false;
			// A step runs only when the upgrade crosses its version: fromVersion is below it and
			// toVersion is at or above it. Version(11, 03) equals 11.3, so going from 10.85 to
			// 11.3 runs the 10.86, 11.0, 11.1 and 11.3 steps and skips 10.84, 10.85 and everything
			// from 11.4 on.
			if (fromVersion < new Version(10, 81) && toVersion >= new Version(10, 81))
				changes = InstanceConverterHelper.SetTabbedViewInAbstractEntityManagerLayout(document.SelectSingleNode("Config/Layout"), patternObj.Model, "EntityManagerLayoutFlat", "K2BTabbedViewForLayoutFlat");

			if (fromVersion < new Version(10, 82) && toVersion >= new Version(10, 82))
			{
				// The Insert caption is dropped only while it still equals "New". The image is
				// dropped only when its reference resolves to the K2BActionInsert object; other
				// values are kept.
				XmlNode insertNode = document.SelectSingleNode("Config/StandardActions/Insert");
				XmlAttribute captionAttribute = insertNode.Attributes["Caption"];
				if (captionAttribute != null && captionAttribute.Value == "New")
				{
					insertNode.Attributes.Remove(captionAttribute);
					changes = true;
				}

				XmlAttribute imageAttribute = insertNode.Attributes["Image"];
				if (imageAttribute != null)
				{
					KBObject imageObj = InstanceConverterHelper.ConvertReferenceToKBObject(imageAttribute.Value, patternObj.Model);
					if (imageObj != null && imageObj.Name == "K2BActionInsert")
					{
						insertNode.Attributes.Remove(imageAttribute);
					}
				}
			}
			
			bool changes10_84 = false;
			if (fromVersion < new Version(10, 84) && toVersion >= new Version(10, 84))
			{
				// Layout objects are created only for server knowledge bases. Any exception from
				// the check or the conversion is discarded, and the step is still reported as a
				// change.
				try
				{
					if (Context.GetIsServerKnowledgeBase(patternObj.Model))
						ConvertLayoutRulesToLayoutObjects(patternObj.Model, document);
				}
				catch (Exception)
				{
				}

				changes10_84 = true;
			}

			bool changes10_85 = false;
			if (fromVersion < new Version(10, 85) && toVersion >= new Version(10, 85))
			{
				CopyLayoutRulesForMasterDetail(document);
				changes10_85 = true;
			}

			bool changes10_86 = false;
			if (fromVersion < new Version(10, 86) && toVersion >= new Version(10, 86))
			{
				ConvertPagePropertyToNumber(patternObj.Model, document);
				changes10_86 = true;
			}

			bool changes11_00 = false;
			if (fromVersion < new Version(11, 00) && toVersion >= new Version(11, 00))
			{
				// From 11.0 on, each step's own return value decides whether it counts as a
				// change.
				changes11_00 = ConvertStandardActions(patternObj, document);				
			}

			bool changes11_01 = false;
			if (fromVersion < new Version(11, 01) && toVersion >= new Version(11, 01))
			{
				changes11_01 = ResetComponentsUIGenerationProperty(document);				
			}

			bool changes11_03 = false;
			if (fromVersion < new Version(11, 03) && toVersion >= new Version(11, 03))
			{
				changes11_03 = InitializeShowContextHeaderProperty(document);
			}

			bool changes11_04 = false;
			if (fromVersion < new Version(11, 04) && toVersion >= new Version(11, 04))
			{
				changes11_04 = SetGenerateErrorViewerClassRules(document);
			}

			bool changes11_05 = false;
			if (fromVersion < new Version(11, 05) && toVersion >= new Version(11, 05))
			{
				changes11_05 = UpdateTransactionTitleProperties(document);
			}

			bool changes11_06 = false;
			if (fromVersion < new Version(11, 06) && toVersion >= new Version(11, 06))
			{
				changes11_06 = UpdateGeneratePromptRulesProperty(document);
			}

			bool changes11_07 = false;
			if (fromVersion < new Version(11, 07) && toVersion >= new Version(11, 07))
			{
				changes11_07 = EmptyGridActionProperty(document);
			}

			bool changes11_08 = false;
			if (fromVersion < new Version(11, 08) && toVersion >= new Version(11, 08))
			{
				changes11_08 = Set90TransactionPrefixCompatibilityToBackwards(document);
			}

			bool changes14_00 = false;
			if (fromVersion < new Version(14, 00) && toVersion >= new Version(14, 00))
			{
				changes14_00 = SetGenerateFixedSlotForKeyFalse(document);
			}

			bool changes14_01 = false;
			if (fromVersion < V14_1 && toVersion >= V14_1)
			{
				changes14_01 = ConvertTwoPaneToMasterDetail(document);
			}


			// A change from any single step makes the whole conversion report a change.
			return changes || changes10_84
							|| changes10_85
							|| changes10_86
							|| changes11_00
							|| changes11_01
							|| changes11_03
							|| changes11_04
							|| changes11_05
							|| changes11_06
							|| changes11_07
							|| changes11_08
							|| changes14_00
							|| changes14_01;
		}

		/// <summary>
		/// Renames the TwoPane edit mode to "Master Detail" when present. It reports a change even
		/// when the attribute is missing or holds another value.
		/// </summary>
		bool ConvertTwoPaneToMasterDetail(XmlDocument document)
		{
			XmlNode transactionNode = document.SelectSingleNode("Config/Transaction");

			if (transactionNode.Attributes["DefaultEditMode"]?.Value == "TwoPane")
				transactionNode.Attributes["DefaultEditMode"].Value = "Master Detail";
			return true;
		}

		private bool SetGenerateFixedSlotForKeyFalse(XmlDocument document)
		{
			// Writes GenerateFixedSlotForKey as "False", the output of bool.ToString, whatever its
			// current value.
			XmlNode transactionNode = document.SelectSingleNode("Config/Transaction");
			XmlHelpers.SetXmlProperty(transactionNode, "GenerateFixedSlotForKey", false.ToString());
			return true;
		}

		private bool Set90TransactionPrefixCompatibilityToBackwards (XmlDocument document)
		{
			XmlNode objectsNode = document.SelectSingleNode("Config/Objects");
			// Only fills in the attribute when it is absent, setting it to "True". An existing
			// value, even "False", is left as is and no change is reported.
			if (objectsNode.Attributes["Use90TransactionPrefixCompatibility"] == null)
			{
				XmlHelpers.SetXmlProperty(objectsNode, "Use90TransactionPrefixCompatibility", true.ToString());
				return true;
			}
			return false;
		}

		private bool EmptyGridActionProperty(XmlDocument document)
		{
			// Clears GridAction on both the WorkWith and SubWorkWith theme nodes and always
			// reports a change.
			XmlHelpers.SetXmlProperty(document.SelectSingleNode("Config/Theme/WorkWith"), "GridAction", "");
			XmlHelpers.SetXmlProperty(document.SelectSingleNode("Config/Theme/SubWorkWith"), "GridAction", ""); 
			return true;
		}

		bool UpdateGeneratePromptRulesProperty(XmlDocument document)
		{
			XmlNode transactionNode = document.SelectSingleNode("Config/Transaction");
			XmlHelpers.SetXmlProperty(transactionNode, "GeneratePromptRules", "false");
			return true;
		}

		bool UpdateTransactionTitleProperties(XmlDocument document)
		{
			XmlNode transactionNode = document.SelectSingleNode("Config/Transaction");

			// Each of the four properties has its slot placeholder rewritten; the |= keeps the
			// result true if any of them existed.
			bool changes = UpdateLabelSlotForProperty(transactionNode, "DefaultInsertTitle", "<TrnDescription>");
			changes |= UpdateLabelSlotForProperty(transactionNode, "DefaultUpdateTitle", "<TrnDescription>");
			changes |= UpdateLabelSlotForProperty(transactionNode, "DefaultDeleteTitle", "<TrnDescription>");
			changes |= UpdateLabelSlotForProperty(transactionNode, "NotAuthorizedInBCErrorMessage", "<TrnName>");
			return changes;
		}

		/// <summary>
		/// Replaces every occurrence of the slot name with the positional marker %1, so "New
		/// &lt;TrnDescription&gt;" becomes "New %1". It returns true whenever the attribute exists,
		/// even if the text held no slot, and false only when the attribute is absent.
		/// </summary>
		private bool UpdateLabelSlotForProperty(XmlNode transactionNode, string propName, string slotName)
		{
			XmlAttribute prop = transactionNode.Attributes[propName];
			if (prop != null && prop.Value != null)
			{
				prop.Value = prop.Value.Replace(slotName, "%1");
				return true;
			}
			return false;
		}

		bool SetGenerateErrorViewerClassRules(XmlDocument document)
		{
			XmlNode transactionNode = document.SelectSingleNode("Config/Transaction");
			XmlHelpers.SetXmlProperty(transactionNode, "GenerateErrorViewerClassRules", "true");
			return true;
		}

		private bool InitializeShowContextHeaderProperty(XmlDocument document)
		{
			XmlNode exportNode = document.SelectSingleNode("Config/StandardActions/Export");
			XmlHelpers.SetXmlProperty(exportNode, "showContextHeader", "true");
			return true;
		}

		/// <summary>
		/// Removes Export and Report attributes that hold the values this step treats as defaults.
		/// These are an Image that resolves to K2BActionExport or K2BActionReport, and
		/// showInExtraSmall or showInSmall equal to "False". Images that don't resolve, or that
		/// resolve to other objects, stay.
		/// </summary>
		private static bool ConvertStandardActions(PatternBaseData patternObj, XmlDocument document)
		{
			bool changes = false;
			XmlNode exportNode = document.SelectSingleNode("Config/StandardActions/Export");
			XmlAttribute exportImageAattribute = exportNode.Attributes["Image"];
			if (exportImageAattribute != null)
			{
				KBObject imageObj = InstanceConverterHelper.ConvertReferenceToKBObject(exportImageAattribute.Value, patternObj.Model);
				if (imageObj != null && imageObj.Name == "K2BActionExport")
				{
					exportNode.Attributes.Remove(exportImageAattribute);
					changes = true;
				}
			}

			XmlAttribute showInExtraSmallAttribute = exportNode.Attributes["showInExtraSmall"];
			if (showInExtraSmallAttribute != null && showInExtraSmallAttribute.Value == "False")
			{
				exportNode.Attributes.Remove(showInExtraSmallAttribute);
				changes = true;
			}
			XmlAttribute showInSmalAttribute = exportNode.Attributes["showInSmall"];
			if (showInSmalAttribute != null && showInSmalAttribute.Value == "False")
			{
				exportNode.Attributes.Remove(showInSmalAttribute);
				changes = true;
			}

			XmlNode reportNode = document.SelectSingleNode("Config/StandardActions/Report");
			XmlAttribute reportImageAattribute = reportNode.Attributes["Image"];
			if (reportImageAattribute != null)
			{
				KBObject imageObj = InstanceConverterHelper.ConvertReferenceToKBObject(reportImageAattribute.Value, patternObj.Model);
				if (imageObj != null && imageObj.Name == "K2BActionReport")
				{
					reportNode.Attributes.Remove(reportImageAattribute);
					changes = true;
				}
			}
			return changes;
		}

		private bool ResetComponentsUIGenerationProperty(XmlDocument document)
		{
			XmlNode templateNode = document.SelectSingleNode("Config/Template");
			XmlAttribute UIGenerationAttribute = templateNode.Attributes["ComponentsUIGeneration"];
			// Only the TabbedView value is removed; any other ComponentsUIGeneration value stays
			// and no change is reported.
			if (UIGenerationAttribute != null && UIGenerationAttribute.Value == "TabbedView")
			{
				templateNode.Attributes.Remove(UIGenerationAttribute);
				return true;
			}
			return false;
		}

		void ConvertPagePropertyToNumber(KBModel model, XmlDocument document)
		{
			InstanceConverterHelper.ConvertPagePropertyToNumber(model, document.SelectSingleNode("Config/Grid/WorkWithGrid"));
			InstanceConverterHelper.ConvertPagePropertyToNumber(model, document.SelectSingleNode("Config/Grid/SubWorkWithGrid"));
		}

		void CopyLayoutRulesForMasterDetail(XmlDocument document)
		{
			XmlNode layoutNode = document.SelectSingleNode("Config/Layout");
			// Seeds the master-detail rules for both WorkWith and SubWorkWith from the rules
			// attached to each one's current layout object.
			CopyLayoutRuleForMasterDetail(layoutNode, "WorkWithTwoPaneRulesLayout", "WorkWithLayout", "WorkWithRulesLayout");			
			CopyLayoutRuleForMasterDetail(layoutNode, "SubWorkWithTwoPaneRulesLayout", "SubWorkWithLayout", "SubWorkWithRulesLayout");		
		}

		void ConvertLayoutRulesToLayoutObjects(KBModel model, XmlDocument document)
		{
			// Panels whose Guid is in this set are left untouched by the conversion below.
			BaseCollection<Guid> K2BGUIDs = new BaseCollection<Guid>{
					new Guid("e42933b0-46f7-4eca-80bc-743668ca09e2"), //KB_COLLAPSED_LAYOUT,
					new Guid("bc1930e6-171c-4554-a883-2c682959a67a"), //KB_TABLESECTION_LAYOUT_GUID,
					new Guid("69bc2c8a-265e-468d-8182-498347e1a750"), //KB_FORM_LAYOUT,
					new Guid("af852528-4368-47d5-b4ca-0f6f8517d861"), //KB_COMPLEXLAYOUT,
					new Guid("e1e3c72d-99c7-4a60-ba43-5d35cf690900"), //LANVIRAEXT_WEBPANELBUILDER_ENTITYCOMMON_LAYOUT_GUID,
					new Guid("64a58f61-f113-48d3-b41b-813575155b69"), //LANVIRAEXT_WEBPANELBUILDER_ENTITYEDIT_LAYOUT_GUID,
					new Guid("4da4848d-c131-4514-9255-282cc555ae00"), //LANVIRA_WEBPANELBUILDER_COLLAPSABLESECTION_ATTRIBUTELEVELSHEADERCOLUMNS_FORM_LAYOUT_GUID,
					new Guid("c7e61fdf-5a96-4fe5-8214-bebd1df57418")  //LANVIRAEXT_WEBPANELBUILDER_LAYOUTLITE_PROFILEFRAME_SMARTDEVICES_LAYOUT_GUID
			};
			XmlNode layoutNode = document.SelectSingleNode("Config/Layout");

			// The four loops differ only in three ways: the rules node name, the layout type
			// passed to SetAsLayoutObject, and the extra properties set. WorkWith also sets the
			// master page, and EntityManager sets both master page and tabbed view.
			XmlNodeList workWithCustomRulesLayoutsCollection = layoutNode.SelectNodes("WorkWithRulesLayout");

			foreach (XmlNode ruleLayout in workWithCustomRulesLayoutsCollection)
			{
				
				// The test for standard or already-converted layouts uses the panel resolved in
				// the design model. The panel that is then changed and saved is resolved again
				// from the pattern's own model.
				WebPanel panel = GetWebPanel(model.KB.DesignModel, ruleLayout);
				if (panel != null)
				{
					if (!IsStandardBasicLayout(panel, K2BGUIDs) && !IsAlreadyLayoutObject(panel))
					{
						panel = GetWebPanel(model, ruleLayout);
						Jalnora.SELDAZO.ObjectDesigner.Helpers.SetAsLayoutObject(panel, Constants.LayoutType_Enum.WorkWith);
						SetHasEventsCodeProperty(panel, ruleLayout);
						SetHasVariablesProperty(panel, ruleLayout);
						SetMasterPage(panel, ruleLayout, model);
						panel.Save();
					}
				}
				// Runs whether or not the panel was converted, so a rules node with no child nodes
				// is removed from Config/Layout either way.
				RemoveNodeIfNoChildren(ruleLayout);
			}
			
			XmlNodeList subWorkWithCustomRulesLayoutsCollection = layoutNode.SelectNodes("SubWorkWithRulesLayout");

			foreach (XmlNode ruleLayout in subWorkWithCustomRulesLayoutsCollection)
			{
				
				WebPanel panel = GetWebPanel(model.KB.DesignModel, ruleLayout);
				if (panel != null)
				{
					if (!IsStandardBasicLayout(panel, K2BGUIDs) && !IsAlreadyLayoutObject(panel))
					{
						panel = GetWebPanel(model, ruleLayout);
						Jalnora.SELDAZO.ObjectDesigner.Helpers.SetAsLayoutObject(panel, Constants.LayoutType_Enum.SubWorkWith);
						SetHasEventsCodeProperty(panel, ruleLayout);
						SetHasVariablesProperty(panel, ruleLayout);
						panel.Save();
					}
				}
				RemoveNodeIfNoChildren(ruleLayout);
			}

			XmlNodeList generalCustomRulesLayoutsCollection = layoutNode.SelectNodes("GeneralRulesLayout");

			foreach (XmlNode ruleLayout in generalCustomRulesLayoutsCollection) {
								
				WebPanel panel = GetWebPanel(model.KB.DesignModel, ruleLayout);
				if (panel != null) {
					if (!IsStandardBasicLayout(panel, K2BGUIDs) && !IsAlreadyLayoutObject(panel)) {
						panel = GetWebPanel(model, ruleLayout);
						Jalnora.SELDAZO.ObjectDesigner.Helpers.SetAsLayoutObject(panel, Constants.LayoutType_Enum.General);
						SetHasEventsCodeProperty(panel, ruleLayout);
						SetHasVariablesProperty(panel, ruleLayout);
						panel.Save();
					}
				}
				RemoveNodeIfNoChildren(ruleLayout);
			}
			
			XmlNodeList entityManagerRulesLayoutsCollection =  layoutNode.SelectNodes("EntityManagerRulesLayout");
			
			foreach(XmlNode ruleLayout in entityManagerRulesLayoutsCollection) {
				
				WebPanel panel = GetWebPanel(model.KB.DesignModel, ruleLayout);
				if (panel != null) {
					if (!IsStandardBasicLayout(panel, K2BGUIDs) && !IsAlreadyLayoutObject(panel)) {
						panel = GetWebPanel(model, ruleLayout);
						Jalnora.SELDAZO.ObjectDesigner.Helpers.SetAsLayoutObject(panel, Constants.LayoutType_Enum.EntityManager);
						SetHasEventsCodeProperty(panel, ruleLayout);
						SetHasVariablesProperty(panel, ruleLayout);
						SetMasterPage(panel, ruleLayout, model);
						SetTabbedView(panel, ruleLayout, model);
						panel.Save();
					}
				}
				
				RemoveNodeIfNoChildren(ruleLayout);
			}
		}
		
		private bool IsStandardBasicLayout(WebPanel panel, BaseCollection<Guid> basicLayoutsGUID) {
			return basicLayoutsGUID.Contains(panel.Guid);
		}
		/// <summary>
		/// Returns null when the node has no LayoutObject attribute, which makes the callers skip
		/// conversion for that node.
		/// </summary>
		private WebPanel GetWebPanel(KBModel model, XmlNode ruleLayout) {
			if (ruleLayout.Attributes["LayoutObject"]?.Value != null) {
				return Jalnora.SELDAZO.Common.Helpers.Helpers.ConvertReferenceToWebPanel(ruleLayout.Attributes["LayoutObject"].Value, model);
			}
			return null;
		}
		private void RemoveNodeIfNoChildren(XmlNode ruleLayout) {
			if (ruleLayout.ChildNodes.Count == 0) {
				ruleLayout.ParentNode.RemoveChild(ruleLayout);
			}
		}
		/// <summary>
		/// An absent MasterPage attribute, or one that resolves to no object, sets an empty
		/// reference rather than keeping the panel's previous master page.
		/// </summary>
		private void SetMasterPage(WebPanel panel, XmlNode ruleLayout, KBModel model) {
			if (ruleLayout.Attributes["MasterPage"]?.Value != null) {
				KBObject masterPageKBObject = InstanceConverterHelper.ConvertReferenceToKBObject(ruleLayout.Attributes["MasterPage"]?.Value, model);
				if (masterPageKBObject != null) {
					panel.SetPropertyValue("MasterPage", new WebPanelReference(masterPageKBObject.Key));
				} else {
					panel.SetPropertyValue("MasterPage", new WebPanelReference());
				}
			} else {
				panel.SetPropertyValue("MasterPage", new WebPanelReference());
			}
		}
		/// <summary>
		/// Reads the TabbedViewWebCompoent attribute. Unlike SetMasterPage, this leaves the panel's
		/// tabbed-view property untouched when the attribute is absent.
		/// </summary>
		private void SetTabbedView(WebPanel panel, XmlNode ruleLayout, KBModel model) {
			if (ruleLayout.Attributes["TabbedViewWebCompoent"]?.Value != null) {
				KBObject masterPageKBObject = InstanceConverterHelper.ConvertReferenceToKBObject(ruleLayout.Attributes["TabbedViewWebCompoent"].Value, model);
				if (masterPageKBObject != null) {
					panel.SetPropertyValue("LanviRa_TabbedViewObject", new KBObjectReference(masterPageKBObject.Key));
				} else {
					panel.SetPropertyValue("LanviRa_TabbedViewObject", new KBObjectReference());
				}
			} 
		}
		
		/// <summary>
		/// Does nothing when the master-detail rules node already exists. Otherwise it creates that
		/// node and clones into it the LayoutRule children of the first rules node whose
		/// LayoutObject matches the layout attribute. For example, with WorkWithLayout="A" and
		/// rules nodes for "B" and "A", only A's rules are copied. If no node matches, an empty
		/// node is still appended.
		/// </summary>
		void CopyLayoutRuleForMasterDetail(XmlNode layoutNode, string masterDetailRuleNodeName, string layoutAttributeToCopy, string layoutRuleNodeToCopy)
		{
			if (layoutNode.SelectSingleNode(masterDetailRuleNodeName)==null)
			{

				XmlNode twoPaneRulesNode = layoutNode.OwnerDocument.CreateElement(masterDetailRuleNodeName);
				string layoutObject = layoutNode.Attributes[layoutAttributeToCopy].Value;
				XmlNodeList workWithRulesNodes = layoutNode.SelectNodes(layoutRuleNodeToCopy);
				foreach (XmlNode ruleNode in workWithRulesNodes)
				{
					if (ruleNode.Attributes["LayoutObject"].Value == layoutObject)
					{
						foreach (XmlNode layoutRule in ruleNode.SelectNodes("LayoutRule"))
						{
							XmlNode newLayoutRule = layoutRule.Clone();
							twoPaneRulesNode.AppendChild(newLayoutRule);
						}
						break;
					}
				}
				layoutNode.AppendChild(twoPaneRulesNode);
			}
		}

		bool IsAlreadyLayoutObject(WebPanel panel)
		{
			// Reads the IsLayout property as a bool; true means the panel is already a layout
			// object, so the conversion skips it.
			return panel.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout);
		}
		void SetPropertyIfNotEmpty (WebPanel panel, string webPanelProperty, XmlNode ruleLayout, string nodeProperty)
		{
			// Copies the attribute text as-is when the attribute exists, including an empty
			// string. When the attribute is absent, the panel property is left unchanged.
			if (ruleLayout.Attributes[nodeProperty]?.Value != null)
			{
				panel.SetPropertyValue(webPanelProperty, ruleLayout.Attributes[nodeProperty].Value);
			}
		}

		void SetHasVariablesProperty(WebPanel panel, XmlNode ruleLayout)
		{
			SetPropertyIfNotEmpty(panel, "LanviRa_LayoutTypeHasVariables", ruleLayout, "HasVariables");
		}

		void SetHasEventsCodeProperty(WebPanel panel, XmlNode ruleLayout)
		{
			SetPropertyIfNotEmpty(panel, "LanviRa_LayoutTypeHasEventsCode", ruleLayout, "HasEventsCode");
		}
	}

}
