/*
 * Builds the web form markup for a tab set from this node's TabNode children, in one of three
 * layouts. GetWebForm picks a layout from Render. Default writes a header strip with the first tab
 * marked selected, then one section per child body, then a script block that calls hideTabs. gxui
 * writes a TabPanel with title and body containers and a design-time tab list from
 * getDesignTimeTabsValue. GetAbstractWebForm writes a tab layout styled by Class, with one page
 * per tab, and IsVisibleProperty shows exactly one of Render or Class depending on the root form's
 * generator.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons),InternalNameVisible = true,InternalNameDescription = "ControlName")]
	[ControlDef("TabsTextBlock",ControlType_Enum.TextBlock,ControlVisibilityType_Enum.CanEditPropertyAndNotVisibleAtToolbox, "{InternalName}_TabsTextBlock", true)]
	[ControlDef("TabsControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.CanEditPropertyAndNotVisibleAtToolbox, "{InternalName}_TabsControl", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		#region Properties
		
		/// <summary>
		/// Only visible when the root web form uses the GeneXus generator, and only read by
		/// GetAbstractWebForm.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.gxTabControl)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance"), DefaultValue("Tab")]
		public ClassType Class
		{
			get { return (ClassType)GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Only visible for generators other than GeneXus, and it selects the branch GetWebForm
		/// takes.
		/// </summary>
		[NodePropertyDefinition()]		
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance"), DefaultValue("Default")]
		public RenderEnum Render
		{ 
			get { return GetPropertyValue<RenderEnum>("Render"); } 
			set { SetPropertyValue("Render", value); } 
		}
		#endregion 

		#region IsVisible

		/// <summary>
		/// Any property name other than Render or Class throws, so every property given the
		/// OnParentChange resolver needs its own branch here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "Render")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus;
			}
			else if(propertyName == "Class")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion
		#region GetWebForm

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum tabRenderType = this.Render;
			if (tabRenderType == RenderEnum.Default)
			{
				// The outer section wraps both the header strip and the tab bodies and is closed
				// by the last EndSection, after the container.
				sb.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));
				// Only the first header gets the "selected" section; three tabs give selected,
				// tab_desc, tab_desc.
				bool selected = true;
				// The foreach casts every child to TabNode, so all children must be tabs on this
				// path.
				foreach (TabNode tab in Children)
				{
					if (selected)
					{
						sb.Append(WebFormHelper.BeginSection("selected"));
						selected = false;
					}
					else
					{
						sb.Append(WebFormHelper.BeginSection("tab_desc"));
					}
					sb.Append(WebForm.TextBlock(string.Empty, "", tab.Description));
					sb.Append(WebFormHelper.EndSection());
				}

				sb.Append(WebFormHelper.BeginSection("tabs_container"));
				// Bodies come out in the same order as the headers, so the nth header matches the
				// nth body.
				foreach (IWebFormGenerator child in Children)
				{
					sb.Append(WebFormHelper.BeginSection());
					sb.Append(child.GetWebForm(webFormPart));
					sb.Append(WebFormHelper.EndSection());
				}
				sb.Append(WebFormHelper.EndSection()); //container
				sb.Append(WebFormHelper.EndSection());

				Dictionary<string, object> scriptTagArguments = new Dictionary<string, object>();
				scriptTagArguments.Add("GxFormat", 2);
				// The text block's output is used as a format string, with InternalName as {0} and
				// the knowledge-base object name as {1}.
				sb.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", scriptTagArguments), InternalName, FormDesignerPart.KBObject.Name);
			}
			else if (tabRenderType == RenderEnum.gxui)
			{
				StringBuilder titles = new StringBuilder();
				StringBuilder containers = new StringBuilder();
				// Only TabNode children are used here. A tab named Tab1 gives a title container
				// TitleTab1 and a body container Tab1.
				foreach (TabNode tab in GetChildrenByType<TabNode>())
				{
					titles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tab.InternalName, tab.Description);
					containers.AppendFormat("<container containerId=\"{0}\">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart));
				}
				// The placeholders are {0} the design-time tab list, {1} the titles, {2} the
				// bodies and {3} the control name.
				sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>",
									getDesignTimeTabsValue(), titles.ToString(), containers.ToString(), GetControlNameFromId("TabsControl"));
			}
			return sb.ToString();
		}
	
        #endregion

        #region UI.GeneXus

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();
			// Each page takes its control name from the tab's own TabControl id, and the tab set's
			// name comes from TabsControl.
			sb.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
            foreach (TabNode tab in Children)
            {
                sb.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
                sb.Append(tab.GetAbstractWebForm(webFormPart));                
                sb.Append(WebLayoutHelper.EndTabPage());
            }
            sb.Append(WebLayoutHelper.EndTab());	
			return sb.ToString();  
		}

        #endregion

		 #region Get Tabs



        /// <summary>
        /// Builds a JSON array whose quotes are written as &amp;quot; so it can sit inside the
        /// DesignTimeTabs attribute; tabs A and B give A selected "true" and B "false", and no tabs
        /// give "[]".
        /// </summary>
        private string getDesignTimeTabsValue()
        {
            //[{"id":"TITLE1","selected":"true"},{"id":"TITLE2","selected":"false"}]
            StringBuilder sb = new StringBuilder();
            sb.Append("[");

            bool selected = true;
			foreach (TabNode tab in GetChildrenByType<TabNode>())
            {
                // A comma goes before every entry except the first, so there is no trailing comma.
                if (!selected)
                    sb.Append(",");
                string tmp = "false";
                if (selected)
                    tmp = "true";
                // Doubled braces produce literal braces in the formatted output.
                sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tab.InternalName, tmp);
                selected = false;
            }
            sb.Append("]");
            return sb.ToString();
        }	
			
        #endregion

		#region AutomaticHelp
		
		public override int GetHelpPageId()
		{
			// The help page id is a constant for the node type and does not depend on the node's
			// settings.
			return 19924;
		}
		
		#endregion
	}
}
