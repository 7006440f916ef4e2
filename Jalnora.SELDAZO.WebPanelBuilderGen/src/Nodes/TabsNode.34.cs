/*
 * Designer node for a tab strip that turns its child tab nodes into web form markup, and into
 * abstract layout markup through WebLayoutHelper. The Render property picks between a
 * section-based layout and a gxui TabPanel element; Class feeds the abstract layout instead.
 * IsVisibleProperty shows only one of these two properties, depending on the root WebFormNode's
 * generator. Both GetWebForm branches keep each title paired with its page by walking the same
 * children in the same order.
 */
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("TabsTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsTextBlock", true)]
	[ControlDef("TabsControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsControl", true)]
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="ControlName")]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Tab)]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("Tab")]
		public ClassType Class
		{
			get { return GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[DefaultValue("Default")]
		[Category("Appearance")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Render is shown only when the root form's generator is not NET and Class only when it
		/// is, so exactly one appears. Any other property name throws, so a new property marked
		/// with the OnParentChange resolver needs its own case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Render":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.NET;

				case "Class":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NET;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			RenderEnum render = this.Render;

			// A Render value that is neither Default nor gxui matches no branch, so the method
			// returns an empty string.
			if (render == RenderEnum.Default)
			{
				sb.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

				bool firstLoop = true;

				// Each child is cast to TabNode here. Only the first title gets the "selected"
				// section and the rest get "tab_desc"; with three tabs the classes are selected,
				// tab_desc, tab_desc.
				foreach (TabNode tabNode in this.Children)
				{
					if (firstLoop)
					{
						sb.Append(WebFormHelper.BeginSection("selected"));
						firstLoop = false;
					}
					else
						sb.Append(WebFormHelper.BeginSection("tab_desc"));

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", tabNode.Description));
					sb.Append(WebFormHelper.EndSection());
				}

				sb.Append(WebFormHelper.BeginSection("tabs_container"));

				// This second pass walks the same children in the same order, so page n lines up
				// with title n written above; each page is wrapped in an unnamed section.
				foreach (BaseDesignerNode childNode in this.Children)
				{
					IWebFormGenerator childGenerator = childNode as IWebFormGenerator;

					sb.Append(WebFormHelper.BeginSection());
					sb.Append(childGenerator.GetWebForm(webFormPart));
					sb.Append(WebFormHelper.EndSection());
				}
				// The first EndSection closes tabs_container and the second closes the
				// tabs_control section opened before the title loop.
				sb.Append(WebFormHelper.EndSection());
				sb.Append(WebFormHelper.EndSection());

				System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();
				properties.Add("GxFormat", 2);

				// The generated text block is used as the format string, so {0} and {1} inside it
				// become the node's internal name and the KB object's name.
				sb.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", properties), this.InternalName, this.FormDesignerPart.KBObject.Name);
			}
			else if (render == RenderEnum.gxui)
			{
				System.Text.StringBuilder tabNames = new System.Text.StringBuilder();
				System.Text.StringBuilder tabPages = new System.Text.StringBuilder();

				// Only TabNode children are read here. A tab named Home yields a title container
				// "TitleHome" and a page container "Home".
				foreach (TabNode tabNode in this.GetChildrenByType<TabNode>())
				{
					tabNames.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tabNode.InternalName, tabNode.Description);
					tabPages.AppendFormat("<container containerId=\"{0}\">{1}</container>", tabNode.InternalName, tabNode.GetWebForm(webFormPart));
				}

				// Format slots: {0} is the DesignTimeTabs array, {1} the titles, {2} the pages and
				// {3} the control name.
				sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), tabNames.ToString(), tabPages.ToString(), this.GetControlNameFromId("TabsControl"));
			}
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			// The Class value becomes the tab class. Each page takes its name from the child's
			// TabControl id and its caption from the child's Description.
			sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), Class.ToString()));

			foreach (TabNode tabNode in this.Children)
			{
				sb.Append(WebLayoutHelper.BeginTabPage(tabNode.GetControlNameFromId("TabControl"), tabNode.Description));
				sb.Append(tabNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTabPage());
			}

			sb.Append(WebLayoutHelper.EndTab());

			return sb.ToString();
		}

		/// <summary>
		/// Builds the JSON-like array of tab ids in child order, with only the first marked
		/// selected; no TabNode children gives "[]".
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			bool first = true;

			result.Append("[");

			foreach (TabNode tabNode in this.GetChildrenByType<TabNode>())
			{
				if (!first)
					result.Append(",");

				// The quotes are written as &quot; because this JSON array ends up inside the
				// DesignTimeTabs attribute. With two tabs A and B the result is
				// [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] in entity form.
				result.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, first ? "true" : "false");
				first = false;
			}

			result.Append("]");

			return result.ToString();
		}
		
		/// <summary>
		/// Fixed id of this node's help page.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19924;
		}
	}

}
