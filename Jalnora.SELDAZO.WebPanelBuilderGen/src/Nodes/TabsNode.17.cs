/*
 * Builds the designer node for a tab container in a web panel. It turns its TabNode children into
 * web form markup, or into an abstract layout form. The root WebFormNode's generator decides which
 * appearance property is shown: Class or Render. In GetWebForm, Render picks the output. Custom
 * writes a title section per tab, then a content section per tab, then a script text block. gxui
 * writes one TabPanel element with title and content containers and a DesignTimeTabs array from
 * getDesignTimeTabsValue. GetAbstractWebForm ignores Render and wraps each child in tab page
 * markup.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.ComponentModel;
    using Jalnora.Udm.Framework;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Entities;
    using Jalnora.Genexus.Common.Interfaces;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Architecture.Common.Services;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.Common.Entities;
    using Jalnora.SELDAZO.Common.Properties;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.Common.Properties;
    using Jalnora.Common.Collections;
    using LanviRa.Resources;
    using Jalnora.Genexus.Common.Helpers;

    [NodeDefinition(
       "Tabs",
       false,
       "LanviRa.Resources.Icons, Tabs",
       typeof(LanviRa.Resources.Icons),
       InternalNameVisible = true,
       InternalNameDescription = "ControlName"
   )]
    [ControlDef("TabsControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsControl")]
    [ControlDef("TabsTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsTextBlock")]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        /// <summary>
        /// Shown only when the root form's generator is gxChoosen, as decided by IsVisibleProperty;
        /// GetAbstractWebForm uses its name as the tab class.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Tab)]
        [DefaultValue("Tab")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType Class
        {
            get { return (ClassType)GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Shown only when the root form's generator is not gxChoosen, so in the designer it is
        /// never visible together with Class.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Default")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RenderEnum Render
        {
            get { return this.GetPropertyValue<RenderEnum>("Render"); }
            set { this.SetPropertyValue("Render", value); }
        }

        /// <summary>
        /// The Render and Class checks are exact opposites, so exactly one of the two properties is
        /// visible; any other property name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.gxChoosen;
            if (propertyName == "Class")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.gxChoosen;
            else throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public String GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Marks the first child so only its title section gets the "selected" class and every
            // later title gets "tab_desc".
            bool first = true;

            StringBuilder tabtitles = new StringBuilder();
            StringBuilder tabcontains = new StringBuilder();

            switch (Render)
            {
                case RenderEnum.Custom:
                    sb.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

                    // Each child is cast to TabNode here, so this loop expects every child of the
                    // node to be a tab.
                    foreach (TabNode child in this.Children)
                    {
                        if (first)
                        {
                            sb.Append(WebFormHelper.BeginSection("selected"));
                            first = false;
                        }
                        else
                            sb.Append(WebFormHelper.BeginSection("tab_desc"));
                        // The title section holds only a text block with the tab's Description.
                        sb.Append(WebForm.TextBlock(string.Empty, "", child.Description));

                        sb.Append(WebFormHelper.EndSection());
                    }

                    // This second pass writes the content sections in the same child order as the
                    // titles, so titles and contents match by position.
                    sb.Append(WebFormHelper.BeginSection("tabs_container"));
                    foreach (IWebFormGenerator child in this.Children)
                    {
                        sb.Append(WebFormHelper.BeginSection());
                        sb.Append(child.GetWebForm(webFormPart));
                        sb.Append(WebFormHelper.EndSection());
                    }
                    sb.Append(WebFormHelper.EndSection());
                    // Closes the outer tabs_control section opened at the start of the Custom
                    // case.
                    sb.Append(WebFormHelper.EndSection());

                    Dictionary<string, object> prop = new Dictionary<string, object>();
                    prop.Add("GxFormat", 2);
                    // The text block's output is used as a format string, so any {0} and {1} in it
                    // become this node's InternalName and the object's name.
                    sb.AppendFormat(WebForm.TextBlock((this.GetControlNameFromId("TabsTextBlock")), "", "<script type=\"text/javascript\">hideTabs();</script>", prop), this.InternalName, this.FormDesignerPart.KBObject.Name);
                    break;
                case RenderEnum.gxui:
                    {
                        // Collects titles and contents separately. A tab with InternalName Tab1
                        // yields a title container with id TitleTab1 and a content container with
                        // id Tab1.
                        foreach (TabNode child in this.GetChildrenByType<TabNode>())
                        {
                            tabcontains
                                .AppendFormat("<container containerId=\"{0}\">{1}</container>",
                                                child.InternalName,
                                                child.GetWebForm(webFormPart));

                            tabtitles
                                .AppendFormat("<container containerId=\"Title{0}\">{1}</container>",
                                                child.InternalName,
                                                child.Description);
                        }

                        // Placeholder {0} is the tab array, {1} the titles, {2} the contents and
                        // {3} the control name, so all titles come before all contents.
                        sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>",
                           getDesignTimeTabsValue(),
                           tabtitles.ToString(),
                           tabcontains.ToString(),
                           this.GetControlNameFromId(("TabsControl")));
                        break;
                    }
            }

            // For any Render value other than Custom and gxui, neither case runs and the result is
            // an empty string.
            return sb.ToString();
        }
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), ((ClassType)Class).ToString()));

            foreach (TabNode child in this.Children)
            {
                // The tab page's control name comes from the child's own TabControl id, not from
                // this node.
                sb.Append(WebLayoutHelper.BeginTabPage(child.GetControlNameFromId("TabControl"), child.Description));
                sb.Append(child.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTabPage());
            }

            sb.Append(WebLayoutHelper.EndTab());

            return sb.ToString();
        }

        /// <summary>
        /// Builds the DesignTimeTabs array, one id and selected pair per TabNode child, with only
        /// the first marked "true". Tabs A and B give
        /// [{&amp;quot;id&amp;quot;:&amp;quot;A&amp;quot;,&amp;quot;selected&amp;quot;:&amp;quot;true&amp;quot;},{&amp;quot;id&amp;quot;:&amp;quot;B&amp;quot;,&amp;quot;selected&amp;quot;:&amp;quot;false&amp;quot;}].
        /// With no tabs the result is [].
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder sb = new StringBuilder();
            bool isinitial = true;
            sb.Append("[");
            foreach (TabNode tab in this.GetChildrenByType<TabNode>())
            {
                // A comma goes before every entry except the first, so the array has no trailing
                // comma.
                if (!isinitial)
                    sb.Append(",");
                if (isinitial)
                {
                    string isselected = "true";

                    // The quotes are written as &quot; because the JSON array is placed inside a
                    // double-quoted XML attribute.
                    sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tab.InternalName, isselected);
                    isinitial = false;
                }
                else
                    sb.Append("{&quot;id&quot;:&quot;" + tab.InternalName + "&quot;,&quot;selected&quot;:&quot;false&quot;}");
            }
            sb.Append("]");
            return sb.ToString();
        }
        public override int GetHelpPageId() { return 19924; }
    }
}
