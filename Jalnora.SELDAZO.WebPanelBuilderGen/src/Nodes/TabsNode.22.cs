/*
 * Produces web-form markup for a tab container whose children are tab nodes, in one of two
 * concrete shapes chosen by the Render property or in an abstract layout form. GetWebForm
 * dispatches to a section-based layout or to a gxui TabPanel element, and both ask each child tab
 * for its own web form and wrap it. GetAbstractWebForm instead brackets each child's abstract form
 * with tab-page markers from WebLayoutHelper. Which of the Render and Class properties is shown
 * depends on the generator chosen on the root web form node, so the two are never visible
 * together.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Common.Collections;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;

    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible=true, InternalNameDescription="ControlName")]
    [ControlDef("TabsControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Internal, "{InternalName}_TabsControl", true)]
    [ControlDef("TabsTextBlock", ControlType_Enum.Object, ControlVisibilityType_Enum.Internal, "{InternalName}_TabsTextBlock", true)]
    public partial class TabsNode: BaseDesignerNode, INodeIsVisibleProperty, IWebFormGenerator, IAbstractWebFormGenerator
    {
        #region Properties
        [NodePropertyDefinition()]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Tab")]
        [BaseClassType(BaseClassTypesEnum.TabPanelImpl)]
        public ClassType Class
        {
            get { return (ClassType)GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Default")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }
        #endregion

        #region IsVisibleProperty
        /// <summary>
        /// Visibility is read from the root element cast to WebFormNode. Render is shown only when
        /// that generator is not DataHandler, and Class only when it is. Any other property name
        /// throws, so a new property that uses this resolver needs its own branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return ((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.DataHandler;
            else if (propertyName == "Class")
                return ((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator == WebFormGenerators_Enum.DataHandler;
            else
                throw new WebPanelDesignerException((string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path)));
        }
        #endregion

        #region IWebFormGenerator
        public string GetWebForm(WebFormPart webFormPart)
        {
            // A Render value other than Default or gxui produces an empty string rather than an
            // error.
            switch (this.Render)
            {
                case RenderEnum.Default:
                    return GetWebFormForLayout(webFormPart);
                case RenderEnum.gxui:
                    return GetWebFormForGxUI(webFormPart);
                default:
                    return string.Empty;
            }
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder content = new StringBuilder();
            content.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));

            // The foreach casts every child to TabNode, so a child of any other type raises an
            // InvalidCastException.
            foreach (TabNode tab in this.Children)
            {
                content.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
                content.Append(tab.GetAbstractWebForm(webFormPart));
                content.Append(WebLayoutHelper.EndTabPage());
            }

            content.Append(WebLayoutHelper.EndTab());

            return content.ToString();
        }

        /// <summary>
        /// Two passes over the children: the first writes a header section per tab holding its
        /// description, the second writes a tabs_container section with one inner section per
        /// child's web form.
        /// </summary>
        private string GetWebFormForLayout(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();

            webForm.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

            // Only the first child gets the selected section class; later children get tab_desc.
            bool selected = true;
            foreach (TabNode child in this.Children)
            {
                if (selected)
                {
                    webForm.Append(WebFormHelper.BeginSection("selected"));
                    selected = false;
                }
                else
                    webForm.Append(WebFormHelper.BeginSection("tab_desc"));

                webForm.Append(WebForm.TextBlock(string.Empty, "", child.Description));

                webForm.Append(WebFormHelper.EndSection());
            }

            webForm.Append(WebFormHelper.BeginSection("tabs_container"));

            foreach (IWebFormGenerator child in this.Children)
            {
                webForm.Append(WebFormHelper.BeginSection());
                webForm.Append(child.GetWebForm(webFormPart));
                webForm.Append(WebFormHelper.EndSection());
            }
            // The first EndSection closes tabs_container and the second closes the outer
            // tabs_control section opened at the top.
            webForm.Append(WebFormHelper.EndSection());
            webForm.Append(WebFormHelper.EndSection());

            // The text block is used as a format string, so its {0} and {1} placeholders, if
            // present, are filled with the node's InternalName and the KB object's name. The
            // script calls hideTabs() after the sections exist.
            webForm.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", new Dictionary<string, object> { { "GxFormat", 2 } }), this.InternalName, this.FormDesignerPart.KBObject.Name);

            return webForm.ToString();
        }

        private string GetWebFormForGxUI(WebFormPart webFormPart)
        {
            StringBuilder content = new StringBuilder();
            StringBuilder titles = new StringBuilder();

            // Unlike the layout path, only children of type TabNode are visited here, so other
            // children are skipped silently.
            foreach (TabNode child in this.GetChildrenByType<TabNode>())
            {
                // Titles and contents are built in step, so the title container Title{name} and
                // the content container {name} for each tab share the same InternalName.
                titles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", child.InternalName, child.Description);
                content.AppendFormat("<container containerId=\"{0}\">{1}</container>", child.InternalName, child.GetWebForm(webFormPart));
            }

            // Format arguments map as {0} design-time tab JSON, {1} all title containers, {2} all
            // content containers and {3} the TabsControl name. For example, tabs A and B give
            // TitleA and TitleB followed by A and B.
            return string.Format("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), titles.ToString(), content.ToString(), this.GetControlNameFromId("TabsControl"));
        }

        private string getDesignTimeTabsValue()
        {
            StringBuilder designTimeTabs = new StringBuilder();
            designTimeTabs.Append("[");

            // The flag does double duty: it marks the first tab as selected and suppresses the
            // comma before the first entry, so three tabs yield entries separated by two commas.
            bool selected = true;
            foreach (TabNode child in this.GetChildrenByType<TabNode>())
            {
                if (!selected)
                    designTimeTabs.Append(",");
                // Braces are doubled to emit literal JSON braces. The quotes are written as &quot;
                // because the whole array is placed inside the double-quoted DesignTimeTabs
                // attribute. For example, two tabs A and B give
                // [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] once unescaped.
                designTimeTabs.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, selected ? "true" : "false");
                selected = false;
            }
            designTimeTabs.Append("]");
            return designTimeTabs.ToString();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }
        #endregion
    }
}
