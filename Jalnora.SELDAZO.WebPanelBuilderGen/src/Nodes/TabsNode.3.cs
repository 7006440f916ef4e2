/*
 * Turns a designer tab group into web form markup. GetWebForm picks its output from the Render
 * property: Default writes nested sections (a title row with one block per child tab, then a
 * container with each child's form) followed by a script text block, while gxui writes a TabPanel
 * element whose DesignTimeTabs JSON comes from getDesignTimeTabsValue. GetAbstractWebForm writes a
 * layout tab with one tab page per TabNode child instead. IsVisibleProperty lets the designer show
 * either Render or Class, depending on the root form's generator.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Helpers.Strings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Framework.API;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils.Helpers; 
using Jalnora.GXplorer.PackageManager; 

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("TabsTextBlock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.AddInvisible, "{InternalName}_TabsTextBlock", true)]
    [ControlDef("TabsControl", ControlType_Enum.Textblock, ControlVisibilityType_Enum.AddInvisible, "{InternalName}", true, new string[] { "{InternalName}_TabsControl" })]
    [NodeDefinition("Tabs", false, "Tabs", InternalNameVisible = true, InternalNameDescription = "ControlName")]
    public partial class TabsNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        [global::System.ComponentModel.Category("Appearance")]
        [global::System.ComponentModel.DefaultValue("Tab")]
        [global::Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.TabWebPanelUserControl)]
        public ClassType Class
        {
            get
            {
                // Class is read through GetClassType rather than GetPropertyValue, under the same
                // "Class" key that the setter writes.
                return GetClassType(this, "Class");
            }
            set
            {
                SetPropertyValue("Class", value);
            }
        }

        [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        [global::System.ComponentModel.Category("Appearance")]
        [global::System.ComponentModel.DefaultValue("Default")]
        [global::Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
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

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // RootElement must be a WebFormNode or the cast throws. Render and Class test the same
            // generator value with opposite conditions, so exactly one of the two is ever visible.
            if (propertyName == "Render") { return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.gxuicomponents; }
            if (propertyName == "Class") { return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.gxuicomponents; }
            // Any other property name has no resolver and raises a designer exception naming the
            // property and this node's path.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder output = new StringBuilder();
            RenderEnum render = Render;
            // Only Default and gxui produce markup; any other Render value falls through and
            // returns an empty string.
            if (render == RenderEnum.Default)
            {
                #region Tabs SB render

                output.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

                bool isFirstControl = true;
                // Every child is cast to TabNode here, so a child of any other type throws
                // InvalidCastException in this branch.
                foreach (TabNode tab in this.Children)
                {
                    // The first tab's title goes into a "selected" section and every later one
                    // into "tab_desc", so the first tab starts as the active one.
                    if (isFirstControl)
                    {
                        output.Append(WebFormHelper.BeginSection("selected"));
                        isFirstControl = false;
                    }
                    else
                    {
                        output.Append(WebFormHelper.BeginSection("tab_desc"));
                    }
                    // Each title is a text block with an empty name whose text is the tab's
                    // Description.
                    output.Append(WebForm.TextBlock(string.Empty, "", tab.Description));
                    output.Append(WebFormHelper.EndSection());
                }

                // Content sections follow the same child order as the titles above, so the n-th
                // title pairs with the n-th content section.
                output.Append(WebFormHelper.BeginSection("tabs_container"));

                foreach (IWebFormGenerator child in this.Children)
                {
                    output.Append(WebFormHelper.BeginSection());
                    output.Append(child.GetWebForm(webFormPart));
                    output.Append(WebFormHelper.EndSection());
                }
                // Closes tabs_container; the next EndSection closes the tabs_control section
                // opened at the start of this branch.
                output.Append(WebFormHelper.EndSection());

                output.Append(WebFormHelper.EndSection());

                Dictionary<string, object> hashTable = new Dictionary<string, object>();                    
                // The option dictionary is handed to WebForm.TextBlock together with the script
                // markup.
                hashTable.Add("GxFormat", 2);
                
                var tabsTextBlock = WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), string.Empty, @"<script type=""text/javascript"">hideTabs();</script>", hashTable);
                // The text block is used as a format string, so any {0} or {1} inside it becomes
                // this node's InternalName or the KB object's name.
                output.AppendFormat(tabsTextBlock, this.InternalName, this.FormDesignerPart.KBObject.Name);
                #endregion
            }
            else if (render == RenderEnum.gxui)
            {
                // Titles and contents are built in one pass into separate buffers so both lists
                // keep the same tab order.
                StringBuilder titles = new StringBuilder();
                StringBuilder childOutput = new StringBuilder();

                foreach (TabNode child in base.GetChildrenByType<TabNode>())
                {
                    // For a tab named Tab1 the title container id is "TitleTab1" and its content
                    // container id is "Tab1".
                    titles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", child.InternalName, child.Description);
                    childOutput.AppendFormat("<container containerId=\"{0}\">{1}</container>", child.InternalName, child.GetWebForm(webFormPart));
                }

                // Placeholders: {0} design-time tab JSON, {1} all title containers, {2} all
                // content containers, {3} the control name.
                output.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"" ControlName=""{3}"">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), titles.ToString(), childOutput.ToString(), GetControlNameFromId("TabsControl"));
            }
            return output.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder output = new StringBuilder();


            // Class is boxed and converted with ToString to give the tab's class name.
            output.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), ((object)Class).ToString()));

            // OfType skips children that are not TabNode, unlike the Default branch of GetWebForm,
            // which casts every child.
            foreach (TabNode tab in base.Children.OfType<TabNode>())
            {
                // Each page takes its name from the tab's own "TabControl" id and its caption from
                // the tab's Description.
                output.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
                output.Append(tab.GetAbstractWebForm(webFormPart));
                output.Append(WebLayoutHelper.EndTabPage());
            }
            output.Append(WebLayoutHelper.EndTab());

            return output.ToString();
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Text.StringBuilder.AppendFormat(System.String,System.Object,System.Object)")]
        private string getDesignTimeTabsValue()
        {
            StringBuilder outputContent = new StringBuilder();
            outputContent.Append("[");
            bool isFirstControl = true;
            // Example: tabs Tab1 and Tab2 give
            // [{&quot;id&quot;:&quot;Tab1&quot;,&quot;selected&quot;:&quot;true&quot;},{...&quot;Tab2&quot;...&quot;false&quot;}];
            // with no tabs the result is "[]".
            foreach (TabNode tabNode in base.GetChildrenByType<TabNode>())
            {
                if (!isFirstControl)
                {
                    outputContent.Append(",");
                }
                // Only the first tab is marked selected, and the value is written as the quoted
                // string "true" or "false", not a JSON boolean.
                string isSelected = (isFirstControl) ? "true" : "false";
                // Doubled braces emit literal JSON braces through AppendFormat, and the quotes are
                // written as &quot; because the result sits inside the DesignTimeTabs attribute
                // value.
                outputContent.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, isSelected);
                isFirstControl = false;
            }
            outputContent.Append("]");
            return outputContent.ToString();
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type.
            return 19924;
        }
    }
}
