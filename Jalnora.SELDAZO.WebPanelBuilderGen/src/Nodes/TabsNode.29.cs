/*
 * Builds web form markup for a tab control from its child tab nodes, choosing the output shape by
 * the Render property. The Default render emits nested sections, with titles first and then pages,
 * followed by a text block whose script calls hideTabs. The gxui render emits a gxgxui.TabPanel
 * whose title and page containers are keyed by each tab's InternalName, plus a JSON list of tabs
 * from getDesignTimeTabsValue. GetAbstractWebForm emits a tab and tab-page layout styled by Class.
 * IsVisibleProperty shows Render only for non-native generators and Class only for the native
 * generator, and each child tab supplies its own page markup.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Artech.Udm.Framework;

    using LanviRa.Resources;

    /// <summary>
    /// Holds the visitor behavior for a webform object.
    /// </summary>
    [NodeDefinitionAttribute("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
    [ControlDefAttribute("TabsTextBlock", ControlType_Enum.ClientControlAction, ControlVisibilityType_Enum.HiddenVariantPlusSource, "{InternalName}_TabsTextBlock", true)]
    [ControlDef("TabsControl", ControlType_Enum.ClientControlAction, ControlVisibilityType_Enum.HiddenVariantPlusSource, "{InternalName}_TabsControl", true)]
    public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
    {
        [BaseClassType(BaseClassTypesEnum.Tabs)]
        [Category("Appearance")]
        [DefaultValue("Tab")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType Class
        {
            get { return (ClassType)GetClassType(this, "Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        [Category("Appearance")]
        [DefaultValue("Default")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RenderEnum Render
        {
            get { return this.GetPropertyValue<RenderEnum>("Render"); }
            set { this.SetPropertyValue("Render", value); }
        }
        
        /// <summary>
        /// Render and Class are never visible together, because visibility hangs on whether the
        /// root WebFormNode uses the Native generator. Any other property name throws, so a new
        /// property using this resolver needs its own branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {   
            if(propertyName == "Render")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Native;
            else if(propertyName == "Class")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native;
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
        		StringBuilder sb = new StringBuilder();
        
        		RenderEnum renderEnum = Render;
        	
        		// Only Default and gxui append anything, so any other RenderEnum value returns an
        		// empty string.
        		switch(renderEnum)
        		{
        			case RenderEnum.Default:
        				{
        					// This outer section is named from the TabsControl id and is closed by
        					// the second EndSection after the page loop.
        					sb.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));
        					
        					bool isFirst = true;
        					// The foreach casts every child to TabNode, so any child of another
        					// type throws. The first tab's title goes in a "selected" section and
        					// the rest in "tab_desc", so tabs A, B and C give selected, tab_desc,
        					// tab_desc.
        					foreach (TabNode vTabNode in this.Children)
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
        						sb.Append(WebForm.TextBlock(string.Empty, "", vTabNode.Description));
        						sb.Append(WebFormHelper.EndSection());
        					}
        					
        					// Pages are wrapped in unnamed sections in the same child order as the
        					// titles, so the nth title pairs with the nth page.
        					sb.Append(WebFormHelper.BeginSection("tabs_container"));
        					foreach (IWebFormGenerator vChild in this.Children)
        					{
        						sb.Append(WebFormHelper.BeginSection());
        						sb.Append(vChild.GetWebForm(webFormPart));
        						sb.Append(WebFormHelper.EndSection());
        					}
        					sb.Append(WebFormHelper.EndSection());
        					sb.Append(WebFormHelper.EndSection());
        					
        					Dictionary<string, object> textBlockProperties = new Dictionary<string, object>();
        					textBlockProperties.Add("GxFormat", 2);
        					// The returned text block markup is used as a format string, so any
        					// {0} or {1} in it becomes the node's InternalName or the KB object's
        					// name.
        					sb.AppendFormat(WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", textBlockProperties),
        					                this.InternalName,
        					                this.FormDesignerPart.KBObject.Name);
        				}
        				break;
        			case RenderEnum.gxui:
        				{
        					// Titles and pages are gathered separately so that the panel holds
        					// every title before every page.
        					StringBuilder sbTab = new StringBuilder();
        					StringBuilder sbTabPage = new StringBuilder();
        
        					// Unlike the Default branch, this loop skips children that are not
        					// TabNode instead of failing on them.
        					foreach (TabNode vTabNode in this.GetChildrenByType<TabNode>())
        					{
        						// A tab named Main gives a title container with id TitleMain and a
        						// page container with id Main.
        						sbTab.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", 
        						                   vTabNode.InternalName,
        						                   vTabNode.Description);
        						sbTabPage.AppendFormat("<container containerId=\"{0}\">{1}</container>", 
        						                       vTabNode.InternalName,
        						                       vTabNode.GetWebForm(webFormPart));
        					}
        					
        					// The placeholders are {0} for the DesignTimeTabs JSON, {1} for the
        					// titles, {2} for the pages and {3} for the control name.
        					sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>",
									getDesignTimeTabsValue(),
									sbTab.ToString(),
									sbTabPage.ToString(),
									this.GetControlNameFromId("TabsControl"));
					}
					break;
        		}
        		
        		return sb.ToString();
        }
        
        /// <summary>
        /// Each child becomes a tab page named from its own TabControl id and captioned with its
        /// Description, and the child's abstract form fills the page.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
        	StringBuilder sb = new StringBuilder();
					
					sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), Class.ToString()));
					foreach (TabNode vTabNode in this.Children)
					{
						sb.Append(WebLayoutHelper.BeginTabPage(vTabNode.GetControlNameFromId("TabControl"), vTabNode.Description));
						sb.Append(vTabNode.GetAbstractWebForm(webFormPart));
						sb.Append(WebLayoutHelper.EndTabPage());
					}
					sb.Append(WebLayoutHelper.EndTab());

					return sb.ToString();
        		}
        
        		/// <summary>
        		/// Produces a JSON array with one entry per TabNode child, in which only the first
        		/// entry is selected. With no tab children the result is "[]".
        		/// </summary>
        		private string getDesignTimeTabsValue()
        		{
        			StringBuilder sb = new StringBuilder();
        			bool isfirst = true;
        			sb.Append("[");
        			
        			foreach (var child in this.GetChildrenByType<TabNode>())
        			{
        				// The comma goes before every entry except the first, so no trailing comma
        				// is left before the closing bracket.
        				if (!isfirst)
        				{
        					sb.Append(",");
        				}
        				
        				string active = isfirst ? "true" : "false";
        				
        				// Quotes are written as &quot; because the JSON ends up inside an XML
        				// attribute. Two tabs A and B give
        				// [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{&quot;id&quot;:&quot;B&quot;,&quot;selected&quot;:&quot;false&quot;}].
        				sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, active);
        				isfirst = false;
        			}
        
        			sb.Append("]");
        			
        			return sb.ToString();
        		}

        /// <summary>
        /// Returns a fixed help page id that is the same for every TabsNode.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
