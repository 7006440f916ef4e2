/*
 * Upgrades stored pattern settings XML in place before it is read. Each step runs only when the
 * upgrade crosses its version, with fromVersion below it and toVersion at or above it. Steps run
 * in ascending version order: layout rules node, layout rules to layout objects, page property to
 * number, basic layout modes, prompt description placeholder, and clearing the grid action. The
 * conversion to layout objects also marks and saves web panels in the knowledge base, not only the
 * XML.
 */
using System;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;


using Artech.Udm.Framework;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;

namespace GarmeLin.RaltaVio
{
    class RaltaVioSettingsVersionAdapter : PatternSettingsVersionAdapter
    {
        protected override bool ConvertBeforeRead(PatternBaseData patternObj, XmlDocument document, Version fromVersion, Version toVersion)
        {
            // There is one flag per step, and the document is reported changed when any flag is
            // true. The 10.81, 10.82 and 11.2 flags are set whenever their step runs; the 11.0 and
            // 11.1 flags are set only when an attribute was removed or rewritten.
            bool layoutConverted = false;
            bool LayoutObjectsConverted = false;
            bool PagePropertyConverted = false;


            // Example: an upgrade from 10.80 to 11.1 skips this step, since 10.80 is not below
            // 10.80. It runs the 10.81, 10.82, 11.0 and 11.1 steps and skips 11.2.
            if (fromVersion < new Version(10, 80) && toVersion >= new Version(10, 80))
            {
                layoutConverted = InstanceConverterHelper.AddLayoutRulesNode(document.SelectSingleNode("Config/Layout"), patternObj.Model, "PromptLayout", "PromptLayoutFlat", "");
            }

            if (fromVersion < new Version(10, 81) && toVersion >= new Version(10, 81))
            {
                // Any exception from the check or the conversion is swallowed and the step still
                // counts as done, so a failure here never stops the later steps.
                try
                {
                    // Only server knowledge bases are converted; elsewhere the step does nothing
                    // but still sets its flag.
                    if (LanviRa.Utils.Context.GetIsServerKnowledgeBase(patternObj.Model))
                    {
                        ConvertLayoutRulesToLayoutObjects(patternObj.Model, document);
                    }
                }
                catch (Exception)
                {
                }
                LayoutObjectsConverted = true;
            }

            if (fromVersion < new Version(10, 82) && toVersion >= new Version(10, 82))
            {
                ConvertPagePropertyToNumber(patternObj.Model, document);
                PagePropertyConverted = true;
            }

            bool UpdateBasicLayoutModes = false;
            if (fromVersion < new Version(11, 0) && toVersion >= new Version(11, 0))
            {
                // Expects Config/Layout to be present.
                XmlNode layout = document.SelectSingleNode("Config/Layout");

                //Issue #6321: Basic mode are split in ResponsivePromptLayout and PromptLayout
                XmlAttribute ResponsivePromptLayoutAttr = layout.Attributes["ResponsivePromptLayout"];
                if (ResponsivePromptLayoutAttr != null)
                {
                    KBObject KbObject = InstanceConverterHelper.ConvertReferenceToKBObject(ResponsivePromptLayoutAttr.Value, patternObj.Model);
                    // A ResponsivePromptLayout reference that no longer resolves, or one that
                    // points to PromptLayoutFlat, is removed.
                    if (KbObject == null || KbObject.Name == "PromptLayoutFlat") // Remove base-Responsive mode
                    {
                        layout.Attributes.Remove(ResponsivePromptLayoutAttr);
                        UpdateBasicLayoutModes = true;
                    }
                }

                XmlAttribute promptLayoutAttr = layout.Attributes["PromptLayout"];
                if (promptLayoutAttr != null)
                {
                    KBObject KbObject = InstanceConverterHelper.ConvertReferenceToKBObject(promptLayoutAttr.Value, patternObj.Model);
                    // Likewise, PromptLayout loses a reference that does not resolve or that
                    // points to PromptLayoutModern.
                    if (KbObject == null || KbObject.Name == "PromptLayoutModern") // Remove modern mode
                    {
                        layout.Attributes.Remove(promptLayoutAttr);
                        UpdateBasicLayoutModes = true;
                    }
                }
            }

            bool Changed = false;
            // Remove parameters in DescriptionTemplate, as it is an attribute in SELDAZOFlow
            if (fromVersion < new Version(11, 1) && toVersion >= new Version(11, 1))
            {
                // Takes the first Template element anywhere in the document, which must exist.
                XmlNode Template = document.SelectSingleNode("//Template");
                XmlAttribute attr = Template.Attributes["PromptDescription"];
                if (attr != null)
                {
                    // For example, "Select <TrnDescription>" becomes "Select %1"; the flag is set
                    // even when no placeholder was present.
                    attr.Value = attr.Value.Replace("<TrnDescription>", "%1");
                    Changed = true;
                }
            }

            bool VersionUgraded = false;
            // The range checked here is from below 11.2 to at least 11.2, matching the bounds
            // used by the other steps.
            if (fromVersion < new Version(11, 2) && toVersion >= new Version(11, 2))
            {
                EmptyGridActionProperty(document);
                VersionUgraded = true;
            }

            return layoutConverted || LayoutObjectsConverted || PagePropertyConverted || UpdateBasicLayoutModes || Changed || VersionUgraded;
        }

        private bool EmptyGridActionProperty(XmlDocument document)
        {
            // Sets GridAction to an empty value on Config/Theme/Prompt and always returns true.
            XmlNode promptTheme = document.SelectSingleNode("Config/Theme/Prompt");
            XmlHelpers.SetXmlProperty(promptTheme, "GridAction", "");
            return true;
        }

