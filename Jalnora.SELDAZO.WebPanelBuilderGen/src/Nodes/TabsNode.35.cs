/*
 * Turns a tabs node and its TabNode children into web form markup for a web panel designer.
 * GetWebForm picks one of two outputs by Render. The Default output is nested sections holding a
 * title strip, one container per tab and a script text block. The gxui output is a TabPanel
 * element whose tab list comes from getDesignTimeTabsValue. GetAbstractWebForm instead emits a tab
 * control with one page per child, styled by Class. IsVisibleProperty shows Render only when the
 * root form's generator is not KB and Class only when it is.
 */
using System.ComponentModel;

using Jalnora.Architecture.Common.Categories;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Factory;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Serialization.ObjectDefinitions;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using AbstractWebForm = Jalnora.Genexus.Common.Parts.WebFormPart;
using LanviRa.Resources;
using Jalnora.Genexus.Common.SDO.Language.JavaScriptMini;
using Jalnora.Architecture.Common.Description;
using System.Text;

using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Treeview;
using Jalnora.SELDAZO.Common.Base;
using Jalnora.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Loaders;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("TabsTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAndRequired, "{InternalName}_TabsTextBlock", true)]
    [ControlDef("TabsControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAndRequired, "{InternalName}_TabsControl", true)]
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {

        /// <summary>
        /// Stored in the property bag under the "Class" key and read back through GetClassType.
        /// Only GetAbstractWebForm uses it, as the tab control's class name.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.Tab)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue("Tab")]
        [Category("Appearance")]
        public ClassType Class
        {
            get
            {
                return GetClassType(this, "Class");
            }
            set
            {
                SetPropertyValue("Class", value);
            }
        }

        /// <summary>
        /// Stored under the "Render" key. It selects the branch that GetWebForm takes.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue("Default")]
        [Category("Appearance")]
        public RenderEnum Render
        {
            get
            {
                return GetPropertyValue<RenderEnum>("Render");
            }

            set
            {
                SetPropertyValue("Render", value);
            }
        }




        #region IWebFormContruct Members

        /// <summary>
        /// Both known properties depend on the root WebFormNode's generator, so exactly one of them
        /// is visible at a time. Any other property name throws WebPanelDesignerException with the
        /// name and this node's path. Every property that uses this resolver must therefore be
        /// handled here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.KB);
            else if (propertyName == "Class")
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KB);
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// If Render has a value other than Default or gxui, no case matches and an empty string is
        /// returned.
        /// </summary>
        public string GetWebForm(AbstractWebForm webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            RenderEnum renderValue = this.Render;

            switch (renderValue)
            {
                case RenderEnum.Default:
                    {
                        // Opens the outer section, named from the TabsControl control id. The
                        // second EndSection after the tab containers closes it.
                        webForm.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

                        bool first = true;

                        // Each child is cast to TabNode, so a child of any other type throws
                        // InvalidCastException here.
                        foreach (BaseDesignerNode child in this.Children)
                        {
                            TabNode item = (TabNode)child;

                            // Only the first tab's title gets the "selected" section. For three
                            // tabs the titles open with selected, tab_desc, tab_desc.
                            if (first)
                            {
                                webForm.Append(WebFormHelper.BeginSection("selected"));
                                first = false;
                            }
                            else
                                webForm.Append(WebFormHelper.BeginSection("tab_desc"));

                            // The title is a text block with no control name whose text is the
                            // tab's Description.
                            webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", item.Description));
                            webForm.Append(WebFormHelper.EndSection());
                        }

                        webForm.Append(WebFormHelper.BeginSection("tabs_container"));

                        // A second pass in the same child order, so title i lines up with
                        // container i.
                        foreach (BaseDesignerNode child in this.Children)
                        {
                            webForm.Append(WebFormHelper.BeginSection());
                            webForm.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
                            webForm.Append(WebFormHelper.EndSection());
                        }

                        // This closes tabs_container. The next EndSection closes the outer
                        // tabs_control section.
                        webForm.Append(WebFormHelper.EndSection());
                        webForm.Append(WebFormHelper.EndSection());

                        Dictionary<string, object> gxTags = new Dictionary<string, object>();
                        gxTags.Add("GxFormat", 2);
                        // The text block holding the hideTabs() script comes after the outer
                        // section. AppendFormat fills any {0} and {1} in the returned markup with
                        // this node's InternalName and the KB object's name.
                        webForm.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", gxTags),
                            this.InternalName, this.FormDesignerPart.KBObject.Name);

                        break;
                    }
                case RenderEnum.gxui:
                    {
                        StringBuilder titles = new StringBuilder();
                        StringBuilder containers = new StringBuilder();

                        // Only TabNode children are taken, so other children are skipped here
                        // instead of failing. Titles and containers are built separately so that
                        // all titles come before all containers. For a tab named General this
                        // gives container ids TitleGeneral and General.
                        foreach (TabNode item in this.GetChildrenByType<TabNode>())
                        {
                            titles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>",
                                item.InternalName,
                                item.Description);

                            containers.AppendFormat("<container containerId=\"{0}\">{1}</container>",
                                item.InternalName,
                                item.GetWebForm(webFormPart));
                        }

                        // The placeholders are {0} the design-time tab list, {1} the titles, {2}
                        // the containers and {3} the control name. Doubled quotes in the verbatim
                        // string produce literal quotes.
                        webForm.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"" ControlName=""{3}"">{1}{2}</gxgxui.TabPanel>",
                            this.getDesignTimeTabsValue(), titles.ToString(), containers.ToString(), GetControlNameFromId("TabsControl"));

                        break;
                    }
            }

            return webForm.ToString();
        }



        /// <summary>
        /// Used on the KB generator path. Each child becomes a tab page named from its own
        /// TabControl control id and captioned with its Description. The Begin and End calls must
        /// stay paired for the tab markup to nest correctly.
        /// </summary>
        public string GetAbstractWebForm(AbstractWebForm webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), this.Class.ToString()));

            foreach (BaseDesignerNode child in this.Children)
            {
                TabNode item = (TabNode)child;
                webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTabPage(item.GetControlNameFromId("TabControl"), item.Description));
                webForm.Append(item.GetAbstractWebForm(webFormPart));
                webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTabPage());
            }

            webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTab());

            return webForm.ToString();
        }

        #endregion

        /// <summary>
        /// Builds the list for the DesignTimeTabs attribute, with the first TabNode marked as
        /// selected. With no TabNode children the result is "[]".
        /// </summary>
        string getDesignTimeTabsValue()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            bool first = true;
            foreach (TabNode child in this.GetChildrenByType<TabNode>())
            {
                // The comma goes before every entry except the first, so the list never has a
                // trailing comma.
                if (!first)
                    sb.Append(",");

                // The doubled braces put literal braces into the output. Quotes are written as
                // &quot; because the list goes inside an XML attribute. For tabs A and B this
                // gives
                // [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{&quot;id&quot;:&quot;B&quot;,&quot;selected&quot;:&quot;false&quot;}].
                sb.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, first ? "true" : "false");
                first = false;
            }
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Overrides the base node's help page lookup with a fixed id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
