/*
 * Generates the markup for a tabs control from its child tab nodes. GetWebForm picks one of two
 * layouts by Render: a section-based strip with a hide script, or a gxui TabPanel whose
 * design-time tab list comes from getDesignTimeTabsValue. GetAbstractWebForm builds the tab layout
 * through WebLayoutHelper, styled by Class. Both outputs call each child's own generator and wrap
 * its markup in a page. IsVisibleProperty reads the root form's generator, so Render and Class are
 * never visible together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Componente Tabs
	/// </summary>
	[ControlDef("TabsControl", ControlType_Enum.Tag, ControlVisibilityType_Enum.Always, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.Tag, ControlVisibilityType_Enum.Always, "{InternalName}_TabsTextBlock", true)]
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription="ControlName")]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		/// <summary>
		/// Get or set the Tab Style
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Class)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Tab")]
		public ClassType Class
		{
			get { return GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Get or set the Component Kind
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Default")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Check if the specified property is visible
		/// </summary>
		/// <param name="propertyName">Property name</param>
		/// <param name="propertyBag">Property bag</param>
		/// <returns>Returns true if the property should be visible</returns>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Render is shown only when the root form's generator is not Transaction, and
				// Class only when it is, so the designer shows exactly one of the two.
				case "Render":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Transaction;
				case "Class":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transaction;
			}

			// Any property name other than Render or Class has no resolver here and raises an
			// exception naming the property and this node's path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Obtiene el código del formulario
		/// </summary>
		/// <returns>Form</returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder tabStr = new StringBuilder();

			RenderEnum renderEnum = this.Render;

			// The default layout writes one header section per tab, then a tabs_container holding
			// one body section per tab, all inside the tabs_control section.
			if (renderEnum == RenderEnum.Default)
			{
				tabStr.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

				bool bFirst = true;
				// The foreach casts every child to TabNode, so in this branch a child of any other
				// type throws InvalidCastException.
				foreach (TabNode node in this.Children)
				{
					if (bFirst)
					{
						// Only the first tab's header gets the "selected" section, and every later
						// header gets "tab_desc", so the first tab starts active.
						tabStr.Append(WebFormHelper.BeginSection("selected"));
						bFirst = false;
					}
					else
					{
						tabStr.Append(WebFormHelper.BeginSection("tab_desc"));
					}

					tabStr.Append(WebForm.TextBlock(string.Empty, "", node.Description));
					tabStr.Append(WebFormHelper.EndSection());
				}
				tabStr.Append(WebFormHelper.BeginSection("tabs_container"));

				// Bodies are emitted in the same child order as the headers, which is what pairs
				// the nth header with the nth body.
				foreach (BaseDesignerNode node in this.Children)
				{
					IWebFormGenerator webFormNode = (IWebFormGenerator)node;
					tabStr.Append(WebFormHelper.BeginSection());
					tabStr.Append(webFormNode.GetWebForm(webFormPart));
					tabStr.Append(WebFormHelper.EndSection());
				}
				// The first call closes tabs_container and the second closes the outer
				// tabs_control section.
				tabStr.Append(WebFormHelper.EndSection());
				tabStr.Append(WebFormHelper.EndSection());

				Dictionary<string, object> textBlockAttributes = new Dictionary<string, object>();
				textBlockAttributes.Add("GxFormat", 2);

				// The text block's markup is used as a composite format string, so any {0} in it
				// becomes InternalName and any {1} becomes the KB object's name.
				tabStr.AppendFormat(WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", textBlockAttributes), this.InternalName, this.FormDesignerPart.KBObject.Name);
			}
			else if (renderEnum == RenderEnum.gxui)
			{
				// Titles and pages are gathered in separate buffers so that all titles come before
				// all pages inside the TabPanel element.
				StringBuilder tabTitlesStr = new StringBuilder();
				StringBuilder tabPagesStr = new StringBuilder();

				foreach (TabNode node in this.GetChildrenByType<TabNode>())
				{
					// A title's container id is "Title" plus the tab's InternalName, while its
					// page uses the bare InternalName. For a tab named A this gives TitleA and A.
					tabTitlesStr.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", node.InternalName, node.Description);
					tabPagesStr.AppendFormat("<container containerId=\"{0}\">{1}</container>", node.InternalName, node.GetWebForm(webFormPart));
				}

				// Placeholders: {0} is the design-time tab list, {1} the titles, {2} the pages and
				// {3} the control name.
				tabStr.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), tabTitlesStr.ToString(), tabPagesStr.ToString(), this.GetControlNameFromId("TabsControl"));
			}

			// A Render value that is neither Default nor gxui leaves the builder empty, so an
			// empty string is returned.
			return tabStr.ToString();
		}

		/// <summary>
		/// Obtiene el código del formulario
		/// </summary>
		/// <returns>Form</returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// This layout always uses Class and ignores Render.
			sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), Class.ToString()));

			// OfType skips children that are not TabNode instead of throwing, unlike the Default
			// branch of GetWebForm.
			foreach (TabNode node in this.Children.OfType<TabNode>())
			{
				sb.Append(WebLayoutHelper.BeginTabPage(node.GetControlNameFromId("TabControl"), node.Description));

				sb.Append(node.GetAbstractWebForm(webFormPart));

				sb.Append(WebLayoutHelper.EndTabPage());
			}

			sb.Append(WebLayoutHelper.EndTab());

			return sb.ToString();
		}

		/// <summary>
		/// Obtiene el código de inspección de las tabs
		/// </summary>
		/// <returns>Código de tabs para inspección</returns>
		private string getDesignTimeTabsValue()
		{
			// Builds the bracketed list of tab ids with their selected flags. With no TabNode
			// children it returns "[]".
			StringBuilder sb;
			bool first;
			
			sb = new StringBuilder();

			sb.Append("[");

			first = true;

			foreach (TabNode node in this.GetChildrenByType<TabNode>())
			{
				// The comma is written before every entry except the first, so no trailing
				// separator appears.
				if (!first)
				{
					sb.Append(",");
				}

				string selected;
				if (first)
				{
					selected = "true";
				}
				else
				{
					selected = "false";
				}

				// Doubled braces emit literal braces, and quotes are written as &quot; because the
				// array sits inside a quoted attribute. For tabs A and B the decoded value is
				// [{"id":"A","selected":"true"},{"id":"B","selected":"false"}].
				sb.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", node.InternalName, selected);

				first = false;
			}

			sb.Append("]");

			return sb.ToString();
		}

		/// <summary>
		/// Get help page id
		/// </summary>
		/// <returns>returns Help Page ID</returns>
		public override int GetHelpPageId()
		{
			// The help page id is a constant, so every tabs node returns the same value.
			return 19924;
		}

	}


}
