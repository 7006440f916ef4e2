/*
 * Builds the web form markup for a tab set whose children are the individual tabs, and picks which
 * properties the designer shows. GetWebForm branches on Render: HTML emits nested sections with a
 * header row of tab descriptions, then each child's own markup, then a script text block. gxui
 * emits a TabPanel whose titles, bodies and design-time tab list all come from the TabNode
 * children. GetAbstractWebForm emits a tab layout with one page per child. IsVisibleProperty shows
 * either Render or Class, depending on the root form's generator.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Resources;
using GenexusHelper = Artech.Genexus.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDefAttribute("TabsControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTime, "{InternalName}_TabsControl", true)]
	[ControlDefAttribute("TabsTextBlock", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTime, "{InternalName}_TabsTextBlock", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{

		/// <summary>
		/// Shown only when the root form's generator is HTML, so it is the opposite of Render.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.TabControl)]
		[DefaultValue("Tab")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetClassType(this, "Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Shown only when the root form's generator is not HTML.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public RenderEnum Render
		{
			get { return this.GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Called for the properties whose resolver attribute names this node. It reads the
		/// generator from the root element, which must be a WebFormNode.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Render":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML;
				case "Class":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML;
				default:
					// Any property name other than these two has no resolver here and throws.
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		#region IWebFormGenerator functions

		public String GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder tabsContent = new StringBuilder();

			// A Render value other than these two cases appends nothing, so an empty string is
			// returned.
			switch (Render)
			{
				case RenderEnum.HTML:
					tabsContent.AppendFormat(WebFormHelper.BeginSection((this as TabsNode).GetControlNameFromId("TabsControl"), "tabs_control"));
					// Only the first tab header gets the "selected" section. With three tabs the
					// headers are selected, tab_desc, tab_desc.
					bool first = true;
					// The foreach casts every child to TabNode, so every child is expected to be
					// one.
					foreach (TabNode node in Children)
					{
						if (first)
						{
							tabsContent.Append(WebFormHelper.BeginSection("selected"));
							first = false;
						}
						else
							tabsContent.Append(WebFormHelper.BeginSection("tab_desc"));
						tabsContent.Append(GenexusHelper.WebForm.TextBlock(string.Empty, "", node.Description));
						tabsContent.Append(WebFormHelper.EndSection());
					}
					// Bodies are written in the same child order as the headers, so header i pairs
					// with body i.
					tabsContent.Append(WebFormHelper.BeginSection("tabs_container"));
					foreach (IWebFormGenerator node in Children)
					{
						tabsContent.Append(WebFormHelper.BeginSection());
						tabsContent.Append(node.GetWebForm(webFormPart));
						tabsContent.Append(WebFormHelper.EndSection());
					}
					// The first close ends tabs_container and the second ends the outer
					// TabsControl section.
					tabsContent.Append(WebFormHelper.EndSection());
					tabsContent.Append(WebFormHelper.EndSection());
					// InternalName and the object's name are passed as format arguments to the
					// text block markup, which carries the hideTabs script.
					tabsContent.AppendFormat(GenexusHelper.WebForm.TextBlock((this as TabsNode).GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", new Dictionary<string, object>() { { "GxFormat", 2 } }), InternalName, FormDesignerPart.KBObject.Name);
					break;
				case RenderEnum.gxui:
					StringBuilder titles = new StringBuilder();
					StringBuilder divs = new StringBuilder();

					// Only TabNode children are taken here, unlike the HTML branch, which walks
					// all Children.
					foreach (TabNode node in base.GetChildrenByType<TabNode>())
					{
						// Title containers are prefixed with "Title" so a tab's title and body ids
						// differ. Tab T1 gives TitleT1 and T1.
						titles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", node.InternalName, node.Description);
						divs.AppendFormat("<container containerId=\"{0}\">{1}</container>", node.InternalName, node.GetWebForm(webFormPart));
					}

					// The placeholders are filled in this order: {0} the design-time list, {1} the
					// titles, {2} the bodies and {3} the control name.
					tabsContent.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), titles.ToString(), divs.ToString(), (this as TabsNode).GetControlNameFromId("TabsControl"));
					break;
			}
			return tabsContent.ToString();
		}

		public String GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder returnString = new StringBuilder();
			// The tab's class is the text of the Class property.
			returnString.Append(WebLayoutHelper.BeginTab((this as TabsNode).GetControlNameFromId("TabsControl"), this.Class.ToString()));
			foreach (BaseDesignerNode node in Children)
			{
				// Each page takes its name from the child's own TabControl id and its caption from
				// the child's Description.
				returnString.Append(WebLayoutHelper.BeginTabPage((node as TabNode).GetControlNameFromId("TabControl"), (node as TabNode).Description));
				returnString.Append((node as TabNode).GetAbstractWebForm(webFormPart));
				returnString.Append(WebLayoutHelper.EndTabPage());
			}
			returnString.Append(WebLayoutHelper.EndTab());
			return returnString.ToString();
		}

		/// <summary>
		/// Returns a bracketed list with one entry per TabNode child, in child order. Only the
		/// first entry is marked selected, and no tabs give [].
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder designTime = new StringBuilder();
			designTime.Append("[");
			bool first = true;
			foreach (TabNode tab in base.GetChildrenByType<TabNode>())
			{
				if (!first)
					designTime.Append(",");
				string status;
				if (first)
					status = "true";
				else
					status = "false";
				// Quotes are written as &quot; because the list lands inside the DesignTimeTabs
				// XML attribute. The doubled braces give literal braces. Tabs A and B give
				// [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] in encoded form.
				designTime.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tab.InternalName, status);
				first = false;
			}
			designTime.Append("]");
			return designTime.ToString();
		}
		#endregion

		#region BaseDesignerNodeOverride functions

		public override int GetHelpPageId()
		{
			return 19924;
		}

		#endregion
	}
}
