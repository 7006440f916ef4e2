/*
 * Turns a tabs node and its child tab nodes into web form markup. Render picks the output: a
 * section-based layout or a gxui TabPanel. GetAbstractWebForm builds a layout-helper tab control
 * instead. The root web form's generator decides which of the Class and Render properties the
 * designer shows.
 */
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="ControlName")]
    [ControlDef("TabsTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_TabsTextBlock", true)]	
	[ControlDef("TabsControl", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_TabsControl", true)]
    public partial class TabsNode: BaseDesignerNode, IWebFormGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator
    {
        #region Designer

        /// <summary>
        /// IsVisibleProperty shows this property only when the root web form uses the Default
        /// generator, so exactly one of Class and Render is visible at a time.
        /// </summary>
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Std_Tab)]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue("Tab")]
        public ClassType Class
        {
            get { return GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Shown only when the root web form's generator is not Default, which is the opposite of
        /// Class.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [DefaultValue("Default")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        /// <summary>
        /// Gives complementary answers for "Render" and "Class" based on the root form's
        /// WebFormGenerator; any other property name falls to the default branch.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch(propertyName) 
            {
                case "Render":
                    {
                        WebFormNode webFormNode = ((base.FormDesignerPart.RootElement as WebFormNode));
                        return (webFormNode.WebFormGenerator != WebFormGenerators_Enum.Default);
                    }
                case "Class":
                    {
                        WebFormNode webFormNode = ((base.FormDesignerPart.RootElement as WebFormNode));
                        return (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Default);
                    }
                default:
                {
                    // The exception message is formatted with the unresolved property name and
                    // this node's Path.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path)); 
                }
            }            
        }

        public override int GetHelpPageId()
        {
            return 19924;
        }
        #endregion Designer

        #region IWebFormGenerator

        /// <summary>
        /// Output depends on Render: Default and gxui each build their own markup, and any other
        /// value returns an empty string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sWeb = new StringBuilder();
            
            RenderEnum render = this.Render;
            if (render == RenderEnum.Default)
            {
                // Default mode opens an outer section named after the TabsControl control, holding
                // a header strip followed by a pages container.
                sWeb.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

                bool first = true;
                // Each child is cast to TabNode. The first description goes in a "selected"
                // section and the rest in "tab_desc" sections, so tabs A, B and C give
                // selected(A), tab_desc(B), tab_desc(C).
                foreach (TabNode tab in this.Children)
                {
                    if (first)
                    {
                        sWeb.Append(WebFormHelper.BeginSection("selected"));
                        first = false;
                    }
                    else
                    {
                        sWeb.Append(WebFormHelper.BeginSection("tab_desc"));
                    }
                    sWeb.Append(WebForm.TextBlock(string.Empty, "", tab.Description));
                    sWeb.Append(WebFormHelper.EndSection());
                }

                // A second pass over the same Children, in the same order, wraps each child's form
                // in its own unnamed section, so header i lines up with page i.
                sWeb.Append(WebFormHelper.BeginSection("tabs_container"));
                foreach (IWebFormGenerator node in this.Children)
                {
                    sWeb.Append(WebFormHelper.BeginSection());
                    sWeb.Append(node.GetWebForm(webFormPart));
                    sWeb.Append(WebFormHelper.EndSection());
                }

                // The first EndSection closes tabs_container and the second closes the outer
                // section opened for TabsControl.
                sWeb.Append(WebFormHelper.EndSection());
                sWeb.Append(WebFormHelper.EndSection());

                // GxFormat 2 is passed with the text block whose content is a script calling
                // hideTabs(). The result is used as a format string, with InternalName as {0} and
                // the KB object name as {1}.
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("GxFormat", 2);
                sWeb.AppendFormat(WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", properties), this.InternalName, this.FormDesignerPart.KBObject.Name);
            }
            else if (render == RenderEnum.gxui)
            {
                // gxui mode gathers titles and pages separately and only from TabNode children. A
                // tab with InternalName X gets title container "TitleX" and page container "X".
                StringBuilder titles = new StringBuilder();
                StringBuilder pages = new StringBuilder();

                foreach (TabNode tab in this.GetChildrenByType<TabNode>())
                {
                    titles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tab.InternalName, tab.Description);
                    pages.AppendFormat("<container containerId=\"{0}\">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart));
                }

                // Placeholders: {0} is the design-time tabs array, {1} the title containers, {2}
                // the page containers and {3} the TabsControl control name.
                sWeb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), titles.ToString(), pages.ToString(), this.GetControlNameFromId("TabsControl"));
            } 
            return sWeb.ToString();
        }

        /// <summary>
        /// Wraps each child tab's abstract form in a tab page named after that tab's TabControl
        /// control and captioned with its description, inside a tab control styled by Class.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sWeb = new StringBuilder();
            sWeb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()));
            foreach (TabNode tab in this.Children)
            {
                sWeb.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
                sWeb.Append(tab.GetAbstractWebForm(webFormPart));
                sWeb.Append(WebLayoutHelper.EndTabPage());
            }
            sWeb.Append(WebLayoutHelper.EndTab());
            return sWeb.ToString();
        }

        /// <summary>
        /// Builds the bracketed array for DesignTimeTabs, with one id/selected entry per TabNode
        /// child in child order.
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder sWeb = new StringBuilder();
            sWeb.Append("[");
            bool first = true;
            foreach (TabNode tab in this.GetChildrenByType<TabNode>())
            {
                // A comma goes before every entry except the first, so no trailing comma is
                // written.
                if (!first)
                {
                    sWeb.Append(",");
                }

                // Only the first tab is marked selected; every later entry gets "false".
                string selected = "false";
                if (first)
                {
                    selected = "true";
                }

                // Doubled braces emit literal braces through AppendFormat, and quotes are written
                // as &quot; because the array sits inside a double-quoted attribute. With tabs A
                // and B this yields
                // [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...B...false}].
                sWeb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tab.InternalName, selected);
                first = false;
            }
            // With no TabNode children the result is just "[]".
            sWeb.Append("]");
            return sWeb.ToString();
        }
        #endregion IWebFormGenerator

    }
}
