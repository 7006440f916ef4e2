/*
 * Renders a tabs control from a designer tree node in two forms: a web-form markup string whose
 * shape is chosen by the Render property, and an abstract layout built from WebLayoutHelper tab
 * and tab-page blocks. In both forms each child's own output is nested inside the tabs markup.
 * Which of Render and Class is shown in the property grid depends on the root web form's
 * generator. getDesignTimeTabsValue supplies the tab list only for the gxui rendering.
 */
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("TabsTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_TabsTextBlock", true)]
    [ControlDef("TabsControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_TabsControl", true)]
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        /// <summary>
        /// Read through BaseDesignerNode.GetClassType. It is used only by GetAbstractWebForm and is
        /// shown only when the root form's generator is gxca.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.CONTROL)]
        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue("Tab")]
        public ClassType Class { get { return (ClassType)BaseDesignerNode.GetClassType(this, "Class"); } set { base.SetPropertyValue("Class", value); } }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [DefaultValue("Default")]
        public RenderEnum Render { get { return base.GetPropertyValue<RenderEnum>("Render"); } set { base.SetPropertyValue("Render", value); } }

        /// <summary>
        /// Answers only for "Render" and "Class", which are mutually exclusive: under gxca only
        /// Class is visible, under any other generator only Render. Any other property name throws
        /// a WebPanelDesignerException carrying the name and this node's path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.gxca;
            else if (propertyName == "Class")
                return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.gxca;
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, base.Path));
        }

        /// <summary>
        /// Output depends on Render. A value other than Default or gxui matches no case, so the
        /// builder stays empty and an empty string is returned.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            RenderEnum renderValue = Render;
            bool firstTab = true;

            System.Collections.Generic.Dictionary<string, object> attributes;

            StringBuilder titles;
            StringBuilder pages;
            switch (renderValue)
            {
                case RenderEnum.Default:
                    // The Default layout is one outer section named from the TabsControl id. It
                    // holds one header section per tab, followed by a tabs_container section with
                    // one section per child.
                    sb.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));
                    foreach (TabNode tabNode in Children)
                    {
                        // The flag gives only the first header the "selected" class. For tabs A, B
                        // and C the headers get selected, tab_desc and tab_desc.
                        if (firstTab)
                        {
                            sb.Append(WebFormHelper.BeginSection("selected"));
                            firstTab = false;
                        }
                        else
                        {
                            sb.Append(WebFormHelper.BeginSection("tab_desc"));
                        }
                        sb.Append(WebForm.TextBlock(string.Empty, "", tabNode.Description));
                        sb.Append(WebFormHelper.EndSection());
                    }
                    sb.Append(WebFormHelper.BeginSection("tabs_container"));
                    // Every child is cast to IWebFormGenerator here. Each child's markup is
                    // wrapped in its own unnamed section, in child order, so page order matches
                    // header order.
                    foreach (BaseDesignerNode node in Children)
                    {
                        IWebFormGenerator generator = (IWebFormGenerator)node;
                        sb.Append(WebFormHelper.BeginSection());
                        sb.Append(generator.GetWebForm(webFormPart));
                        sb.Append(WebFormHelper.EndSection());
                    }
                    // The first EndSection closes tabs_container and the second closes the outer
                    // TabsControl section.
                    sb.Append(WebFormHelper.EndSection());
                    sb.Append(WebFormHelper.EndSection());

                    // The trailing text block uses GxFormat 2 and holds a script that calls
                    // hideTabs(). AppendFormat fills any {0} and {1} in the returned text with
                    // InternalName and the KB object's name.
                    attributes = new System.Collections.Generic.Dictionary<string, object>();
                    attributes.Add("GxFormat", 2);
                    sb.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", attributes), InternalName, FormDesignerPart.KBObject.Name);
                    break;
                case RenderEnum.gxui:
                    titles = new StringBuilder();
                    pages = new StringBuilder();

                    // Only TabNode children are taken. A tab named A yields a title container with
                    // id TitleA and a page container with id A.
                    foreach (TabNode tabNode in base.GetChildrenByType<TabNode>())
                    {
                        titles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tabNode.InternalName, tabNode.Description);
                        pages.AppendFormat("<container containerId=\"{0}\">{1}</container>", tabNode.InternalName, tabNode.GetWebForm(webFormPart));
                    }

                    // All titles come first, then all pages, inside a single TabPanel element.
                    // DesignTimeTabs receives the escaped list, and ControlName is taken from the
                    // TabsControl id.
                    sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), titles.ToString(), pages.ToString(), GetControlNameFromId("TabsControl"));
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Class is passed as its string form. Each TabNode child becomes a tab page named from
        /// that child's own TabControl id and captioned with its Description, and the page's
        /// content is the child's abstract form.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
            foreach (TabNode tabNode in Children)
            {
                sb.Append(WebLayoutHelper.BeginTabPage(tabNode.GetControlNameFromId("TabControl"), tabNode.Description));
                sb.Append(tabNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTabPage());
            }
            sb.Append(WebLayoutHelper.EndTab());
            return sb.ToString();
        }

        /// <summary>
        /// A comma is written before every entry except the first, and only the first tab is marked
        /// selected. With no TabNode children the result is "[]".
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder sb = new StringBuilder();
            bool firstTab = true;

            sb.Append("[");
            foreach (TabNode tabNode in base.GetChildrenByType<TabNode>())
            {
                if (!firstTab)
                {
                    sb.Append(",");
                }
                string value;
                if (firstTab)
                    value = "true";
                else
                    value = "false";
                // Quotes are written as &quot; because the list is placed inside a double-quoted
                // attribute. Two tabs "A","B" give
                // [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] once unescaped.
                sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, value);
                firstTab = false;
            }
            sb.Append("]");

            return sb.ToString();
        }

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
