/*
 * Design-time node for a set of tabs in a web panel designer. It offers Class and Render
 * properties and shows only one of them, depending on the root web form's generator. GetWebForm
 * builds either a gxui TabPanel fragment, with title and body containers plus a DesignTimeTabs
 * list, or classic nested sections that end with a hideTabs script block. GetAbstractWebForm wraps
 * each child's abstract markup in a tab page. The child TabNode nodes supply their own markup,
 * descriptions and control names.
 */
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Controls;
using Jalnora.Genexus.Common.Parts.WebForm;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Persistence;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDef("TabsControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible, "{InternalName}_TabsTextBlock", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		public TabsNode()
		{
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Tab")]
		[BaseClassType(BaseClassTypesEnum.TabObject)]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return BaseDesignerNode.GetClassType(this, "Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("Default")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RenderEnum Render
		{
			get { return base.GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Render is shown only when the root WebFormNode uses the Default generator, and Class
		/// only when it does not, so exactly one of the two is visible. Any other property name
		/// throws WebPanelDesignerException.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
			else if (propertyName == "Class")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder s = new StringBuilder();
			
			// If Render is neither gxui nor Default, neither branch runs and an empty string is
			// returned.
			if (this.Render == RenderEnum.gxui)
			{
				// UI=1 Framework
				StringBuilder sbTitles = new System.Text.StringBuilder();
				StringBuilder sbTabs = new System.Text.StringBuilder();

				foreach (TabNode tabNode in this.GetChildrenByType<TabNode>())
				{
					// Each title container id is "Title" plus the tab's InternalName, so it pairs
					// with the body container whose id is the bare InternalName.
					sbTitles.AppendFormat(@"<container containerId=""Title{0}"">{1}</container>", tabNode.InternalName, tabNode.Description);
					sbTabs.AppendFormat(@"<container containerId=""{0}"">{1}</container>", tabNode.InternalName, tabNode.GetWebForm(webFormPart));
				}

				// The format arguments are used out of order: {0} is the design-time tab list, {1}
				// the titles, {2} the bodies and {3} the control name.
				s.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"" ControlName=""{3}"">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), sbTitles.ToString(), sbTabs.ToString(), this.GetControlNameFromId("TabsControl"));
			}
			else if (this.Render == RenderEnum.Default)
			{
				// UI=0 Classic	
				s.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"), new object[0]);

				// Only the first child opens a "selected" section and the rest open "tab_desc", so
				// the first tab is the one shown as selected.
				bool first = true;
				// Every child is cast to TabNode, so this loop expects the node to hold only tab
				// children.
				foreach (TabNode tabNode in (BaseCollection<BaseDesignerNode>)this.Children)
				{
					if (first)
					{
						s.Append(WebFormHelper.BeginSection("selected"));
						first = false;
					}
					else
						s.Append(WebFormHelper.BeginSection("tab_desc"));
					s.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", tabNode.Description));
					s.Append(WebFormHelper.EndSection());
				}

				// This second pass writes each child's body in its own section, in the same order
				// as the titles above.
				s.Append(WebFormHelper.BeginSection("tabs_container"));
				foreach (IWebFormGenerator generator in (BaseCollection<BaseDesignerNode>)this.Children)
                {
					s.Append(WebFormHelper.BeginSection());
					s.Append(generator.GetWebForm(webFormPart));
					s.Append(WebFormHelper.EndSection());
				}
				s.Append(WebFormHelper.EndSection());
				// Closes the outer tabs_control section opened before the title loop.
				s.Append(WebFormHelper.EndSection());

				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict.Add("GxFormat", 2);
				// The TextBlock markup is used as the format string, so any {0} or {1} in it is
				// replaced by this node's InternalName and the KB object's name. GxFormat 2 is
				// passed to TextBlock through the dictionary.
				s.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", dict), this.InternalName, this.FormDesignerPart.KBObject.Name);
			}
			return s.ToString();						
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (TabNode tabNode in (BaseCollection<BaseDesignerNode>)this.Children)
			{
				// Each page gets the child's own "TabControl" control name and its Description as
				// the caption.
				sb.Append(WebLayoutHelper.BeginTabPage(tabNode.GetControlNameFromId("TabControl"), tabNode.Description));
				sb.Append(tabNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTabPage());
			}
			// The collected pages go between BeginTab and EndTab, with the Class value as a
			// string.
			return WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()) + sb.ToString() + WebLayoutHelper.EndTab();
		}


		/// <summary>
		/// Builds the DesignTimeTabs attribute value as a JSON-style array with one entry per
		/// TabNode child, in child order. It returns "[]" when there are none.
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("[");

			bool first = true;
			foreach (TabNode tabNode in base.GetChildrenByType<TabNode>())
			{
				if (!first)
					sb.Append(",");
				// Only the first tab gets "true", which matches the classic branch where the first
				// tab is selected.
				string selected = first ? "true" : "false";
				// Doubled braces write literal braces. Quotes are written as &quot; because the
				// list ends up inside the double-quoted DesignTimeTabs attribute. For tabs A and B
				// this gives
				// [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...&quot;B&quot;...&quot;false&quot;}].
				sb.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, selected);
				first = false;
			}

			sb.Append("]");
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id for this node type.
			return 19924;
		}

	}
}
