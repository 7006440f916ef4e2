/*
 * A designer container that turns its TabNode children into a tab control. It allows only TabNode
 * children. Which appearance property is visible depends on the web form generator: Render for
 * non-Evo1 forms and Class for Evo1. GetWebForm uses Render to choose between nested sections with
 * a script text block and a gxui TabPanel. GetAbstractWebForm wraps each child's responsive layout
 * in a tab page styled by Class. In every output form, titles and pages are emitted in child
 * order, and that order is what pairs a title with its content.
 */
using System;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using System.Collections.Generic;
using System.Linq;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ChildDefinition(typeof(TabNode), true, false)]
	[ControlDef( "TabsControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Always, "{InternalName}", true, new string[] { "{InternalName}_TabsControl" }) ]
	[ControlDef( "TabsTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Always, "{InternalName}_TabsTextBlock", true)  ]
	[NodeDefinition("Tabs", false, "Tabs", InternalNameVisible = true, InternalNameDescription = "ControlName")]
	public class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		internal static class ControlsInternalId
		{
			public const string TabsControl = "TabsControl";
			public const string TabsTextBlock = "TabsTextBlock";
		}

		// Chooses the markup GetWebForm emits; it is only offered when the generator is not Evo1.
		public enum RenderEnum
		{
			Default = 0,
			gxui = 1,
		}

		#region Constructors

		public TabsNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{

		}

		#endregion

		#region Properties
		// Read only by GetAbstractWebForm, the Evo1 path, which is why IsVisibleProperty shows it
		// only for Evo1.
		[Category("Appearance"), DefaultValue("Tab"), NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.TabControl)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get { return GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}


		[Category("Appearance"), DefaultValue("Default"), NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}
		#endregion

		#region INodeIsVisibleProperty members
		// Render and Class are mutually exclusive in the property grid, split on whether the root
		// form's generator is Evo1. Any other property name throws.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Render":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Evo1;
				case "Class":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Evo1;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion
		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			// A Render value other than the two cases leaves the builder empty, so an empty string
			// is returned.
			switch (this.Render)
			{
				case RenderEnum.Default:
					builder.AppendFormat(Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));
					bool isFirst = true;
					// The first tab's title goes in a "selected" section and every later title in
					// a "tab_desc" section, so the first tab opens selected.
					foreach (TabNode tab in this.Children)
					{
						if (isFirst)
						{
							builder.Append(Common.Helpers.WebFormHelper.BeginSection("selected"));
							isFirst = false;
						}
						else
						{
							builder.Append(Common.Helpers.WebFormHelper.BeginSection("tab_desc"));
						}
						builder.Append(WebForm.TextBlock(String.Empty, "", tab.Description));
						builder.Append(Common.Helpers.WebFormHelper.EndSection());

					}
					builder.Append(Common.Helpers.WebFormHelper.BeginSection("tabs_container"));
					// The content sections are written in the same child order as the titles,
					// which is how each title is matched to its page.
					foreach (IWebFormGenerator node in this.Children)
					{
						builder.Append(Common.Helpers.WebFormHelper.BeginSection());
						builder.Append(node.GetWebForm(webFormPart));
						builder.Append(Common.Helpers.WebFormHelper.EndSection());
					}
					// The first EndSection closes tabs_container and the second closes the outer
					// tabs_control section.
					builder.Append(Common.Helpers.WebFormHelper.EndSection());
					builder.Append(Common.Helpers.WebFormHelper.EndSection());
					Dictionary<string, object> propertiesForTextBlock = new Dictionary<string, object>();
					propertiesForTextBlock.Add("GxFormat", 2);
					// The text block carries a script calling hideTabs, with GxFormat set to 2.
					// InternalName and the KB object's name are passed as format arguments for any
					// {0} and {1} placeholders in the generated markup.
					builder.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", propertiesForTextBlock), InternalName, ((Artech.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).KBObject.Name);
					break;

				case RenderEnum.gxui:
					StringBuilder tabNodes = new StringBuilder();
					StringBuilder tabPages = new StringBuilder();
					// Builds two lists in step: tabNodes holds one title container per tab with id
					// "Title" plus the tab's InternalName, and tabPages holds the page content
					// under the InternalName itself. For example, tab A titled First gives a
					// container TitleA holding First and a container A holding A's form.
					foreach (TabNode childrenByType in this.GetChildrenByType<TabNode>())
					{
						tabNodes.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", childrenByType.InternalName, childrenByType.Description);
						tabPages.AppendFormat("<container containerId=\"{0}\">{1}</container>", childrenByType.InternalName, childrenByType.GetWebForm(webFormPart));
					}
					// The format slots are {0} the design-time tab list, {1} the titles, {2} the
					// pages and {3} the control name; the last sits inside the opening tag even
					// though it is the last argument.
					builder.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), tabNodes.ToString(), tabPages.ToString(), GetControlNameFromId("TabsControl"));
					break;
			}
			return builder.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();

			// Opens the tab control with this node's control name and Class text, then adds one
			// tab page per TabNode child, named from that child's TabControl id.
			result.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), this.Class.ToString()));
			foreach (TabNode tabNode in this.Children.OfType<TabNode>())
			{
				result.Append(WebLayoutHelper.BeginTabPage(tabNode.GetControlNameFromId("TabControl"), tabNode.Description));
				result.Append(tabNode.GetAbstractWebForm(webFormPart));
				result.Append(WebLayoutHelper.EndTabPage());
			}
			result.Append(WebLayoutHelper.EndTab());

			return result.ToString();
		}
		#endregion
		// Builds the DesignTimeTabs list with quotes written as &quot; so it fits inside an
		// attribute value. Only the first tab is marked selected. For example, tabs A and B give
		// [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] before encoding, and no
		// tabs give [].
		private string getDesignTimeTabsValue()
		{
			StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("[");
			Boolean isFirst = true;
			foreach (TabNode child in this.GetChildrenByType<TabNode>())
			{
				if (!isFirst)
				{
					builder.Append(",");
				}
				string selected = isFirst ? "true" : "false";
				builder.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, selected);
				isFirst = false;
			}
			builder.Append("]");
			return builder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
