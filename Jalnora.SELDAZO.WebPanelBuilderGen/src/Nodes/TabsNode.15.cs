/*
 * Builds the web form markup for a tab set in the panel designer, in either of two formats chosen
 * by the Render property, and in an abstract layout format. The Class and Render properties are
 * kept in the node's property bag, and IsVisibleProperty shows only one of them, depending on the
 * root web form's generator. Default rendering walks the children twice: once for the title row
 * and once for the bodies. It then appends a script block that calls hideTabs. The gxui rendering
 * builds a TabPanel whose DesignTimeTabs list comes from getDesignTimeTabsValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.FormRules;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("TabsControl", ControlType_Enum.DYNAMIC, ControlVisibilityType_Enum.DYNAMIC, @"{InternalName}_TabsControl", true)]
    [ControlDef("TabsTextBlock", ControlType_Enum.DYNAMIC, ControlVisibilityType_Enum.DYNAMIC, @"{InternalName}_TabsTextBlock", true)]

    [NodeDefinition("Tabs",false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        #region Properties
        /// <summary>
        /// Reads go through GetClassType and writes go into the property bag under "Class". It is
        /// shown only when the root generator is Genexus.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.TAB)]
        [DefaultValue("Tab")]
        [Category("Appearance")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }
        [NodePropertyDefinition]
        [DefaultValue("Default")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RenderEnum Render
        {
            // Read from the property bag under "Render". Only the Default and gxui values produce
            // markup in GetWebForm.
            get { return base.GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Render and Class are mutually exclusive. Render is visible only for non-Genexus
        /// generators and Class only for Genexus. Any other property name throws. RootElement is
        /// cast with as, so it must be a WebFormNode.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Genexus);
            else if (propertyName == "Class")
                return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Genexus);
            else
                throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName,Path));
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // A Render value other than Default or gxui matches no case, and an empty string is
            // returned.
            switch (Render)
            {
                case RenderEnum.Default:

                    sb.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

                    // The first title gets the "selected" section and every later one gets
                    // "tab_desc". With tabs A, B and C the sections are selected, tab_desc,
                    // tab_desc.
                    bool isFirst = true;
                    // The foreach casts every child to TabNode, so each child must be one.
                    foreach (TabNode tab in Children)
                    {
                        if (isFirst)
                        {
                            sb.Append(WebFormHelper.BeginSection("selected"));
                            isFirst = false;
                        }
                        else
                        {
                            sb.Append(WebFormHelper.BeginSection("tab_desc"));
                        }
                        sb.Append(WebForm.TextBlock(string.Empty, "", tab.Description));
                        sb.Append(WebFormHelper.EndSection());
                    }
                    sb.Append(WebFormHelper.BeginSection("tabs_container"));

                    // This second pass wraps each child's markup in its own section. Titles and
                    // bodies line up only by child order.
                    foreach (IWebFormGenerator part in Children)
                    {
                        sb.Append(WebFormHelper.BeginSection());
                        sb.Append(part.GetWebForm(webFormPart));
                        sb.Append(WebFormHelper.EndSection());
                    }
                    // These two calls close tabs_container and then the outer tabs_control
                    // section.
                    sb.Append(WebFormHelper.EndSection());
                    sb.Append(WebFormHelper.EndSection());

                    Dictionary<string, object> attributes = new Dictionary<string, object>();
                    attributes.Add("GxFormat", 2);
                    // The text block output is used as a format string, with InternalName as {0}
                    // and the KB object name as {1}.
                    sb.AppendFormat(WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", attributes), this.InternalName, FormDesignerPart.KBObject.Name);
                    break;

                case RenderEnum.gxui:

                    StringBuilder tabs = new StringBuilder();
                    StringBuilder containers = new StringBuilder();

                    // Each tab adds a title container with the id Title plus its internal name,
                    // and a body container with the internal name alone.
                    foreach (TabNode tab in GetChildrenByType<TabNode>())
                    {
                        tabs.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tab.InternalName, tab.Description);
                        containers.AppendFormat("<container containerId=\"{0}\">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart));
                    }

                    // {0} is the design-time tab list and {3} is the control name. All title
                    // containers ({1}) come before all body containers ({2}).
                    sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), tabs.ToString(), containers.ToString(), this.GetControlNameFromId("TabsControl"));
                    break;

            }
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()));
            foreach (TabNode tab in Children)
            {
                // Each page is named from the tab's own TabControl id, not from this node's ids.
                sb.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
                sb.Append(tab.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTabPage());
            }
            sb.Append(WebLayoutHelper.EndTab());
            return sb.ToString();
        }

        /// <summary>
        /// Builds a bracketed list with one entry per TabNode child, in child order. With no tab
        /// children it returns "[]".
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder sb = new StringBuilder();
            bool hasPrevious = false;
            sb.Append("[");
            foreach (TabNode t in GetChildrenByType<TabNode>())
            {
                if (hasPrevious)
                    sb.Append(",");

                // Only the first tab gets "true", so exactly one tab starts selected. With tabs A,
                // B, C the result is
                // [{"id":"A","selected":"true"},{"id":"B","selected":"false"},{"id":"C","selected":"false"}],
                // written with &quot; entities.
                string selected = (hasPrevious) ? "false" : "true";
                // The doubled braces are literal JSON braces under string.Format, and the quotes
                // are written as &quot; entities so the array can sit inside the double-quoted
                // DesignTimeTabs attribute.
                sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", t.InternalName, selected);

                hasPrevious = true;
            }
            sb.Append("]");
            return sb.ToString();
        }
        /// <summary>
        /// Returns a fixed help page number for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }

        #endregion Methods
    }
}
