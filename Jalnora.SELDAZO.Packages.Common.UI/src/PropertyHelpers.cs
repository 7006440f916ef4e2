/*
 * Both methods read the screen's LanviRa_LayoutType, switch on it, and address layout settings
 * spread over three singletons: GarroTixSettings, RaltaVioSettings and WebPanelDesignerSettings.
 * For the entity-manager kind, the screen's form contents also pick the slot, not only its kind.
 * The setter writes the slot every time and reports whether its value differed. The getter returns
 * null for an unknown kind or for a master-page reference that does not resolve to a WebPanel.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI
{
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using LanviRa.Utils;
    using System.Runtime.CompilerServices;
    using LanviRa.Utils.Constants;
    using LanviRa.Utils.DesignSystemCfg;
    using GarmeLin.GarroTix;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using GarmeLin.RaltaVio;

    /// <summary>
    /// Maps a layout screen to the settings slot for the layout kind in its
    /// LanviRa_LayoutType property, and reads or writes that slot. GetLayoutPropertyValue and
    /// SetLayoutPropertyValue must pick the same slot for each kind, or a layout that was just
    /// stored will not be read back.
    /// </summary>
    static public class PropertyHelpers
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public WebPanel GetLayoutPropertyValue(WebPanel layoutWebPanel)
        {
            // The kind is read from the screen on each call, so changing the property between a
            // set and a get sends the get to a different slot.
            LayoutType_Enum layoutType = layoutWebPanel.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

            switch (layoutType)
            {
                case LayoutType_Enum.WorkWithLayout:
                    return GarroTixSettings.Instance.Layout.ResponsiveWorkWithLayout;
                case LayoutType_Enum.EntityManager:
                    // SelectSingleNode runs a descendant XPath over the whole form document, so a
                    // ComponentsSection textblock at any depth selects the component-defined slot.
                    // SetLayoutPropertyValue runs the same query, and the two must stay identical.
                    if (layoutWebPanel.WebForm.Document.SelectSingleNode("//textblock[@controlName='ComponentsSection']") != null)
                    {
                        return GarroTixSettings.Instance.Layout.ResponsiveComponentDefinedEntityManagerLayout;
                    }
                    return GarroTixSettings.Instance.Layout.ResponsiveEntityManagerLayout;
                case LayoutType_Enum.SingleLevelPane:
                    return GarroTixSettings.Instance.Layout.ResponsiveGeneralLayout;
                case LayoutType_Enum.SubWorkWithLayout:
                    return GarroTixSettings.Instance.Layout.ResponsiveSubWorkWithLayout;
                case LayoutType_Enum.WorkWithTwoPane:
                    return GarroTixSettings.Instance.Layout.ResponsiveWorkWithTwoPaneLayout;
                case LayoutType_Enum.SubWorkWithTwoPane:
                    return GarroTixSettings.Instance.Layout.ResponsiveSubWorkWithTwoPaneLayout;
                case LayoutType_Enum.PromptLayout:
                    return RaltaVioSettings.Instance.Layout.ResponsivePromptLayout;
                case LayoutType_Enum.MasterPageLayout:
                    // If no reference is stored, the null-conditional yields null. A stored
                    // reference is resolved in the screen's own model, and the as cast also turns
                    // any object that is not a WebPanel into null.
                    return WebPanelDesignerSettings.Instance.ResponsiveLayoutObject?.GetKBObject(layoutWebPanel.Model) as WebPanel;
                case LayoutType_Enum.VerticalTabsLayout:
                    return WebPanelDesignerSettings.Instance.WizardMainLayoutWebPanel;
                default:
                    // An unknown kind is only warned about, not thrown, so callers receive null
                    // and must handle it.
                    SELDAZOOutput.Warning("Do not know what to do with Web Layout '" + layoutWebPanel.QualifiedNameString + "' referenced by '" + DesignSystemCfg.DesignSystemCfgXmlName + "'.", null);
                    return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool SetLayoutPropertyValue(WebPanel layoutWebPanel)
        {
            // ret stays false for a kind with no case, so an unknown kind writes nothing and
            // reports no change.
            bool ret = false;
            LayoutType_Enum layoutType = layoutWebPanel.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

            switch (layoutType)
            {
                case LayoutType_Enum.WorkWithLayout:
                    {
                        // Each case compares before writing. If the slot already holds this same
                        // screen, ret is false; if it held null or another screen, ret is true.
                        // The write happens either way.
                        ret = GarroTixSettings.Instance.Layout.ResponsiveWorkWithLayout != layoutWebPanel;
                        GarroTixSettings.Instance.Layout.ResponsiveWorkWithLayout = layoutWebPanel;
                    }
                    break;
                case LayoutType_Enum.EntityManager:
                    {
                        // This is the same query as in the getter. A screen that gains or loses
                        // its ComponentsSection textblock is written to the other slot on its next
                        // set, while the slot it used before keeps its earlier value.
                        if (layoutWebPanel.WebForm.Document.SelectSingleNode("//textblock[@controlName='ComponentsSection']") != null)
                        {
                            ret = GarroTixSettings.Instance.Layout.ResponsiveComponentDefinedEntityManagerLayout != layoutWebPanel;
                            GarroTixSettings.Instance.Layout.ResponsiveComponentDefinedEntityManagerLayout = layoutWebPanel;
                        }
                        else
                        {
                            ret = GarroTixSettings.Instance.Layout.ResponsiveEntityManagerLayout != layoutWebPanel;
                            GarroTixSettings.Instance.Layout.ResponsiveEntityManagerLayout = layoutWebPanel;
                        }
                    }
                    break;
                case LayoutType_Enum.SingleLevelPane:
                    {
                        ret = GarroTixSettings.Instance.Layout.ResponsiveGeneralLayout != layoutWebPanel;
                        GarroTixSettings.Instance.Layout.ResponsiveGeneralLayout = layoutWebPanel;
                    }
                    break;
                case LayoutType_Enum.SubWorkWithLayout:
                    {
                        ret = GarroTixSettings.Instance.Layout.ResponsiveSubWorkWithLayout != layoutWebPanel;
                        GarroTixSettings.Instance.Layout.ResponsiveSubWorkWithLayout = layoutWebPanel;
                    }
                    break;
                case LayoutType_Enum.WorkWithTwoPane:
                    {
                        ret = GarroTixSettings.Instance.Layout.ResponsiveWorkWithTwoPaneLayout != layoutWebPanel;
                        GarroTixSettings.Instance.Layout.ResponsiveWorkWithTwoPaneLayout = layoutWebPanel;
                    }
                    break;
                case LayoutType_Enum.SubWorkWithTwoPane:
                    {
                        ret = GarroTixSettings.Instance.Layout.ResponsiveSubWorkWithTwoPaneLayout != layoutWebPanel;
                        GarroTixSettings.Instance.Layout.ResponsiveSubWorkWithTwoPaneLayout = layoutWebPanel;
                    }
                    break;
                case LayoutType_Enum.PromptLayout:
                    {
                        // This kind lives in RaltaVioSettings rather than GarroTixSettings,
                        // matching where the getter reads it.
                        ret = RaltaVioSettings.Instance.Layout.ResponsivePromptLayout != layoutWebPanel;
                        RaltaVioSettings.Instance.Layout.ResponsivePromptLayout = layoutWebPanel;
                    }
                    break;
                case LayoutType_Enum.MasterPageLayout:
                    {
                        // This kind stores a KBObjectReference built from the screen in
                        // ResponsiveLayoutObject, which the getter reads back. The comparison is
                        // made against a newly built reference.
                        ret = WebPanelDesignerSettings.Instance.ResponsiveLayoutObject != new KBObjectReference(layoutWebPanel);
                        WebPanelDesignerSettings.Instance.ResponsiveLayoutObject = new KBObjectReference(layoutWebPanel);
                    }
                    break;
                case LayoutType_Enum.VerticalTabsLayout:
                    {
                        // The screen is stored directly as a WebPanel, unlike the master-page
                        // kind, so the getter hands back this same object without resolving it.
                        ret = WebPanelDesignerSettings.Instance.WizardMainLayoutWebPanel != layoutWebPanel;
                        WebPanelDesignerSettings.Instance.WizardMainLayoutWebPanel = layoutWebPanel;
                    }
                    break;
            }

            // True means the one setting addressed by the kind received a different value. The
            // caller is not told which slot that was.
            return ret;
        }

    }
}
