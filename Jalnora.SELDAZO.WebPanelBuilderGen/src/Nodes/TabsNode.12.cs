/*
 * Generates the web form markup for a tab control from its tab children, in one of three shapes.
 * For the classic generator, Render picks either plain sections (a description strip, a content
 * area and a hideTabs script) or a gxui TabPanel with one title container and one content
 * container per tab. For the abstract layout generator, GetAbstractWebForm emits tab and tab page
 * elements through WebLayoutHelper. IsVisibleProperty reads the root WebFormNode's generator so
 * that only one of Render and Class is shown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition(
		"Tabs",
		false,
		"LanviRa.Resources.Icons, Tabs",
		typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName")]
	[ControlDef("TabsControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.HTML, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsTextBlock", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		/// <summary>
		/// Only shown under the abstract layout generator (see IsVisibleProperty), where
		/// GetAbstractWebForm passes it to BeginTab.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Tab)]
		[DefaultValue("Tab")]
		public ClassType Class
		{
			get 
			{
				return (ClassType)GetClassType(this, "Class"); 
			}
			set 
			{
				base.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Only shown when the generator is not the abstract layout; GetWebForm branches on it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { base.SetPropertyValue("Render", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Render and Class have opposite tests on the same generator value, so exactly one of
			// them is visible. Any other property name throws.
			if (propertyName == "Render")		
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout;
			else if (propertyName == "Class")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();

			var renderMode = this.Render;

			// Default mode writes two parallel lists in child order: all tab descriptions first,
			// then all tab bodies. Position therefore pairs each header with its content.
			if (renderMode == RenderEnum.Default)
			{
				result.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

				bool selected = true;
				// Every child is cast to TabNode here, so this loop expects the children to be
				// tabs only.
				foreach (TabNode node in base.Children)
				{
					// The first child's header goes in a "selected" section and every later one in
					// "tab_desc". With tabs A, B and C, only A is marked selected.
					if (selected)
					{
						result.Append(WebFormHelper.BeginSection("selected"));
						selected = false;
					}
					else
						result.Append(WebFormHelper.BeginSection("tab_desc"));

					result.Append(WebForm.TextBlock(string.Empty, "", node.Description));
					result.Append(WebFormHelper.EndSection());
				}

				result.Append(WebFormHelper.BeginSection("tabs_container"));
				// Each child renders its own content inside an unnamed section within
				// tabs_container.
				foreach (IWebFormGenerator webFormNode in base.Children)
				{
					result.Append(WebFormHelper.BeginSection());
					result.Append(webFormNode.GetWebForm(webFormPart));
					result.Append(WebFormHelper.EndSection());
				}
				result.Append(WebFormHelper.EndSection());
				// Closes the tabs_control section opened before the header loop.
				result.Append(WebFormHelper.EndSection());
				
				var props = new Dictionary<string, object>();
				props.Add("GxFormat", 2);
				// A hideTabs() script is added in a text block after the markup. The format
				// arguments fill placeholders with the internal name and the KB object name.
				result.AppendFormat(WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", props), this.InternalName, this.FormDesignerPart.KBObject.Name);
				return result.ToString();
			}

			// If a gxui tab panel is used, each of the contents must be rendered in his own tab page.
			if (renderMode == RenderEnum.gxui)
			{
				StringBuilder panelsContents = new StringBuilder();
				StringBuilder tabsArea = new StringBuilder();
				// Unlike the Default branch, this takes children by type, so children that are not
				// TabNodes are skipped. A tab's title container id is "Title" plus its internal
				// name, and its content container id is the internal name alone.
				foreach (TabNode node in base.GetChildrenByType<TabNode>())
				{
					tabsArea.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", node.InternalName, node.Description);
					panelsContents.AppendFormat("<container containerId=\"{0}\">{1}</container>", node.InternalName, node.GetWebForm(webFormPart));
				}

				// Placeholders: {0} is the design-time tab list, {1} the titles, {2} the contents
				// and {3} the control name.
				result.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>",
					getDesignTimeTabsValue(), tabsArea.ToString(), panelsContents.ToString(), this.GetControlNameFromId("TabsControl"));
			}
			
			return result.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();

			result.Append(
				WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()));

			// Each tab page is named from the child's own TabControl id and wraps that child's
			// abstract form.
			foreach(TabNode node in this.Children.OfType<TabNode>())
			{
				result.Append(WebLayoutHelper.BeginTabPage(node.GetControlNameFromId("TabControl"), node.Description));
				result.Append(node.GetAbstractWebForm(webFormPart));
				result.Append(WebLayoutHelper.EndTabPage());
			}
			
			result.Append(WebLayoutHelper.EndTab());
			return result.ToString();
		}

		private string getDesignTimeTabsValue()
		{
			// Builds a JSON-like array with quotes written as &quot; so it can sit inside the
			// DesignTimeTabs attribute, e.g. two tabs A and B give
			// [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...B...false}];
			// with no tabs it is "[]".
			StringBuilder sb = new StringBuilder();
			sb.Append("[");
			bool isFirst = true;
			foreach (TabNode node in base.GetChildrenByType<TabNode>())
			{
				if (!isFirst)
					sb.Append(",");

				string selected;
				if (isFirst)
					selected = "true";
				else
					selected = "false";

				// NOTE! IT'S VERY IMPORTANT TO USE IT LIKE THIS OTHER WISE IT WON'T BE ABLE TO RUN IT!!!!
				sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", node.InternalName, selected);
				isFirst = false;
			}

			sb.Append("]");
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id, whatever the node's state.
			return 19924;
		}
	}
}
