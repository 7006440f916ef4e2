/*
 * Turns a tab set in the form designer into web form markup. GetWebForm picks its output from
 * Render. Default builds nested sections: a strip of titles, one per child tab, then a container
 * holding each child's own markup, then a text block with a script call. gxui wraps title and
 * content containers in a TabPanel element whose DesignTimeTabs attribute comes from
 * getDesignTimeTabsValue. GetAbstractWebForm instead emits a tab layout with one page per child,
 * and IsVisibleProperty shows Class or Render depending on the root form's generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Drawing.Design;
using Jalnora.SELDAZO.Common;
using System.Windows.Forms;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Modules;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Tabs",false,"LanviRa.Resources.Icons, Tabs",typeof(LanviRa.Resources.Icons),InternalNameVisible=true,InternalNameDescription="ControlName")]
    [ControlDef("TabsTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Container, "{InternalName}_TabsTextBlock", true)]
    [ControlDef("TabsControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Container, "{InternalName}_TabsControl", true)]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {

        /// <summary>
        /// Stored in the property bag under "Class" and read through GetClassType;
        /// GetAbstractWebForm passes its string form as the tab layout's class.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [DefaultValue("Tab")]
        [BaseClassType(BaseClassTypesEnum.UserControlTSPanel)]
        public ClassType Class
        {
            get
            {
                return GetClassType(this, "Class");
            }
            set
            {
                this.SetPropertyValue("Class", value);
            }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [DefaultValue("Default")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { this.SetPropertyValue("Render", value); }
        }

        /// <summary>
        /// Class is visible only when the root form's generator is the enum default, and Render
        /// only when it is not, so exactly one of the two is shown. The root element is cast to
        /// WebFormNode, so any other root type throws; any other property name throws
        /// WebPanelDesignerException.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Class":
                    {
                        return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == default(WebFormGenerators_Enum));
                    }
                case "Render":
                    {
                        return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != default(WebFormGenerators_Enum));
                    }
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        public string GetWebForm(WebFormPart webFormPart)
        {

            StringBuilder sb = new StringBuilder();
            RenderEnum render = Render;
            // Only Default and gxui produce output; any other Render value returns an empty
            // string.
            if (render == RenderEnum.Default)
            {
                sb.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

                //tabs_names (div)
                bool tabSelected = true;
                // Each child is cast to TabNode here, so every child must be a TabNode or the loop
                // throws InvalidCastException.
                foreach (TabNode tabNode in this.Children)
                {
                    // The first tab's title gets the "selected" section and all later ones get
                    // "tab_desc", so the first tab starts as the chosen one.
                    if (tabSelected)
                    {
                        sb.Append(WebFormHelper.BeginSection("selected"));
                        tabSelected = false;
                    }
                    else
                    {
                        sb.Append(WebFormHelper.BeginSection("tab_desc"));
                    }
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", tabNode.Description));
                    sb.Append(WebFormHelper.EndSection());
                }
                // This section and the outer tabs_control section are both left open until the two
                // EndSection calls after the content loop; the first call closes this section and
                // the second closes the outer one.
                sb.Append(WebFormHelper.BeginSection("tabs_container"));

                // Children are cast to IWebFormGenerator here, so each child contributes its own
                // markup, wrapped in an unnamed section.
                foreach (IWebFormGenerator webFormGen in this.Children)
                {
                    sb.Append(WebFormHelper.BeginSection());
                    sb.Append(webFormGen.GetWebForm(webFormPart));
                    sb.Append(WebFormHelper.EndSection());
                }
                sb.Append(WebFormHelper.EndSection());
                sb.Append(WebFormHelper.EndSection());

                //layout GX
                Dictionary<String, Object> htmlBlockProperties = new Dictionary<String, Object>();
                htmlBlockProperties.Add("GxFormat", 2);
                // The text block output is used as a format string, so any {0} or {1} in it is
                // replaced by this node's InternalName or the object's name.
                sb.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", htmlBlockProperties), InternalName, FormDesignerPart.KBObject.Name);
            }
            else if (render == RenderEnum.gxui)
            { // gxui
                StringBuilder gxuiTabTitles = new StringBuilder();
                StringBuilder gxuiContent = new StringBuilder();
                // Unlike the Default branch, this loop filters with GetChildrenByType, so children
                // of other types are skipped rather than cast.
                foreach (TabNode tabNode in GetChildrenByType<TabNode>())
                {
                    // Title containers get the prefix "Title" so they pair with content by name: a
                    // tab named A yields TitleA for its title and A for its content.
                    gxuiTabTitles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tabNode.InternalName, tabNode.Description);
                    gxuiContent.AppendFormat("<container containerId=\"{0}\">{1}</container>", tabNode.InternalName, tabNode.GetWebForm(webFormPart));
                }
                // Arguments {0} and {3} fill the DesignTimeTabs and ControlName attributes, and
                // {1}{2} place all titles before all contents inside the panel.
                sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", this.getDesignTimeTabsValue(), gxuiTabTitles.ToString(), gxuiContent.ToString(), GetControlNameFromId("TabsControl"));
            }
            return sb.ToString();
        }



        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            //tabs_names (div)
            sb.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
            // Each child is cast to TabNode, and each tab page is named from the child's own
            // TabControl control, with its Description as the caption.
            foreach (TabNode tabNode in this.Children)
            {
                sb.Append(WebLayoutHelper.BeginTabPage(tabNode.GetControlNameFromId("TabControl"), tabNode.Description));
                sb.Append(tabNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTabPage());
            }
            sb.Append(WebLayoutHelper.EndTab());
            return sb.ToString();
        }
        /// <summary>
        /// Builds a JSON-style array with one object per TabNode child, in child order, where only
        /// the first is marked selected. With no TabNode children it returns "[]".
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            Boolean firstResponse = true;
            foreach (TabNode tabNode in GetChildrenByType<TabNode>())
            {
                bool tabSelected;
                if (firstResponse)
                {
                    tabSelected = true;
                    firstResponse = false;
                }
                else
                {
                    // The comma goes before every entry except the first, so the array never ends
                    // with a trailing comma.
                    sb.Append(",");
                    tabSelected = false;
                }
                string tabSelectedString;
                if (tabSelected)
                {
                    tabSelectedString = "true";
                }
                else
                {
                    tabSelectedString = "false";
                }

                // Doubled braces emit literal braces, and quotes are written as &quot; because the
                // array goes inside a double-quoted attribute. With tabs A and B the result is
                // [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...B...false}].
                sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, tabSelectedString);
            }
            sb.Append("]");
            return sb.ToString();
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
