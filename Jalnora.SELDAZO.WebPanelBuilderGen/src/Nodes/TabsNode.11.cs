/*
 * Turns a tab-set node of a web panel designer into web form markup, with each child TabNode as
 * one tab. GetWebForm picks its output by the Render property: under Default it writes nested
 * sections plus a script text block, and under gxui it writes a gxgxui.TabPanel element whose
 * design-time tab list comes from getDesignTimeTabsValue. GetAbstractWebForm writes a tab layout
 * styled by Class instead. IsVisibleProperty shows either Render or Class in the designer,
 * depending on the root form's generator. Each tab's body comes from that child's own generator
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control ids TabsControl and TabsTextBlock declared here are the ids the generators pass
	/// to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDef("TabsControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Property, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Property, "{InternalName}_TabsTextBlock", true)]
	public class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Tab)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Tab")]
		public new ClassType Class
		{
			get { return (ClassType)GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}

		public enum RenderEnum
		{
			Default,
			gxui,
			nogxui
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RenderEnum Render
		{
			get { return this.GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}


		/// <summary>
		/// The two checks are opposite, so exactly one of Render and Class is visible for a given
		/// generator: Render when the root form's generator is not Standard, Class when it is. Any
		/// other property name throws.
		/// </summary>
		public new bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Standard;
			else if (propertyName == "Class")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard;
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder strBuilder = new StringBuilder();
			bool isFirstTab = true;
			StringBuilder cleanTabs = null;
			StringBuilder headerTabs = null;
			RenderEnum render = this.Render;
			Dictionary<string, Object> parameters = null;

			// Two passes over the children. The first writes one title section per tab: "selected"
			// for the first tab and "tab_desc" for the rest, so three tabs give one selected title
			// and two tab_desc titles. The second pass wraps each child's form in its own section.
			if (render == RenderEnum.Default)
			{
				strBuilder.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));
				foreach (TabNode node in this.Children)
				{
					if (isFirstTab)
					{
						strBuilder.Append(WebFormHelper.BeginSection("selected"));
						isFirstTab = false;
					}
					else
					{
						strBuilder.Append(WebFormHelper.BeginSection("tab_desc"));
					}
					strBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Empty, "", node.Description));
					strBuilder.Append(WebFormHelper.EndSection());
				}

				strBuilder.Append(WebFormHelper.BeginSection("tabs_container"));
				foreach (IWebFormGenerator item in this.Children)
				{
					strBuilder.Append(WebFormHelper.BeginSection());
					strBuilder.Append(item.GetWebForm(webFormPart));
					strBuilder.Append(WebFormHelper.EndSection());
				}
				// The first EndSection closes tabs_container and the second closes the
				// tabs_control section opened at the top.
				strBuilder.Append(WebFormHelper.EndSection());
				strBuilder.Append(WebFormHelper.EndSection());

				// The script text block is appended after the tab sections are closed, so it
				// follows all tab markup.
				parameters = new Dictionary<string, object>();
				parameters.Add("GxFormat", (int)2);
				strBuilder.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", parameters), this.InternalName, this.FormDesignerPart.KBObject.Name);
			}
			else if (render == RenderEnum.gxui)
			{
				// Titles and bodies are collected in separate builders so that every title
				// container comes before every body container in the TabPanel. Titles get the id
				// "Title" plus the tab's InternalName, and bodies get the plain InternalName.
				cleanTabs = new StringBuilder();
				headerTabs = new StringBuilder();
				foreach (TabNode node in this.GetChildrenByType<TabNode>())
				{
					cleanTabs.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", node.InternalName, node.Description);
					headerTabs.AppendFormat("<container containerId=\"{0}\">{1}</container>", node.InternalName, node.GetWebForm(webFormPart));
				}
				// The placeholders are filled in this order: {0} the design-time tab list, {1} the
				// titles, {2} the bodies, {3} the control name.
				strBuilder.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), cleanTabs.ToString(), headerTabs.ToString(), this.GetControlNameFromId("TabsControl"));
			}

			return strBuilder.ToString();
		}

		public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder strBuilder = new StringBuilder();

			strBuilder.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()));

			// OfType skips any child that is not a TabNode. Each page is named from that tab's own
			// TabControl id.
			foreach (TabNode item in this.Children.OfType<TabNode>())
			{
				strBuilder.Append(WebLayoutHelper.BeginTabPage(item.GetControlNameFromId("TabControl"), item.Description));
				strBuilder.Append(item.GetAbstractWebForm(webFormPart));
				strBuilder.Append(WebLayoutHelper.EndTabPage());
			}

			strBuilder.Append(WebLayoutHelper.EndTab());

			return strBuilder.ToString();
		}

		/// <summary>
		/// Builds a JSON-style array with quotes written as &amp;quot; so it can sit inside an
		/// attribute value. Only the first tab is marked selected. For tabs A and B it gives
		/// [{&amp;quot;id&amp;quot;:&amp;quot;A&amp;quot;,&amp;quot;selected&amp;quot;:&amp;quot;true&amp;quot;},{&amp;quot;id&amp;quot;:&amp;quot;B&amp;quot;,&amp;quot;selected&amp;quot;:&amp;quot;false&amp;quot;}],
		/// and with no tabs it gives "[]".
		/// </summary>
		private string getDesignTimeTabsValue() 
		{
			StringBuilder strBuilder = new StringBuilder();
			bool first = true;

			strBuilder.Append("[");
			foreach (TabNode item in this.GetChildrenByType<TabNode>())
			{
				// The comma goes before every entry except the first, so no trailing comma is
				// written.
				if (!first)
					strBuilder.Append(",");

				var selected = first ? "true" : "false";
				strBuilder.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", item.InternalName, selected);
				first = false;
			}
			strBuilder.Append("]");
			return strBuilder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
