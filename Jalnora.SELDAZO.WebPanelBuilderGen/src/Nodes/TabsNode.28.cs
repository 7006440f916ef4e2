/*
 * Produces the markup for a tab set node in a form designer, either as concrete web form text or
 * as an abstract layout built through WebLayoutHelper. Render and Class are kept in the node's
 * property bag, and IsVisibleProperty shows one or the other depending on the root WebFormNode's
 * generator. GetWebForm picks its output from Render and recurses into each child's own
 * GetWebForm. getDesignTimeTabsValue builds the tab list attribute for the gxui output.
 */
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
    [ControlDef("TabsTextBlock", ControlType_Enum.HTML, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsTextBlock", true)]
    [ControlDef("TabsControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsControl", true)]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        /// <summary>
        /// Class is read through GetClassType and passed as text to WebLayoutHelper.BeginTab by
        /// GetAbstractWebForm. Its default is "Tab".
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("Tab")]
        [BaseClassType(BaseClassTypesEnum.TAB_CLASS)]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType Class
        {
            get { return GetClassType(this, nameof(Class)); }
            set { SetPropertyValue(nameof(Class), value); }
        }

        /// <summary>
        /// Render chooses the branch in GetWebForm. A value other than Default_Render or gxui
        /// matches no case, so GetWebForm returns an empty string.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("Default")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RenderEnum Render
        {
            get { return base.GetPropertyValue<RenderEnum>(nameof(Render)); }
            set { this.SetPropertyValue(nameof(Render), value); }
        }

        /// <summary>
        /// For a given root generator only one of the two properties is visible: Render when the
        /// generator is not GX, Class when it is GX. Any other property name throws, with the name
        /// and this node's Path in the message.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {

                case nameof(Render):
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX;

                case nameof(Class):
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX;
                default: throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            // The first flag is reset inside the Default_Render case, so the first tab header is
            // marked even if the flag was used before.
            StringBuilder result = new StringBuilder();

            RenderEnum render = this.Render;

            bool first = true;
            Dictionary<string, object> attributes = new Dictionary<string, object>();

            switch (render)
            {
                // The output opens an outer tabs section and adds one header section per child,
                // with the first header styled "selected" and the rest "tab_desc". It then adds a
                // tabs_container that holds one section per child's rendered body. Headers and
                // bodies come from the same child order, so the nth header matches the nth body.
                case RenderEnum.Default_Render:

                    result.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

                    first = true;
                    foreach (TabNode tab in this.Children)
                    {
                        if (first)
                        {
                            result.Append(WebFormHelper.BeginSection("selected"));
                            first = false;
                        }
                        else
                            result.Append(WebFormHelper.BeginSection("tab_desc"));
                        result.Append(WebForm.TextBlock(string.Empty, "", tab.Description));
                        result.Append(WebFormHelper.EndSection());
                    }

                    result.Append(WebFormHelper.BeginSection("tabs_container"));
                    foreach (BaseDesignerNode item in this.Children)
                    {
                        IWebFormGenerator generator = item as IWebFormGenerator;
                        result.Append(WebFormHelper.BeginSection());
                        result.Append(generator.GetWebForm(webFormPart));
                        result.Append(WebFormHelper.EndSection());
                    }
                    // The first EndSection closes tabs_container. The second closes the outer
                    // section opened with the TabsControl name.
                    result.Append(WebFormHelper.EndSection());
                    result.Append(WebFormHelper.EndSection());

                    // The text block that carries the hideTabs script gets GxFormat set to 2. Its
                    // text is then used as a format string, with InternalName filling {0} and the
                    // KB object's name filling {1}.
                    attributes.Add("GxFormat", 2);
                    result.AppendFormat(WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", attributes), this.InternalName, this.FormDesignerPart.KBObject.Name);
                    break;

                // Two builders collect the tab titles and the tab bodies separately. The titles go
                // in containers named "Title" plus the tab's InternalName and hold its
                // Description. The bodies go in containers named by InternalName and hold the
                // child's web form. All titles end up before all bodies in the panel.
                case RenderEnum.gxui:
                    StringBuilder sectionInstance = new StringBuilder();
                    StringBuilder sections = new StringBuilder();

                    foreach (TabNode child in this.GetChildrenByType<TabNode>())
                    {
                        sectionInstance.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", child.InternalName, child.Description);
                        sections.AppendFormat("<container containerId=\"{0}\">{1}</container>", child.InternalName, child.GetWebForm(webFormPart));
                    }

                    // The placeholders are filled as follows: {0} takes the design-time tab list,
                    // {1} the titles, {2} the bodies and {3} the TabsControl name.
                    result.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), sectionInstance.ToString(), sections.ToString(), GetControlNameFromId("TabsControl"));
                    break;
            }
            return result.ToString();
        }

        /// <summary>
        /// Each page is named from the child's own "TabControl" id and captioned with its
        /// Description. The child's abstract form sits between BeginTabPage and EndTabPage.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();

            result.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()));

            foreach (TabNode item in this.Children)
            {
                result.Append(WebLayoutHelper.BeginTabPage(item.GetControlNameFromId("TabControl"), item.Description));
                result.Append(item.GetAbstractWebForm(webFormPart));
                result.Append(WebLayoutHelper.EndTabPage());
            }
            result.Append(WebLayoutHelper.EndTab());

            return result.ToString();
        }

        private string getDesignTimeTabsValue()
        {
            StringBuilder result = new StringBuilder();
            result.Append("[");
            bool first = true;
            foreach (TabNode child in this.GetChildrenByType<TabNode>())
            {
                // A comma is written before every entry except the first. With no TabNode children
                // the value is "[]".
                if (!first)
                    result.Append(",");
                // Only the first tab is marked selected; with tabs A and B the value is
                // [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] with the quotes
                // written as &quot; so it fits inside an attribute.
                string selected = (first) ? "true" : "false";
                result.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, selected);
                first = false;
            }
            result.Append("]");

            return result.ToString();
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
