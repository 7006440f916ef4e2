/*
 * Builds web form markup for a tabs node whose children are tab nodes. Render picks the classic
 * output, and Class sets the abstract layout output. IsVisibleProperty shows Render only when the
 * root web form's generator is not Angular, and shows Class only when it is. Default rendering
 * writes one header section per tab, then each child's own form in a container, then a script text
 * block. The gxui rendering builds a TabPanel element whose DesignTimeTabs attribute comes from
 * getDesignTimeTabsValue.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Genexus = Artech.Genexus.Common.Helpers;
using Designer = Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDef("TabsControl", ControlType_Enum.Web, ControlVisibilityType_Enum.AllViews, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.AllViews, "{InternalName}_TabsTextBlock", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{				
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Tab")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.UCWebTabs)]
		public ClassType Class
		{
			// The value is read through GetClassType, while the setter stores it straight into the
			// property bag under the same "Class" key.
			get { return (ClassType)GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}
		
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}
						
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Render and Class are never visible at the same time, because they test the same
			// generator value with opposite comparisons.
			if (propertyName == "Render")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Angular;
			}
			else if (propertyName == "Class")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular;
			}
			// Only Render and Class have resolvers here, so any other property name sent to this
			// node throws.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum style = this.Render;
			bool first;
			Dictionary<string, object> webFormAttributes = new Dictionary<string, object>();

			if (style == RenderEnum.Default)
			{
				// This outer section, named after the TabsControl control, is closed by the last
				// EndSection of this branch.
				sb.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

				first = true;
				foreach (TabNode t in this.Children)
				{
					// The first child's header gets the "selected" section and the rest get
					// "tab_desc". For three tabs this gives selected, tab_desc, tab_desc, each
					// holding a text block with that tab's description.
					if (first)
					{
						sb.Append(WebFormHelper.BeginSection("selected"));
						first = false;
					}
					else
					{
						sb.Append(WebFormHelper.BeginSection("tab_desc"));
					}
					sb.Append(Genexus::WebForm.TextBlock(string.Empty, "", t.Description));
					sb.Append(WebFormHelper.EndSection());
				}

				sb.Append(WebFormHelper.BeginSection("tabs_container"));

				// Bodies are written in the same child order as the headers, so header i matches
				// body i. Each child is cast to IWebFormGenerator and wrapped in an unnamed
				// section.
				foreach (Designer.Interop.IWebFormGenerator item in this.Children)
				{
					sb.Append(WebFormHelper.BeginSection());
					sb.Append(item.GetWebForm(webFormPart));
					sb.Append(WebFormHelper.EndSection());
				}
				sb.Append(WebFormHelper.EndSection());
				sb.Append(WebFormHelper.EndSection());

				webFormAttributes.Add("GxFormat", 2);

				// The text block's output is used as a format string. Any {0} or {1} in it is
				// replaced by this node's InternalName and the KB object's name.
				sb.AppendFormat(Genexus::WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "",
															"<script type=\"text/javascript\">hideTabs();</script>",
															webFormAttributes), this.InternalName, this.FormDesignerPart.KBObject.Name);
			}
			else if (style == RenderEnum.gxui)
			{
				StringBuilder sbTabs = new StringBuilder();
				StringBuilder sbTabsContainers = new StringBuilder();
				// Each tab gives a title container with id "Title" plus its InternalName and a
				// body container with id equal to its InternalName. For tab A, these ids are
				// TitleA and A.
				foreach (TabNode t in GetChildrenByType<TabNode>())
				{
					sbTabs.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", t.InternalName, t.Description);
					sbTabsContainers.AppendFormat("<container containerId=\"{0}\">{1}</container>", t.InternalName, t.GetWebForm(webFormPart));
				}

				// The placeholders are {0} for the DesignTimeTabs JSON, {1} for the titles, {2}
				// for the bodies and {3} for the control name.
				sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>",
								getDesignTimeTabsValue(), sbTabs.ToString(), sbTabsContainers.ToString(), this.GetControlNameFromId("TabsControl"));
			}
			// If Render matches neither branch, the result is an empty string.
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The abstract form uses Class, not Render. Each child becomes a tab page named from
			// its own TabControl control.
			sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), Class.ToString()));
			foreach (TabNode tn in this.Children)
			{
				sb.Append(WebLayoutHelper.BeginTabPage(tn.GetControlNameFromId("TabControl"), tn.Description));
				sb.Append(tn.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTabPage());
			}
			sb.Append(WebLayoutHelper.EndTab());
			return sb.ToString();
		}

		/// <summary>
		/// Calculates the DesignTimeTabs JSON value, which defines the array of JSON objects of tabs defined.
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder sb = new StringBuilder();
			bool first = true;
			sb.Append("[");
			foreach (TabNode t in GetChildrenByType<TabNode>())
			{
				if (!first)
				{
					sb.Append(",");
				}
				// "selected" marks the first tab as the initially selected one
				string selected = first ? "true" : "false";
				// Quotes are escaped as &quot; because the array sits inside an XML attribute. For
				// tabs A and B this gives
				// [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...B...false...}].
				// With no tabs it gives "[]".
				sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", t.InternalName, selected);
				// The flag is cleared after the first tab, so only that tab is marked selected and
				// every later tab gets a leading comma.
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
