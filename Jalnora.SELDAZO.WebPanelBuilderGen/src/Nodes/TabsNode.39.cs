/*
 * Turns a tab group and its TabNode children into web form markup in one of two styles.
 * IsVisibleProperty shows Class only when the root WebFormNode uses the GeneXus generator, and
 * shows Render otherwise. GetWebForm follows Render: Default writes nested sections of titles and
 * bodies plus a script text block, and gxui writes a TabPanel whose DesignTimeTabs list comes from
 * getDesignTimeTabsValue. GetAbstractWebForm wraps each child's own abstract form in a tab page.
 * Each child renders its own content, and this node supplies only the surrounding tab structure.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Commands;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Data;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDefAttribute("TabsTextBlock", ControlType_Enum.TextBlockControl, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_TabsTextBlock", true)]
    [ControlDefAttribute("TabsControl", ControlType_Enum.TextBlockControl, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_TabsControl", true)]
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible=true, InternalNameDescription="ControlName")]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        /// <summary>
        /// Stored in the property bag under "Class". GetAbstractWebForm passes its string form to
        /// the tab layout, so it only matters for the abstract form.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.WebUserControl)]
        [NodePropertyDefinitionAttribute()]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Category("Appearance")]                
        [DefaultValue("Tab")]
        public ClassType Class
        {
            get { return (ClassType)GetClassType(this, "Class"); }
            set { this.SetPropertyValue("Class", value); }
        }
        /// <summary>
        /// Chooses the branch in GetWebForm. A value other than Default or gxui gives an empty
        /// string.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [NodePropertyDefinitionAttribute()]                                    
        [Category("Appearance")]                
        [DefaultValue("Default")]
        public TabsNode.RenderEnum Render
        {
            get { return (TabsNode.RenderEnum)this.GetPropertyValue<RenderEnum>("Render"); }
            set { this.SetPropertyValue("Render", value); }
        }

        /// <summary>
        /// Class and Render never show together: for a given generator, exactly one of them is
        /// visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Class")
            {
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus);
            }
            else if (propertyName == "Render")
            {
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus);
            }
            else
            {
                // Every property that names this resolver must be handled above, or showing it in
                // the grid throws.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Render == TabsNode.RenderEnum.Default)
            {
                sb.AppendFormat (WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

                // Only the first title gets the "selected" section and the rest get "tab_desc", so
                // the first tab starts out as the active one.
                bool isFirstTab = true;
                // The typed foreach casts each child, so every child must be a TabNode or this
                // loop throws.
                foreach (TabNode tabNode in this.Children)
                {
                    if (isFirstTab)
                    {
                        sb.Append(WebFormHelper.BeginSection("selected"));
                        isFirstTab = false;
                    }
                    else
                    {
                        sb.Append(WebFormHelper.BeginSection("tab_desc"));
                    }
                    sb.Append(WebForm.TextBlock(string.Empty, "", tabNode.Description));
                    sb.Append(WebFormHelper.EndSection());
                }

                sb.Append(WebFormHelper.BeginSection("tabs_container"));
                // Bodies are written in the same child order as the titles, so the nth title pairs
                // with the nth body. Each child must implement IWebFormGenerator.
                foreach (BaseDesignerNode node in this.Children)
                {
                    sb.Append(WebFormHelper.BeginSection());                        
                    sb.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
                    sb.Append(WebFormHelper.EndSection());                        
                }
                // The first EndSection closes tabs_container and the second closes the outer
                // tabs_control section.
                sb.Append(WebFormHelper.EndSection());
                sb.Append(WebFormHelper.EndSection());

                Dictionary<string, object> options = new Dictionary<string, object>();
                options.Add("GxFormat", 2);

                // The text block markup is used as a format string, with the node's internal name
                // as {0} and the object name as {1}.
                sb.AppendFormat(WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", options), this.InternalName, this.FormDesignerPart.KBObject.Name);
            }
            else if (this.Render == TabsNode.RenderEnum.gxui)
            {
                // Two buffers let every title be written before every body inside the TabPanel,
                // while a single loop fills both.
                StringBuilder sbTabs = new StringBuilder();
                StringBuilder sbContainers = new StringBuilder();
                foreach (TabNode tabNode in this.GetChildrenByType<TabNode>())
                {
                    // For a tab named A, the title container id is "TitleA" and the body container
                    // id is "A", so each title and body are linked by the tab's internal name.
                    sbTabs.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tabNode.InternalName, tabNode.Description);
                    sbContainers.AppendFormat("<container containerId=\"{0}\">{1}</container>", tabNode.InternalName, tabNode.GetWebForm(webFormPart));
                }

                // Placeholders: {0} is the JSON tab list, {1} the title containers, {2} the body
                // containers and {3} the control name.
                sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", this.getDesignTimeTabsValue(), sbTabs.ToString(), sbContainers.ToString(), this.GetControlNameFromId("TabsControl"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a tab control from Class, then wraps each child in a tab page named after the
        /// child's TabControl id and titled with its description.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()));
            foreach (TabNode tabNode in this.Children)
            {
                sb.Append(WebLayoutHelper.BeginTabPage(tabNode.GetControlNameFromId("TabControl"), tabNode.Description ));
                sb.Append(tabNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTabPage());
            }
            sb.Append(WebLayoutHelper.EndTab());
            return sb.ToString();
        }

        /// <summary>
        /// Builds the JSON array for DesignTimeTabs and marks only the first tab as selected. With
        /// no TabNode children it returns "[]".
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");

            bool isFirstTab = true;
            foreach (TabNode tabNode in this.GetChildrenByType<TabNode>())
            {
                // A comma goes before every entry but the first, so the array has no trailing
                // separator.
                if (!isFirstTab) sb.Append(",");

                string selected = (isFirstTab) ? "true" : "false";
                // Double braces produce literal JSON braces. Quotes are written as &quot; because
                // the array goes into the DesignTimeTabs attribute. For example, tabs A and B give
                // [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{&quot;id&quot;:&quot;B&quot;,&quot;selected&quot;:&quot;false&quot;}].
                sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, selected);

                isFirstTab = false;
            }

            sb.Append("]");

            return sb.ToString();
        }
        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
