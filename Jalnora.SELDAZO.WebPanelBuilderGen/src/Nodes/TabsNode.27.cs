/*
 * Builds the web-form markup for a tab group in a web panel designer, in one of two concrete
 * shapes or an abstract layout. GetWebForm branches on Render. For gx it writes title blocks
 * followed by a container holding each child's markup, and then a script text block. For gxui it
 * builds a TabPanel from the TabNode children, using getDesignTimeTabsValue for its tab list.
 * GetAbstractWebForm ignores Render and uses Class instead, while IsVisibleProperty shows only
 * whichever of the two properties applies to the root form's generator.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
    [ControlDef("TabsTextBlock", ControlType_Enum.Plain, ControlVisibilityType_Enum.Yes, "{InternalName}_TabsTextBlock", true)]
    [ControlDef("TabsControl", ControlType_Enum.Plain, ControlVisibilityType_Enum.Yes, "{InternalName}_TabsControl", true)]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        /// <summary>
        /// Render selects the branch in GetWebForm. Only gx and gxui produce output, so any other
        /// value, including the Default value, yields an empty string.
        /// </summary>
        [DefaultValue("Default")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        /// <summary>
        /// Class is read only by GetAbstractWebForm, where its string form is passed to BeginTab as
        /// the tab style.
        /// </summary>
        [DefaultValue("Tab")]
        [BaseClassType(BaseClassTypesEnum.Tab)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return BaseDesignerNode.GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Render and Class are visible under opposite conditions, so exactly one of them shows for
        /// a given root generator. Any other property name throws, and the message includes the
        /// name and this node's Path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render") return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Plain;
            if (propertyName == "Class") return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Plain;
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            #region gx

            if (Render == RenderEnum.gx)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

                // The first tab title gets the "selected" section and every later one gets
                // "tab_desc", so three tabs give selected, tab_desc, tab_desc.
                bool first = true;
                foreach (TabNode tabNode in this.Children)
                {
                    if (first)
                    {
                        sb.Append(WebFormHelper.BeginSection("selected"));
                        first = false;
                    }
                    else
                    {
                        sb.Append(WebFormHelper.BeginSection("tab_desc"));
                    }
                    // Each title block holds only the tab's Description and has an empty control
                    // name.
                    sb.Append(WebForm.TextBlock(string.Empty, "", tabNode.Description));
                    sb.Append(WebFormHelper.EndSection());
                }

                // The second pass walks the same children in the same order, so the n-th body
                // lines up with the n-th title.
                sb.Append(WebFormHelper.BeginSection("tabs_container"));
                foreach (IWebFormGenerator node in this.Children)
                {
                    sb.Append(WebFormHelper.BeginSection());
                    sb.Append(node.GetWebForm(webFormPart));
                    sb.Append(WebFormHelper.EndSection());
                }
                sb.Append(WebFormHelper.EndSection());
                // This closes the tabs_control section opened first; the line before it closes
                // tabs_container.
                sb.Append(WebFormHelper.EndSection());

                var textBlockProperties = new Dictionary<string, object>();
                textBlockProperties.Add("GxFormat", 2);
                // AppendFormat fills any {0} and {1} placeholders in the returned text block
                // markup with this node's InternalName and the owning KB object's name.
                sb.AppendFormat(WebForm.TextBlock(
                    GetControlNameFromId("TabsTextBlock"),
                    "",
                    "<script type=\"text/javascript\">hideTabs();</script>",
                    textBlockProperties),
                    this.InternalName,
                    ((KBObjectPart)this.FormDesignerPart).KBObject.Name);
                return sb.ToString();
            }
            #endregion

            #region gxui

            if (Render == RenderEnum.gxui)
            {
                StringBuilder sb = new StringBuilder();
                StringBuilder sbHeaders = new StringBuilder();
                StringBuilder sbContents = new StringBuilder();

                // Headers and bodies go into separate builders so that all header containers
                // precede all content containers. A tab named T1 gives the ids TitleT1 and T1, and
                // non-TabNode children are skipped.
                foreach (TabNode tNode in this.GetChildrenByType<TabNode>())
                {
                    sbHeaders.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tNode.InternalName, tNode.Description);
                    sbContents.AppendFormat("<container containerId=\"{0}\">{1}</container>", tNode.InternalName, tNode.GetWebForm(webFormPart));
                }

                // In the verbatim string, doubled quotes are literal quotes. {0} is the
                // design-time tab list, {1} the headers, {2} the contents and {3} the control
                // name.
                sb.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"" ControlName=""{3}"">{1}{2}</gxgxui.TabPanel>",
                    getDesignTimeTabsValue(),
                    sbHeaders.ToString(),
                    sbContents.ToString(),
                    GetControlNameFromId("TabsControl"));
                return sb.ToString();
            }

            #endregion

            // This is reached when Render is neither gx nor gxui.
            return string.Empty;
        }

        /// <summary>
        /// Each tab page is named from the tab's own TabControl id, titled with its Description and
        /// wraps that tab's abstract form, all inside a single BeginTab/EndTab pair.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));

            foreach (TabNode tabNode in this.Children)
            {
                sb.Append(WebLayoutHelper.BeginTabPage(tabNode.GetControlNameFromId("TabControl"), tabNode.Description));
                sb.Append(tabNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTabPage());
            }

            sb.Append(WebLayoutHelper.EndTab());
            return sb.ToString();
        }

        private string getDesignTimeTabsValue()
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;

            sb.Append("[");
            // This builds an HTML-escaped JSON array in which the first tab has selected "true"
            // and the rest "false". For example, tabs A and B give
            // [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...B...false}].
            // With no tabs the result is "[]".
            foreach (TabNode tabNode in GetChildrenByType<TabNode>())
            {
                if (!first)
                {
                    sb.Append(",");
                }
                var selected = first ? "true" : "false";
                // The doubled braces are literal braces in the format string, while the quotes are
                // pre-escaped as &quot; because the result is placed inside a double-quoted
                // attribute.
                sb.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, selected);
                // first is cleared after the first item is written, so a comma precedes every
                // later item and "true" is written only once.
                first = false;
            }
            sb.Append("]");

            return sb.ToString();
        }

        /// <summary>
        /// This returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
