/*
 * Designer node for a tabs control that turns its TabNode children into web form markup in one of
 * two shapes. GetWebForm picks the shape from Render. Default writes nested sections: a title
 * strip with the first tab marked selected, a container holding each child's own form, and a text
 * block whose script calls hideTabs. gxui wraps titles and bodies in a TabPanel element whose
 * DesignTimeTabs attribute comes from getDesignTimeTabsValue. GetAbstractWebForm builds a tab
 * layout styled by Class instead, and IsVisibleProperty shows Render only when the root form's
 * generator is not advantage and Class only when it is.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("TabsControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Configurable, "{InternalName}_TabsControl", true)]
    [ControlDef("TabsTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.Configurable, "{InternalName}_TabsTextBlock", true)]
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
        #region Node properties

        /// <summary>
        /// Visible only when the root form uses the advantage generator, and read by
        /// GetAbstractWebForm as the style of the whole tab layout.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Tab)]
        [DefaultValue("Tab")]
        public ClassType Class { get { return GetClassType(this, "Class"); } set { SetPropertyValue("Class", value); } }

        /// <summary>
        /// Chooses the branch in GetWebForm; any value other than Default or gxui makes GetWebForm
        /// return an empty string.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Default")]
        public RenderEnum Render { get { return GetPropertyValue<RenderEnum>("Render"); } set { SetPropertyValue("Render", value); } }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Any property name other than Render or Class throws, so a new property given the
        /// visibility resolver attribute needs its own branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.advantage;
            else if (propertyName == "Class")
                return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.advantage;
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder output = new StringBuilder();
            StringBuilder tabTitles, tabBodies;
            RenderEnum render = Render;

            if (render == RenderEnum.Default)
            {
                output.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

                bool first = true;
                // Every child is cast to TabNode in this loop, so under Default rendering all
                // children must be tabs.
                foreach (TabNode tab in Children)
                {
                    // Only the first tab's title section gets the "selected" class; every later
                    // one gets "tab_desc".
                    if (first)
                        output.Append(WebFormHelper.BeginSection("selected"));
                    else
                        output.Append(WebFormHelper.BeginSection("tab_desc"));
                    first = false;

                    output.Append(WebForm.TextBlock(string.Empty, "", tab.Description));
                    output.Append(WebFormHelper.EndSection());
                }

                output.Append(WebFormHelper.BeginSection("tabs_container"));

                // Bodies are written in the same order as the titles above, so the nth title
                // matches the nth body.
                foreach (IWebFormGenerator abstractChild in Children)
                {
                    output.Append(WebFormHelper.BeginSection());
                    output.Append(abstractChild.GetWebForm(webFormPart));
                    output.Append(WebFormHelper.EndSection());
                }

                // The first EndSection closes tabs_container and the second closes the outer
                // TabsControl section, so these two calls must stay in this order.
                output.Append(WebFormHelper.EndSection());
                output.Append(WebFormHelper.EndSection());

                Dictionary<string, object> textBlockProperties = new Dictionary<string, object>();
                textBlockProperties.Add("GxFormat", 2);
                // AppendFormat fills the {0} and {1} placeholders with the node's InternalName and
                // the name of the object that owns the designer part.
                output.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", textBlockProperties),
                                    InternalName,
                                    ((FormDesignerPart)FormDesignerPart).KBObject.Name);
            }
            else if (render == RenderEnum.gxui)
            {
                tabTitles = new StringBuilder();
                tabBodies = new StringBuilder();

                // This branch skips any child that is not a TabNode, whereas the Default branch
                // above requires every child to be one.
                foreach (TabNode abstractTab in GetChildrenByType<TabNode>())
                {
                    // A tab named "A" gets a title container "TitleA" and a body container "A",
                    // and "A" also appears as the id in DesignTimeTabs.
                    tabTitles.AppendFormat(@"<container containerId=""Title{0}"">{1}</container>", abstractTab.InternalName, abstractTab.Description);
                    tabBodies.AppendFormat(@"<container containerId=""{0}"">{1}</container>", abstractTab.InternalName, abstractTab.GetWebForm(webFormPart));
                }

                // The argument order is design-time tabs, titles, bodies, then control name, so
                // the titles are placed before the bodies inside the panel.
                output.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"" ControlName=""{3}"">{1}{2}</gxgxui.TabPanel>",
                                    getDesignTimeTabsValue(),
                                    tabTitles.ToString(),
                                    tabBodies.ToString(),
                                    GetControlNameFromId("TabsControl"));
            }

            return output.ToString();
        }

        #endregion

        #region IAbstractWebForm Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder output = new StringBuilder();

			// The tab layout opens with the control name and Class. Then comes one page per
			// TabNode child, named from that child's TabControl id. EndTab must follow the last
			// page.
			output.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
            foreach (TabNode childTab in Children.OfType<TabNode>())
            {
				output.Append(WebLayoutHelper.BeginTabPage(childTab.GetControlNameFromId("TabControl"), childTab.Description));
                output.Append(childTab.GetAbstractWebForm(webFormPart));
				output.Append(WebLayoutHelper.EndTabPage());
            }
			output.Append(WebLayoutHelper.EndTab());

            return output.ToString();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the DesignTimeTabs array from the TabNode children in order, with only the first
        /// one selected. With no tabs it returns "[]".
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder output = new StringBuilder();
            bool first = true;

            output.Append("[");
            foreach (TabNode child in GetChildrenByType<TabNode>())
            {
                // A comma goes before every entry except the first, so the array never has a
                // trailing comma.
                if (!first)
                    output.Append(",");

                string selected = "false";
                if (first)
                {
                    selected = "true";
                }
                // The JSON quotes are written as &quot; because the array ends up inside the
                // DesignTimeTabs attribute. Doubled braces emit literal braces through
                // AppendFormat. Two tabs "A" and "B" give
                // [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] once decoded.
                output.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, selected);
                first = false;
            }
            output.Append("]");

            return output.ToString();
        }

        #endregion

        #region BaseDesignerNode methods

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }

        #endregion
	}
}
