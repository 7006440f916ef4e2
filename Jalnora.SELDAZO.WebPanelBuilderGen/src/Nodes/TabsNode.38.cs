/*
 * Turns a tab-control node in the web panel designer into form markup in three ways, each of which
 * walks this node's children as tabs. GetWebForm produces runtime markup. With Render set to
 * Default it writes nested sections plus a script text block. With gxui it writes one TabPanel
 * element whose design-time tab list comes from getDesignTimeTabsValue. GetAbstractWebForm
 * produces web-layout tab markup styled by Class. Class and Render live in the node's property
 * bag, and IsVisibleProperty shows exactly one of them, chosen by the root WebFormNode's
 * generator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TabsTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Read_Write, "{InternalName}_TabsTextBlock", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TabsControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Read_Write, "{InternalName}_TabsControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription="ControlName")]
    public partial class TabsNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
    {
       
        #region "Read-Write" properties

        [DefaultValue("Tab")]
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.WebLayout)]
        [Category("Appearance")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        public ClassType Class
        {
            get { return GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [DefaultValue("Default")]
        [Category("Appearance")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        #endregion

        /// <summary>
        /// Render is shown only when the root form's generator is HTML, and Class only when it is
        /// not, so the two are never visible together.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return (((this.FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML);
            if(propertyName == "Class")
                return !(((this.FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML);

             // Any other property name means this node has no resolver for it, so it throws with a
             // message carrying the name and this node's Path.
             throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// If Render is neither Default nor gxui, neither branch runs and an empty string is
        /// returned.
        /// </summary>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();

            var render = this.Render;
            if (render == RenderEnum.Default)
            {
                // Opens the outer tabs_control section, named by the control name of the
                // TabsControl definition; it stays open until the second EndSection after the
                // content loop.
                result.AppendFormat(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"), System.Array.Empty<object>());

                // The first tab's header section gets the class selected and every later one gets
                // tab_desc, so for tabs A, B, C the classes come out selected, tab_desc, tab_desc.
                bool firstTab = true;
                // The cast in foreach expects every child to be a TabNode; a child of another type
                // throws InvalidCastException.
                foreach (TabNode tab in this.Children)
                {
                    if (firstTab)
                    {
                        result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("selected"));
                        firstTab = false;
                    }
                    else
                    {
                        result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("tab_desc"));
                    }
                    result.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", tab.Description));
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }

                // A second pass over the same children wraps each child's own web form in an
                // unnamed section, so content blocks follow the same order as the headers above.
                result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("tabs_container"));
                foreach (IWebFormGenerator child in this.Children)
                {
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
                    result.Append(child.GetWebForm(webFormPart));
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                // The first EndSection closes tabs_container and the next one closes the outer
                // tabs_control section.
                result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                Dictionary<string, object> attributes = new Dictionary<string, object>();
                attributes.Add("GxFormat", WebVarTextBlock_Enum.Literal);
                // The TabsTextBlock holds a hideTabs() script marked Literal, placed after all
                // sections. Its markup is used as a format string, with InternalName as {0} and
                // the KB object name as {1}.
                result.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", attributes), this.InternalName, this.FormDesignerPart.KBObject.Name);
            }
            else if (render == RenderEnum.gxui)
            {
                StringBuilder TabsTitleContainer = new StringBuilder();
                StringBuilder TabsContentContainer = new StringBuilder();

                // Both builders are filled in one loop, so title container TitleX and content
                // container X stay paired for each TabNode X.
                foreach (TabNode tabNode in this.GetChildrenByType<TabNode>())
                {
                    TabsTitleContainer.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tabNode.InternalName, tabNode.Description);
                    TabsContentContainer.AppendFormat("<container containerId=\"{0}\">{1}</container>", tabNode.InternalName, tabNode.GetWebForm(webFormPart));
                }

                // Format slots are {0} design-time tab JSON, {1} titles, {2} contents and {3}
                // control name, so changing the argument order changes which text lands in each
                // attribute.
                result.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), TabsTitleContainer.ToString(), TabsContentContainer.ToString(), GetControlNameFromId("TabsControl"));
            }

            return result.ToString();
        }

        /// <summary>
        /// Each child becomes a tab page named by that tab's own TabControl control name and titled
        /// by its Description, with its abstract web form nested between BeginTabPage and
        /// EndTabPage.
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();

            // The Class value is passed to BeginTab as a string.
            result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), this.Class.ToString()));

            foreach (TabNode tab in this.Children)
            {
                result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
                result.Append(tab.GetAbstractWebForm(webFormPart));
                result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTabPage());
            }

            result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTab());
            return result.ToString();
        }

        private string getDesignTimeTabsValue()
        {
            StringBuilder result = new StringBuilder();

            // With no TabNode children the loop never runs and the result is [].
            result.Append("[");

            bool firstTab = true;

            foreach (TabNode tabNode in this.GetChildrenByType<TabNode>())
            {
                // A comma goes before every entry except the first, so no trailing comma is
                // written.
                if (!firstTab)
                {
                    result.Append(",");
                }
                string selected = "false";
                // Only the first TabNode is marked selected, matching the selected section in the
                // Default render.
                if (firstTab)
                {
                    selected = "true";
                    firstTab = false;
                }

                // The JSON goes inside a double-quoted attribute, so quotes are written as &quot;,
                // and braces are doubled for AppendFormat. For tabs A and B the value is
                // [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] before escaping.
                result.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, selected);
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
