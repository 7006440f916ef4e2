/*
 * Builds the design-time markup for a tab control node in a web form designer, choosing the output
 * from the root form's generator and this node's Render property. GetWebForm produces either
 * nested sections followed by a hideTabs script text block, or a gxui TabPanel whose tab list
 * comes from getDesignTimeTabsValue. GetAbstractWebForm produces tab and tab-page markup through
 * WebLayoutHelper. Every path walks the children in order and embeds each child's own markup, and
 * in the Default and gxui outputs the first child is the selected tab. IsVisibleProperty shows
 * Render only for non-abstract forms and Class only for abstract ones, matching which generator
 * reads each property.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("TabsTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_TabsTextBlock", true)]
    [ControlDef("TabsControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_TabsControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription="ControlName" )]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        /// <summary>
        /// Only GetAbstractWebForm reads Class, so IsVisibleProperty hides it unless the root form
        /// uses the abstract generator.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("Tab")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.GxUIControl)]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue("Default")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        /// <summary>
        /// Only "Render" and "Class" are handled; any other property name throws
        /// WebPanelDesignerException carrying the name and this node's Path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
            }

            if (propertyName == "Class")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Returns de design-time WebForm representation of the TabNode
        /// </summary>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder Tabs = new StringBuilder();
            // Render is read once so both branch tests use the same value; a value that is neither
            // Default nor gxui leaves the builder empty and the method returns "".
            RenderEnum render = Render;

            if (render == RenderEnum.Default)
            {
                Tabs.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

                bool first = true;
                // The foreach casts every child to TabNode. The first child gets a "selected"
                // section and the others get "tab_desc", each holding the tab's Description in a
                // text block.
                foreach (TabNode tabNode in this.Children)
                {
                    if (first)
                    {
                        Tabs.Append(WebFormHelper.BeginSection("selected"));
                        first = false;
                    }
                    else
                    {
                        Tabs.Append(WebFormHelper.BeginSection("tab_desc"));
                    }
                    Tabs.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", tabNode.Description));
                    Tabs.Append(WebFormHelper.EndSection());
                }

                // A second pass over the same children wraps each child's own markup in an unnamed
                // section inside "tabs_container". The two EndSection calls below close
                // tabs_container and then the tabs_control section opened first.
                Tabs.Append(WebFormHelper.BeginSection("tabs_container"));
                foreach (IWebFormGenerator node in this.Children)
                {
                    Tabs.Append(WebFormHelper.BeginSection());
                    Tabs.Append(node.GetWebForm(webFormPart));
                    Tabs.Append(WebFormHelper.EndSection());
                }
                Tabs.Append(WebFormHelper.EndSection());
                Tabs.Append(WebFormHelper.EndSection());

                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("GxFormat", 2);

                // The text block markup is used as a format string, so InternalName fills {0} and
                // the KB object name fills {1} wherever those placeholders occur in it.
                Tabs.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", properties),
                                  InternalName,
                                  FormDesignerPart.KBObject.Name);
            }
            else if (render == RenderEnum.gxui)
            {
                StringBuilder Panels = new StringBuilder();
                StringBuilder PanelsTitle = new StringBuilder();
                // Only TabNode children are taken here. Each one adds a content container keyed by
                // its InternalName and a title container keyed by "Title" plus its InternalName.
                foreach (TabNode node2 in this.GetChildrenByType<TabNode>())
                {
                    Panels.AppendFormat("<container containerId=\"{0}\">{1}</container>", node2.InternalName, node2.GetWebForm(webFormPart));
                    PanelsTitle.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", node2.InternalName, node2.Description);
                }

                // Placeholders: {0} is the tab list, {1} the titles, {2} the panels and {3} the
                // control name, so titles are emitted before panels.
                Tabs.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>",
                                  getDesignTimeTabsValue(),
                                  PanelsTitle.ToString(),
                                  Panels.ToString(),
                                  GetControlNameFromId("TabsControl"));
            }
            return Tabs.ToString();
        }

        /// <summary>
        /// Returns the design-time WebForm representation of the TabNode for Abstract WebForms representation
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder tabs = new StringBuilder();

            // The Class value is passed as text to the tab's markup. Each page below is named from
            // the child's own "TabControl" id rather than this node's.
            tabs.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));

            foreach (TabNode node in this.Children)
            {
                tabs.Append(WebLayoutHelper.BeginTabPage(node.GetControlNameFromId("TabControl"), node.Description));
                tabs.Append(node.GetAbstractWebForm(webFormPart));
                tabs.Append(WebLayoutHelper.EndTabPage());
            }
            tabs.Append(WebLayoutHelper.EndTab());

            return tabs.ToString();
        }

        /// <summary>
        /// Builds a JSON-like array with quotes written as &amp;quot; so it can sit inside the
        /// DesignTimeTabs attribute. For tabs A and B it yields
        /// [{&amp;quot;id&amp;quot;:&amp;quot;A&amp;quot;,&amp;quot;selected&amp;quot;:&amp;quot;true&amp;quot;},{&amp;quot;id&amp;quot;:&amp;quot;B&amp;quot;,&amp;quot;selected&amp;quot;:&amp;quot;false&amp;quot;}],
        /// and with no TabNode children it yields "[]".
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder result = new StringBuilder();
            result.Append("[");

            bool first = true;
            foreach (TabNode child in this.GetChildrenByType<TabNode>())
            {
                if (!first)
                {
                    result.Append(",");
                }
                string Selected = first == true ? "true" : "false";
                // Doubled braces are AppendFormat escapes for literal braces around each object.
                result.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, Selected);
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