        private void ConvertPagePropertyToNumber(KBModel model, XmlDocument document)
        {
            XmlNode page = document.SelectSingleNode("Config/Grid/PromptGrid");
            InstanceConverterHelper.ConvertPagePropertyToNumber(model, page);
        }

        private void ConvertLayoutRulesToLayoutObjects(KBModel model, XmlDocument document)
        {
            // Panels with these Guids count as standard basic layouts and are left unconverted.
            BaseCollection<Guid> basicLayoutsGUID = new BaseCollection<Guid>()
            {
                new Guid("4d34d70e-a5ba-493d-ab7f-9fbde8a95528"),
                new Guid("bf7ac8c1-f49d-42bf-9396-06a8bd753b37")
            };
            XmlNode layout = document.SelectSingleNode("Config/Layout");
            foreach (XmlNode ruleLayout in layout.SelectNodes("PromptLayout"))
            {
                WebPanel panel = GetWebPanel(model.KB.DesignModel, ruleLayout);
                if (panel != null)
                {
                    if (IsStandardBasicLayout(panel, basicLayoutsGUID))
                    {
                        // Rules are dropped from the XML only when they have no child nodes.
                        // Attributes do not count as children, so a rule that carries only
                        // attributes is removed.
                        RemoveNodeIfNoChilds(ruleLayout);
                        continue;
                    }
                    if (IsAlreadyLayoutObject(panel))
                    {
                        RemoveNodeIfNoChilds(ruleLayout);
                        continue;
                    }

                    // The checks above resolve the reference in the knowledge base's design model;
                    // the panel that is modified and saved is resolved again in the model passed
                    // in.
                    panel = GetWebPanel(model, ruleLayout);
                    panel.SetAsLayoutObject(LayoutType_Enum.KBViewTable);
                    SetHasEventsCodeProperty(panel, ruleLayout);
                    SetHasVariablesProperty(panel, ruleLayout);
                    SetMasterPage(panel, ruleLayout, model);
                    // Saving writes the layout type, the copied properties and the master page to
                    // the knowledge base.
                    panel.Save();

                }
                // Also reached when the reference is missing or does not resolve, so such rules
                // are dropped under the same child-node rule.
                RemoveNodeIfNoChilds(ruleLayout);
            }
        }

        private bool IsStandardBasicLayout(WebPanel panel, BaseCollection<Guid> basicLayoutsGUID)
        {
            return basicLayoutsGUID.Contains(panel.Guid);
        }

        private bool IsAlreadyLayoutObject(WebPanel panel)
        {
            return panel.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout);
        }

        private WebPanel GetWebPanel(KBModel model, XmlNode ruleLayout)
        {
            // The null-conditional makes a missing attribute behave like one with no value, so the
            // method returns null.
            if (ruleLayout.Attributes["LayoutObject"]?.Value != null)
            {
                return Jalnora.SELDAZO.Common.Helpers.Helpers.ConvertReferenceToWebPanel(ruleLayout.Attributes["LayoutObject"].Value, model);
            }
            return null;
        }

        private void RemoveNodeIfNoChilds(XmlNode ruleLayout)
        {
            if (ruleLayout.ChildNodes.Count == 0)
            {
                ruleLayout.ParentNode.RemoveChild(ruleLayout);
            }
        }

        private void SetMasterPage(WebPanel panel, XmlNode ruleLayout, KBModel model)
        {
            if (ruleLayout.Attributes["MasterPage"]?.Value != null)
            {
                KBObject masterPage = InstanceConverterHelper.ConvertReferenceToKBObject(ruleLayout.Attributes["MasterPage"]?.Value, model);
                // A master page reference that does not resolve clears the property, the same as
                // when the attribute is absent.
                if (masterPage != null)
                {
                    panel.SetPropertyValue("MasterPage", new WebPanelReference(masterPage.Key));
                }
                else
                {
                    panel.SetPropertyValue("MasterPage", new WebPanelReference());
                }
            }
            else
            {
                panel.SetPropertyValue("MasterPage", new WebPanelReference());
            }
        }

        private void SetPropertyIfNotEmpty(WebPanel panel, string webPanelProperty, XmlNode ruleLayout, string nodeProperty)
        {
            // Only a missing attribute is skipped; one that is present with an empty value is
            // still copied.
            if (ruleLayout.Attributes[nodeProperty]?.Value != null)
                panel.SetPropertyValue(webPanelProperty, ruleLayout.Attributes[nodeProperty].Value);
        }

        private void SetHasVariablesProperty(WebPanel panel, XmlNode ruleLayout)
        {
            SetPropertyIfNotEmpty(panel, "LanviRa_LayoutTypeHasVariables", ruleLayout, "HasVariables");
        }

        private void SetHasEventsCodeProperty(WebPanel panel, XmlNode ruleLayout)
        {
            SetPropertyIfNotEmpty(panel, "LanviRa_LayoutTypeHasEventsCode", ruleLayout, "HasEventsCode");
        }
    }

	// Marks a web panel as a layout object of the type given, in the property LayoutObject reads
	// ("LanviRa_LayoutType").
	internal static class LayoutObjectMarking
	{
		/// <summary>
		/// Stores the enum value itself as the property value.
		/// </summary>
		public static void SetAsLayoutObject(this WebPanel panel, LayoutType_Enum layoutType) => panel.SetPropertyValue(LanviRa.Utils.Constants.LayoutTypePropertyName, layoutType);
	}
}
