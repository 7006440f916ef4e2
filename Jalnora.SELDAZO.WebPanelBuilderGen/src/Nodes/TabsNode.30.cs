/*
 * Builds a tab set in a web panel and turns it into form markup in one of two ways. GetWebForm
 * writes one of two outputs. The first is section-based markup: a header row of tab captions, then
 * a container holding each child's form. The second is a gxui TabPanel user control whose title
 * and content containers are keyed by each tab's internal name. GetAbstractWebForm writes a layout
 * tab control with one page per child. IsVisibleProperty reads the root web form's generator
 * setting and shows either Render or Class, never both.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDefAttribute("TabsTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndGenerated, "{InternalName}_TabsTextBlock", true)]
	[ControlDefAttribute("TabsControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignerAndGenerated, "{InternalName}_TabsControl", true)]
	[NodeDefinitionAttribute("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		/// <summary>
		/// Stored in the property bag under "Class" but read back through the shared class-type
		/// helper rather than the generic getter.
		/// </summary>
		[NodePropertyDefinitionAttribute(),
		Category("Appearance"),
		BaseClassTypeAttribute(BaseClassTypesEnum.Tab),
		DefaultValue("Tab"),
		BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public ClassType Class
		{
			get { return BaseDesignerNode.GetClassType(this, "Class"); }
			set { base.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinitionAttribute()]
		[Category("Appearance")]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public RenderEnum Render
		{
			get { return base.GetPropertyValue<RenderEnum>("Render"); }
			set { base.SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Answers visibility only for Render and Class. Any other name throws, so a new property
		/// using the same resolver needs its own branch here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				// Render applies only to non-default generators and Class only to the default one,
				// so exactly one of the pair is shown at a time.
				return (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Default);
			}

			if (propertyName == "Class")
			{
				return (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Default);
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A Render value other than Default or gxui falls through both branches and returns an
			// empty string.
			if (Render == RenderEnum.Default)
			{
				sb.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

				// The first child's caption goes in a "selected" section and all later ones in
				// "tab_desc". With tabs A, B and C, only A starts selected. The cast in the loop
				// requires every child to be a TabNode.
				bool selectedTab = true;
				foreach (TabNode tab in this.Children)
				{
					if (selectedTab)
					{
						sb.Append(WebFormHelper.BeginSection("selected"));
						selectedTab = false;
					}
					else
					{
						sb.Append(WebFormHelper.BeginSection("tab_desc"));
					}

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", tab.Description));
					sb.Append(WebFormHelper.EndSection());
				}

				// A second pass over the same children in the same order, so the n-th caption
				// lines up with the n-th content section.
				sb.Append(WebFormHelper.BeginSection("tabs_container"));
				foreach (IWebFormGenerator n in this.Children)
				{
					sb.Append(WebFormHelper.BeginSection());
					sb.Append(n.GetWebForm(webFormPart));
					sb.Append(WebFormHelper.EndSection());
				}
				sb.Append(WebFormHelper.EndSection());
				// Closes tabs_container and then the outer TabsControl section opened first.
				sb.Append(WebFormHelper.EndSection());

				Dictionary<string, object> d = new Dictionary<string, object>();
				d.Add("GxFormat", 2);

				// The text block result is used as a format string, so any {0} or {1} in it
				// becomes this node's internal name or the owning object's name.
				sb.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "",
					"<script type=\"text/javascript\">hideTabs();</script>", d), this.InternalName, this.FormDesignerPart.KBObject.Name);
			}
			else
			{
				if (Render == RenderEnum.gxui)
				{
					StringBuilder containerTabs = new StringBuilder();
					StringBuilder containerUserControl = new StringBuilder();
					// Tab X adds a title container with id TitleX and a content container with id
					// X, which ties each caption to its content.
					foreach (TabNode tab in this.GetChildrenByType<TabNode>())
					{
						containerTabs.Append(string.Format("<container containerId=\"Title{0}\">{1}</container>", tab.InternalName, tab.Description));
						containerUserControl.Append(string.Format("<container containerId=\"{0}\">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart)));
					}

					// {0} is the design-time tab list, {1} the titles, {2} the contents and {3}
					// the control name. All titles are written before all contents.
					sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>",
									getDesignTimeTabsValue(), containerTabs.ToString(), containerUserControl.ToString(), GetControlNameFromId("TabsControl"));
				}
			}

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			// Unlike GetWebForm, this path ignores Render and always applies the Class value.
			sb = new StringBuilder(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
			foreach (TabNode tab in this.Children)
			{
				// Each page is named from the child's own TabControl id, not from this node's.
				sb.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
				sb.Append(tab.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTabPage());
			}
			sb.Append(WebLayoutHelper.EndTab());


			return sb.ToString();
		}

		#endregion


		/// <summary>
		/// Builds the DesignTimeTabs value, marking only the first tab as selected, as the default
		/// layout also does.
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("[");
			bool first = true;

			foreach (TabNode tabNode in this.GetChildrenByType<TabNode>())
			{
				if (!first)
					sb.Append(",");

				string selected = first ? "true" : "false";
				// Doubled braces give literal braces, and quotes are written as &quot; because the
				// value sits inside the DesignTimeTabs attribute. For tabs A and B the result is
				// [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...&quot;B&quot;...&quot;false&quot;}].
				// With no tabs it is "[]".
				sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, selected);

				first = false;
			}

			sb.Append("]");

			return sb.ToString();
		}


		/// <summary>
		/// Fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
