/*
 * Generates the markup for a tab container in a web form designer, using its TabNode children for
 * titles and bodies. GetWebForm picks one of two outputs from Render: nested HTML sections with a
 * hideTabs script, or a gxui TabPanel element whose DesignTimeTabs attribute comes from
 * getDesignTimeTabsValue. GetAbstractWebForm instead emits abstract layout tab pages styled by
 * Class. IsVisibleProperty shows Class only when the root form uses the SDT generator and Render
 * only otherwise. Each tab's own content comes from calling the child's generator method inside
 * the wrapper this node writes.
 */
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Types.Options;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using SELDAZOTypes = Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("TabsTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleHidden,
		"{InternalName}_TabsTextBlock", true)]
    [ControlDef("TabsControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleHidden,
		"{InternalName}_TabsControl", true)]
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "ControlName")]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		/// <summary>
		/// Read through GetClassType rather than the property bag. It is used only by
		/// GetAbstractWebForm, and the designer shows it only for SDT forms.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("Tab")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public SELDAZOTypes.ClassType Class
		{
			get { return (SELDAZOTypes.ClassType)GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}
		
		/// <summary>
		/// Selects the branch in GetWebForm. Any value other than Default or gxui produces an empty
		/// string.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}
		
		/// <summary>
		/// Class and Render are never visible together because their tests on the root form's
		/// generator are opposites. Any other property name throws, so every property bound to the
		/// OnParentChange resolver must be handled here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Class")
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SDT);
			if (propertyName == "Render")
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SDT);
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
        
		/// <summary>
		/// Both branches need every child to be a TabNode. The foreach casts would throw on any
		/// other kind of child.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum render = this.Render;
			// Render for html
			if (render == RenderEnum.Default) {
				// Render header area for tabs texts
				sb.AppendFormat(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));
				// The first tab's title is wrapped in a "selected" section and later titles in
				// "tab_desc". With tabs A, B and C, only A starts out marked selected.
				bool first = true;
				foreach (TabNode tabNode in Children)
				{
					if (first) {
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("selected"));
						first = false;
					} else {
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("tab_desc"));
					}
					sb.Append(WebForm.TextBlock(string.Empty, "", tabNode.Description));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				// Opens tabs_container, which is closed by the first EndSection below. The second
				// EndSection closes the tabs_control section opened before the title loop, so the
				// order of these calls keeps the nesting balanced.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("tabs_container"));
				// Render each inner node
				foreach (IWebFormGenerator generator in Children)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
					sb.Append(generator.GetWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				
				// AppendFormat fills any {0} and {1} in the script text block with this node's
				// InternalName and the object's name.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties.Add("GxFormat", 2);
				sb.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", properties), base.InternalName, this.FormDesignerPart.KBObject.Name);
			}
			// Render for GxUi
			else if (render == RenderEnum.gxui)
			{
				// Titles and bodies are collected in one pass, so the title container Title{Name}
				// and the body container {Name} for each tab follow the same order.
				StringBuilder innerContent = new StringBuilder();
				StringBuilder insideContent = new StringBuilder();
				foreach (TabNode tabNode in GetChildrenByType<TabNode>())
				{
					innerContent.Append(string.Format("<container containerId=\"Title{0}\">{1}</container>", tabNode.InternalName, tabNode.Description));
					insideContent.Append(string.Format("<container containerId=\"{0}\">{1}</container>", tabNode.InternalName, tabNode.GetWebForm(webFormPart)));
				}
				
				// Format indices: {0} is the design-time tab array, {1} the titles, {2} the bodies
				// and {3} the control name.
				sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), innerContent.ToString(), insideContent.ToString(), GetControlNameFromId("TabsControl"));
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Ignores Render and uses Class for the tab styling. Each page is named from the child's
		/// own TabControl id.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			
			// Tab control
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), this.Class.ToString()));
			foreach (TabNode tabNode in Children)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTabPage(tabNode.GetControlNameFromId("TabControl"), tabNode.Description));
				sb.Append(tabNode.GetAbstractWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTabPage());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTab());
			
			return sb.ToString();
		}
		
		/// <summary>
		/// Builds the array that marks only the first tab as selected. With no TabNode children it
		/// returns "[]".
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("[");
			bool first = true;
			foreach (TabNode child in this.GetChildrenByType<TabNode>())
			{
				if (!first)
					sb.Append(",");
				string selected = first ? "true" : "false";
				// Braces are doubled so AppendFormat emits them literally, and the quotes are
				// written as &quot; entities because the array sits inside an XML attribute. With
				// tabs A and B the result is
				// [{"id":"A","selected":"true"},{"id":"B","selected":"false"}], shown
				// entity-encoded.
				sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, selected);
				first = false;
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
