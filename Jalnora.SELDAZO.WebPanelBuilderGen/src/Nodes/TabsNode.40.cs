/*
 * Generates the markup for a tab container node in a web panel designer, in two forms: a concrete
 * web form and an abstract layout. GetWebForm picks its output from the Render property, while
 * GetAbstractWebForm uses the Class property. IsVisibleProperty shows exactly one of those two
 * properties, depending on the generator set on the form's root node. Each generator walks the
 * node's children in order and embeds each child's own generated markup, so the order of the tabs
 * follows the order of the children.
 */
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDef("TabsControl", ControlType_Enum.macro, ControlVisibilityType_Enum.googlereadonly, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.macro, ControlVisibilityType_Enum.googlereadonly, "{InternalName}_TabsTextBlock", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		/// <summary>
		/// Offered only when the root form uses the gam generator, and read by GetAbstractWebForm.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Tab")]
		[BaseClassType(BaseClassTypesEnum.K2BWebTab)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType Class
		{
			get { return GetClassType(this, "Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Offered for every generator except gam, and GetWebForm branches on it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				WebFormGenerators_Enum WebGenEnum = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
				return WebGenEnum != WebFormGenerators_Enum.gam;
			}
			if (propertyName == "Class")
			{
				WebFormGenerators_Enum WebGenEnum = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
				return WebGenEnum == WebFormGenerators_Enum.gam;
			}

			// Only Render and Class have resolvers, so any other name is reported as an error that
			// carries the node path instead of being treated as visible.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum render = this.Render;

			// In gxui mode, titles and contents are gathered in one pass into two buffers, then
			// emitted one after the other inside a single TabPanel. A title container id is the
			// child's InternalName prefixed with Title, which pairs it with its content container:
			// for children A and B the order is TitleA, TitleB, A, B. Only TabNode children are
			// included.
			if (render == RenderEnum.gxui)
			{
				StringBuilder htmlTabs = new StringBuilder();
				StringBuilder htmlTabContents = new StringBuilder();

				foreach (TabNode child in this.GetChildrenByType<TabNode>())
				{
					htmlTabs.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", child.InternalName, child.Description);
					htmlTabContents.AppendFormat("<container containerId=\"{0}\">{1}</container>", child.InternalName, child.GetWebForm(webFormPart));
				}

				sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), htmlTabs.ToString(), htmlTabContents.ToString(), this.GetControlNameFromId("TabsControl"));
			}
			else if (render == RenderEnum.Default)
			{
				// In Default mode, a tabs_control section holds one header section per tab,
				// followed by one tabs_container holding each tab body. Any Render value other
				// than gxui and Default returns an empty string.
				sb.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

				bool firstTab = true;
				foreach (TabNode child in this.Children)
				{
					// Only the first child's header gets the selected section, and every later
					// header gets tab_desc.
					if (firstTab)
					{
						sb.Append(WebFormHelper.BeginSection("selected"));
					}
					else
					{
						sb.Append(WebFormHelper.BeginSection("tab_desc"));
					}
					firstTab = false;

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", child.Description));
					sb.Append(WebFormHelper.EndSection());
				}

				sb.Append(WebFormHelper.BeginSection("tabs_container"));
				foreach (IWebFormGenerator child in this.Children)
				{
					sb.Append(WebFormHelper.BeginSection());
					sb.Append(child.GetWebForm(webFormPart));
					sb.Append(WebFormHelper.EndSection());
				}
				// The first EndSection closes tabs_container and the second closes the
				// tabs_control section opened above.
				sb.Append(WebFormHelper.EndSection());
				sb.Append(WebFormHelper.EndSection());

				// The text block markup is used as a format string, so any {0} and {1} in it
				// become this node's InternalName and the KB object's name.
				sb.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", new Dictionary<string, object> { { "GxFormat", 2 } }), this.InternalName, this.FormDesignerPart.KBObject.Name);
			}

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A tab wrapper named from the TabsControl id and styled by Class holds one tab page
			// per child, and each child's abstract form is nested between BeginTabPage and
			// EndTabPage.
			sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()));

			foreach (TabNode child in this.Children)
			{

				sb.Append(WebLayoutHelper.BeginTabPage(child.GetControlNameFromId("TabControl"), child.Description));

				sb.Append(child.GetAbstractWebForm(webFormPart));

				sb.Append(WebLayoutHelper.EndTabPage());
			}

			sb.Append(WebLayoutHelper.EndTab());
			return sb.ToString();
		}

		private string getDesignTimeTabsValue()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("[");
			// Only the first tab is marked selected. For tabs A and B the result is
			// [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...B...&quot;false&quot;}].
			// With no tabs it is "[]". The quotes stay entity-encoded because the value is placed
			// inside a double-quoted attribute.
			bool tabSelected = true;
			foreach (TabNode child in this.GetChildrenByType<TabNode>())
			{
				// tabSelected is true only during the first iteration, so it both marks the first
				// tab as selected and keeps a comma from being written before it.
				if (!tabSelected)
					sb.Append(",");

				if (tabSelected)
					sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, "true");
				else
					sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, "false");

				tabSelected = false;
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
