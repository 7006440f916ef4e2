/*
 * Turns a tab-group designer node and its child tabs into web-form markup, in one of two styles
 * chosen by the Render property, or into abstract layout markup through WebLayoutHelper.
 * IsVisibleProperty reads the root WebFormNode's generator, so Render is offered only when that
 * generator isn't Flat and Class only when it is. The Default style writes a header section per
 * tab, then a container holding each child's own form, then a script text block that calls
 * hideTabs(). The gxui style wraps the tabs in a single TabPanel element whose DesignTimeTabs
 * attribute comes from getDesignTimeTabsValue.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("TabsControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.div, ControlVisibilityType_Enum.Managed, "{InternalName}_TabsControl", true)]
    [ControlDef("TabsTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.div, ControlVisibilityType_Enum.Managed, "{InternalName}_TabsTextBlock", true)]
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true)]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        /// <summary>
        /// Read through GetClassType. Only GetAbstractWebForm uses it, as the class string of the
        /// tab control.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.K2BTabs)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue("Tab")]
        [System.ComponentModel.Category("Appearance")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
        {
            get { return GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Selects the branch in GetWebForm. If the value is neither Default nor gxui, GetWebForm
        /// returns an empty string.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue("Default")]
        [System.ComponentModel.Category("Appearance")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }


        /// <summary>
        /// Resolves visibility for Class and Render only. Any other property name throws
        /// WebPanelDesignerException carrying that name and this node's Path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                return webForm.WebFormGenerator != WebFormGenerators_Enum.Flat;
            }
            if (propertyName == "Class")
            {
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                return webForm.WebFormGenerator == WebFormGenerators_Enum.Flat;
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Render == RenderEnum.Default)
            {
                // Only the first tab's header gets the "selected" section. With three tabs the
                // headers are selected, tab_desc, tab_desc.
                bool isSelected = true;
                // Opens the outer tabs_control section, which the second EndSection after the body
                // loop closes.
                sb.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));
                // Every child is cast to TabNode here, so a child of another type throws
                // InvalidCastException during generation.
                foreach (TabNode tab in this.Children)
                {
                    if (isSelected)
                    {
                        sb.Append(WebFormHelper.BeginSection("selected"));
                        isSelected = false;
                    }
                    else
                    {
                        sb.Append(WebFormHelper.BeginSection("tab_desc"));
                    }

                    sb.Append(WebForm.TextBlock(string.Empty, "", tab.Description));

                    sb.Append(WebFormHelper.EndSection());
                }
                // Bodies are written in the same child order as the headers, so header i belongs
                // to body i.
                sb.Append(WebFormHelper.BeginSection("tabs_container"));
                foreach (IWebFormGenerator generator in this.Children)
                {
                    sb.Append(WebFormHelper.BeginSection());
                    sb.Append(generator.GetWebForm(webFormPart));
                    sb.Append(WebFormHelper.EndSection());
                }
                // The first EndSection closes tabs_container and the second closes tabs_control.
                sb.Append(WebFormHelper.EndSection());
                sb.Append(WebFormHelper.EndSection());
                // The script text block is given a GxFormat property of 2 through this dictionary.
                Dictionary<string, object> textBlockProperties = new Dictionary<string, object>();
                textBlockProperties.Add("GxFormat", 2);
                // The text block markup is used as a format string. Any {0} in it receives
                // InternalName and any {1} receives the KB object's name.
                sb.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", textBlockProperties), InternalName, FormDesignerPart.KBObject.Name);
            }
            if (Render == RenderEnum.gxui)
            {
                // Unlike the Default branch, only children of type TabNode are collected. Bodies
                // are keyed by InternalName and titles by "Title" plus InternalName.
                StringBuilder tabs = new StringBuilder();
                StringBuilder tabPageContainers = new StringBuilder();
                foreach (TabNode tab in GetChildrenByType<TabNode>())
                {
                    tabs.AppendFormat("<container containerId=\"{0}\">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart));
                    tabPageContainers.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tab.InternalName, tab.Description);
                }
                // Titles ({1}) come before bodies ({2}) in the output, even though both are built
                // in one loop. The same control name as the Default branch fills {3}.
                sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>"
                    , getDesignTimeTabsValue(), tabPageContainers.ToString(), tabs.ToString(), GetControlNameFromId("TabsControl"));
            }
            return sb.ToString();
        }

        #endregion

        #region helpers
        /// <summary>
        /// Lists each TabNode child's InternalName with a selected flag that is "true" only for the
        /// first tab.
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            bool selected = true;
            foreach (TabNode tab in GetChildrenByType<TabNode>())
            {
                // A comma is written before every entry except the first.
                if (!selected)
                {
                    sb.Append(",");
                }
                string selectedValue;
                if (selected)
                {
                    selectedValue = "true";
                }
                else
                {
                    selectedValue = "false";
                }
                // Doubled braces produce literal braces under AppendFormat, and quotes are written
                // as &quot; so the JSON can sit inside the DesignTimeTabs attribute. Two tabs give
                // [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...&quot;false&quot;}];
                // no tabs give [].
                sb.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tab.InternalName, selectedValue);
                selected = false;
            }
            sb.Append("]");
            return sb.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Builds each tab page from the child's own "TabControl" id and Description, then nests
        /// that child's abstract form inside it. Every child must be a TabNode.
        /// </summary>
        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
            foreach (TabNode tab in this.Children)
            {
                sb.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
                sb.Append(tab.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTabPage());
            }
            sb.Append(WebLayoutHelper.EndTab());
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }

    }
}
