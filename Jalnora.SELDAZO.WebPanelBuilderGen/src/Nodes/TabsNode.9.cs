/*
 * Builds the web form markup for a tab set from its TabNode children, in one of two shapes chosen
 * by the Render property. The gxui shape is a single TabPanel control that holds all tab titles
 * first and then all tab contents. The Default shape is nested sections: a strip of tab
 * descriptions, a container with each child's content, and a text block script that calls
 * hideTabs. GetAbstractWebForm builds tab markup from WebLayoutHelper and the Class property
 * instead. Each child tab supplies its own content, and the root WebFormNode's generator decides
 * which of Render and Class the property grid shows.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("TabsControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Detail, "{InternalName}_TabsControl", true)]
    [ControlDef("TabsTextBlock", ControlType_Enum.Section, ControlVisibilityType_Enum.Detail, "{InternalName}_TabsTextBlock", true)]
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription="ControlName")]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        #region Properties

        /// <summary>
        /// Gets or sets the node class.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Generic)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Tab")]
        public ClassType Class
        {
            get { return GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Gets or sets the render type.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Default")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        #endregion

        #region INodeIsVisibleProperty implementation

        /// <summary>
        /// Determines whether the property is visible in the property grid.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyBag">The  IPropertyBag instance.</param>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only Render and Class have a visibility rule here. Any other property name throws,
            // so adding a property with a visibility resolver needs a new case.
            switch (propertyName)
            {
                case "Render":
                    // Render and Class test the same generator value in opposite ways, so exactly
                    // one of the two is visible at any time.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;
                case "Class":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
                default:
                    //don't let errors pass silently; this will expose missing visibility implementations for other properties
                    throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        #endregion

        #region IWebFormGenerator pattern implementation

        /// <summary>
        /// Gets the web form.
        /// </summary>
        /// <param name="webFormPart">The web form part reference.</param>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder rtnString = new StringBuilder();

            var render = this.Render;

            // Render is read once. Any value other than gxui or Default falls through both
            // branches and returns an empty string.
            if (render == RenderEnum.gxui)
            {
                var sectionString = new StringBuilder();
                var divString = new StringBuilder();

                // Titles and contents go into separate builders because the TabPanel needs all
                // title containers before all content containers. Tabs A and B give TitleA,
                // TitleB, then A, B.
                foreach (TabNode tn in this.GetChildrenByType<TabNode>())
                {
                    divString.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tn.InternalName, tn.Description);
                    sectionString.AppendFormat("<container containerId=\"{0}\">{1}</container>", tn.InternalName, tn.GetWebForm(webFormPart));
                }

                // Placeholder order differs from argument position: {0} is the design-time tabs
                // JSON, {1} the titles, {2} the contents and {3} the control name.
                rtnString.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), divString.ToString(), sectionString.ToString(), this.GetControlNameFromId("TabsControl"));
            }
            else if (render == RenderEnum.Default)
            {
                rtnString.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));
                // Only the first tab gets the "selected" section and every later one gets
                // "tab_desc". With three tabs the result is selected, tab_desc, tab_desc.
                bool selected = true;
                // The foreach casts every child to TabNode, so a child of any other type throws
                // InvalidCastException here.
                foreach (TabNode tn in this.Children)
                {
                    if (selected)
                    {
                        rtnString.Append(WebFormHelper.BeginSection("selected"));
                        selected = false;
                    }
                    else
                        rtnString.Append(WebFormHelper.BeginSection("tab_desc"));
                    rtnString.Append(WebForm.TextBlock(string.Empty, "", tn.Description));
                    rtnString.Append(WebFormHelper.EndSection());
                }
                rtnString.Append(WebFormHelper.BeginSection("tabs_container"));

                // A second pass over the same children writes each child's content in its own
                // section, in the same order as the descriptions above.
                foreach (BaseDesignerNode child in this.Children)
                {
                    // A child that does not implement IWebFormGenerator gives null here, and the
                    // call below then throws.
                    IWebFormGenerator wfg = child as IWebFormGenerator;
                    rtnString.Append(WebFormHelper.BeginSection());
                    rtnString.Append(wfg.GetWebForm(webFormPart));
                    rtnString.Append(WebFormHelper.EndSection());
                }
                // The first EndSection closes tabs_container and the second closes the outer
                // TabsControl section.
                rtnString.Append(WebFormHelper.EndSection());
                rtnString.Append(WebFormHelper.EndSection());

                var textBlockParameters = new Dictionary<string, object>();
                textBlockParameters.Add("GxFormat", 2);
                // The text block string is used as a format string, with InternalName as {0} and
                // the object name as {1}. Any braces it contains would be read as format items.
                rtnString.AppendFormat(WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", textBlockParameters), this.InternalName, this.FormDesignerPart.KBObject.Name);
            }

            return rtnString.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator pattern implementation

        /// <summary>
        /// Gets the abstract web form.
        /// </summary>
        /// <param name="webFormPart">The web form part.</param>
        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder rtnString = new StringBuilder();

            rtnString.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), this.Class.ToString()));

            // OfType skips children that are not TabNode, unlike the Default branch of GetWebForm.
            foreach (TabNode tn in this.Children.OfType<TabNode>())
            {
                rtnString.Append(WebLayoutHelper.BeginTabPage(tn.GetControlNameFromId("TabControl"), tn.Description));
                rtnString.Append(tn.GetAbstractWebForm(webFormPart));
                rtnString.Append(WebLayoutHelper.EndTabPage());
            }

            rtnString.Append(WebLayoutHelper.EndTab());

            return rtnString.ToString();
        }

        #endregion
        #region - Design time tabs

        /// <summary>
        /// Gets the design time tabs value.
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            StringBuilder sb = new StringBuilder();
            // The first flag controls both the comma separator and which entry is marked selected,
            // so only the first tab is selected.
            bool first = true;

            sb.Append("[");

            foreach (TabNode tn in this.GetChildrenByType<TabNode>())
            {
                if (!first)
                    sb.Append(",");
                string selected = first ? "true" : "false";
                // Quotes are written as &quot; because this JSON goes inside a double-quoted
                // attribute. Two tabs "A" and "B" give
                // [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...&quot;B&quot;...&quot;false&quot;}].
                sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tn.InternalName, selected);
                first = false;
            }

            // With no TabNode children the result is "[]".
            sb.Append("]");

            return sb.ToString();
        }
        #endregion
        
        /// <summary>
        /// Returns a fixed help page number for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
