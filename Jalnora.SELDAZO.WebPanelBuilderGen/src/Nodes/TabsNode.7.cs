/*
 * Produces the web form markup for a tabs control whose children are tab nodes, in one of two ways
 * chosen by the Render property. Default writes one description section per tab, then a container
 * of each child's own form, then a text block with a script. gxui writes a TabPanel element
 * holding title and page containers, plus the tab list from getDesignTimeTabsValue.
 * GetAbstractWebForm instead builds a tab layout styled by the Class property. IsVisibleProperty
 * shows Render only when the root form's generator is not GeneXus and Class only when it is.
 */
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

using LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDef("TabsControl", ControlType_Enum.FormGenerator, ControlVisibilityType_Enum.VisibleForSDApi, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.FormGenerator, ControlVisibilityType_Enum.VisibleForSDApi, "{InternalName}_TabsTextBlock", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		#region Node definition

		#region Node properties
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Default")]
		[Category("Appearance")]
		public TabsNode.RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.TabControl)]
        [DefaultValue("Tab")]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return (ClassType)GetClassType(this, "Class"); }
            set { SetPropertyValue("Class", value); }
        }

		/// <summary>
		/// Expects the form's root element to be a WebFormNode, since its generator is read without
		/// a null check. Any property name other than Render or Class throws, with the node's path
		/// in the message.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Render":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus;
				case "Class":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#endregion

		#endregion


		#region Code generation

		#region GetWebForm
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForms = new StringBuilder();
			RenderEnum render = this.Render;
			bool useCustomTextBlock;

			// There is no default case, so a Render value outside these two cases yields an empty
			// string.
			switch (render)
			{
				case RenderEnum.Default:
					{
						webForms.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));
						// The flag marks only the first tab. With tabs A, B and C their
						// description sections get the classes selected, tab_desc and tab_desc.
						useCustomTextBlock = true;
						// Every child is cast to TabNode here and to IWebFormGenerator below, so
						// this path needs all children to be tab nodes.
						foreach (TabNode tab in this.Children)
						{
							if (useCustomTextBlock)
							{
								webForms.Append(WebFormHelper.BeginSection("selected"));
								useCustomTextBlock = false;
							}
							else
							{
								webForms.Append(WebFormHelper.BeginSection("tab_desc"));
							}
							webForms.Append(WebForm.TextBlock(string.Empty, "", tab.Description));
							webForms.Append(WebFormHelper.EndSection());
						}

						webForms.Append(WebFormHelper.BeginSection("tabs_container"));
						foreach (var node in this.Children)
						{
							IWebFormGenerator element = (IWebFormGenerator)node;
							webForms.Append(WebFormHelper.BeginSection());
							webForms.Append(element.GetWebForm(webFormPart));
							webForms.Append(WebFormHelper.EndSection());
						}
						// The first EndSection closes tabs_container and the second closes the
						// outer tabs_control section opened at the start of this case.
						webForms.Append(WebFormHelper.EndSection());
						webForms.Append(WebFormHelper.EndSection());

						// The text block's markup is itself used as a format string, with the
						// internal name as {0} and the knowledge base object's name as {1}.
						webForms.AppendFormat(
							WebForm.TextBlock(
							 GetControlNameFromId("TabsTextBlock"),
							 string.Empty,
							 "<script type=\"text/javascript\">hideTabs();</script>",
							new Dictionary<string, object> { { "GxFormat", 2 } }),
							InternalName,
							FormDesignerPart.KBObject.Name);
						break;
					}
				case RenderEnum.gxui:
					{
						StringBuilder title = new StringBuilder();
						StringBuilder tabsPages = new StringBuilder();
						// Unlike the Default path, children that are not tab nodes are skipped
						// here rather than cast. Each tab adds a title container with id "Title"
						// plus its internal name, and a page container with its internal name as
						// id.
						foreach (TabNode tab in this.GetChildrenByType<TabNode>())
						{
							title.AppendFormat(@"<container containerId=""Title{0}"">{1}</container>", tab.InternalName, tab.Description);
							tabsPages.AppendFormat(@"<container containerId=""{0}"">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart));
						}

						// Placeholders: {0} is the design-time tab list, {1} the titles, {2} the
						// pages and {3} the control name.
						webForms.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"" ControlName=""{3}"">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), title.ToString(), tabsPages.ToString(), GetControlNameFromId("TabsControl"));
						break;
					}
			}

			return webForms.ToString();
		}

		/// <summary>
		/// Builds a bracketed list with one entry per tab node, in child order, marking only the
		/// first tab as selected. With no tabs it returns "[]".
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder value = new StringBuilder();
			bool first = true;
			value.Append("[");
			foreach (TabNode tab in this.GetChildrenByType<TabNode>())
			{
				if (first == false)
				{
					value.Append(",");
				}
				// The JSON quotes are written as &quot; because the array sits inside a
				// double-quoted XML attribute, and the doubled braces are literal braces under
				// AppendFormat. With tabs A and B the value is
				// [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] before escaping.
				value.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tab.InternalName, first ? "true" : "false");
				first = false;
			}
			value.Append("]");
			return value.ToString();
		}

		#endregion

		#region GetAbstractWebForm
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder tabSection = new StringBuilder();

			// The Class value is passed to the tab layout as text.
			tabSection.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));

			// OfType skips children that are not tab nodes. Each page takes its control name from
			// the tab's own TabControl id and its title from the tab's description.
			foreach (TabNode tab in this.Children.OfType<TabNode>())
			{
				tabSection.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
				tabSection.Append(tab.GetAbstractWebForm(webFormPart));
				tabSection.Append(WebLayoutHelper.EndTabPage());
			}

			tabSection.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTab());
			return tabSection.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19924;
		}

		#endregion
	}
}
