/*
 * Builds the web form markup for a set of tabs in two styles, and a separate abstract layout.
 * GetWebForm switches on Render. Default writes one header section per child, with the first
 * marked "selected", then a "tabs_container" section holding each child's own form, then a script
 * text block. gxui writes a TabPanel element with a title container and a content container per
 * TabNode, plus the DesignTimeTabs JSON from getDesignTimeTabsValue. IsVisibleProperty shows
 * either Class or Render, depending on the root WebFormNode's generator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Text;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDef("TabsTextBlock", ControlType_Enum.Script, ControlVisibilityType_Enum.AlwaysGenerate, "{InternalName}_TabsTextBlock", true)]
	[ControlDef("TabsControl", ControlType_Enum.Script, ControlVisibilityType_Enum.AlwaysGenerate, "{InternalName}_TabsControl", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		/// <summary>
		/// Read through GetClassType and stored in the property bag under "Class"; of the markup
		/// builders here, only GetAbstractWebForm uses it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.TabPanel)]
		[DefaultValue("Tab")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType Class { get { return GetClassType(this, "Class"); } set { SetPropertyValue("Class", value); } }

		/// <summary>
		/// Chooses the branch taken in GetWebForm; stored under the key "Render".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RenderEnum Render { get { return GetPropertyValue<RenderEnum>("Render"); } set { SetPropertyValue("Render", value); } }

		/// <summary>
		/// Render is visible only for a non-Default root generator and Class only for the Default
		/// one, so one of the two is shown at any time.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;
			if (propertyName == "Class")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;

			// Any other property name is rejected, with the name and this node's path in the
			// message.
			throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stb = new StringBuilder();
			RenderEnum rendering = Render;
			if (rendering == RenderEnum.Default)
			{
				stb.AppendFormat(WebFormHelper.BeginSection((string)GetControlNameFromId("TabsControl"), "tabs_control"));
				// Only the first tab's header gets the "selected" section; every later header uses
				// "tab_desc".
				bool first = true;
				// The foreach casts each child to TabNode, so every child here is expected to be
				// one.
				foreach (TabNode tab in Children)
				{
					if (first)
					{
						stb.Append(WebFormHelper.BeginSection("selected"));
						first = false;
					}
					else
					{
						stb.Append(WebFormHelper.BeginSection("tab_desc"));
					}
					// The header text block has an empty control name and holds only the tab's
					// Description.
					stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "", tab.Description));
					stb.Append(WebFormHelper.EndSection());
				}
				stb.Append(WebFormHelper.BeginSection("tabs_container"));
				// Walks the same Children in the same order as the header loop, so header i lines
				// up with content i; each content sits in its own unnamed section.
				foreach (IWebFormGenerator tab in Children)
				{
					stb.Append(WebFormHelper.BeginSection());
					stb.Append(tab.GetWebForm(webFormPart));
					stb.Append(WebFormHelper.EndSection());
				}
				// Closes "tabs_container" first, then the outer "tabs_control" section opened
				// above.
				stb.Append(WebFormHelper.EndSection());
				stb.Append(WebFormHelper.EndSection());

				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("GxFormat", 2);
				// The script text block calls hideTabs(); InternalName and the object name fill
				// any {0} and {1} placeholders in the generated text.
				stb.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", parameters), InternalName, FormDesignerPart.KBObject.Name);
			}
            else if (rendering == RenderEnum.gxui)
            {
                StringBuilder stbTabTitle = new StringBuilder();
                StringBuilder stbTabs = new StringBuilder();
                // Unlike the Default branch, this filters children by type, so non-TabNode
                // children are skipped rather than cast.
                foreach (TabNode tab in GetChildrenByType<TabNode>())
                {
                    // A title container's id is "Title" plus the tab's InternalName, while its
                    // content container uses InternalName alone.
                    stbTabTitle.AppendFormat(
                        "<container containerId=\"Title{0}\">{1}</container>",
                        tab.InternalName,
                        tab.Description);

                    stbTabs.AppendFormat(
                        "<container containerId=\"{0}\">{1}</container>",
                        tab.InternalName,
                        tab.GetWebForm(webFormPart));
                }
                // {0} is the DesignTimeTabs JSON, {1} the title containers, {2} the content
                // containers and {3} the control name.
                stb.AppendFormat(
                    "<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>",
                    getDesignTimeTabsValue(), stbTabTitle.ToString(), stbTabs.ToString(),
                    GetControlNameFromId("TabsControl"));
            }
			// A Render value other than Default or gxui leaves the builder empty and returns "".
			return stb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stb = new StringBuilder();
			// Begin Tabs/Tab components
			stb.Append(WebLayoutHelper.BeginTab((string)GetControlNameFromId("TabsControl"), Class.ToString()));
			foreach (TabNode designerNode in Children)
			{
				// Each page is named from the child's own "TabControl" id and titled with its
				// Description.
				stb.Append(WebLayoutHelper.BeginTabPage((string)designerNode.GetControlNameFromId("TabControl"), designerNode.Description));
				stb.Append(designerNode.GetAbstractWebForm(webFormPart));
				stb.Append(WebLayoutHelper.EndTabPage());
			}
			// End Tabs/Tab components
			stb.Append(WebLayoutHelper.EndTab());
			return stb.ToString();
		}

		/// <summary>
		/// Creates a Json structure with information about each tab used in the rendering.
		/// 
		/// Example:
		/// [{"id":"TABPANEL1","selected":"true"},{"id":"TABS","selected":"false"}]
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder stb = new StringBuilder();
			stb.Append("[");
			// The flag both marks only the first entry as selected and keeps the comma off the
			// front; with no tabs the result is "[]".
			bool firstUiControlIsActive = true;
			foreach (TabNode tab in GetChildrenByType<TabNode>())
			{
				if (!firstUiControlIsActive)
					stb.Append(",");
				// Quotes are written as &quot; because the array is placed inside the
				// DesignTimeTabs attribute value; doubled braces emit literal braces under
				// AppendFormat. With tabs A and B:
				// [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{&quot;id&quot;:&quot;B&quot;,...&quot;false&quot;}].
				stb.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tab.InternalName, firstUiControlIsActive ? "true" : "false");
				if (firstUiControlIsActive)
				{
					firstUiControlIsActive = false;
				}
			}

			stb.Append("]");

			return stb.ToString();
		}

		public override int GetHelpPageId()
		{
			// Fixed help page identifier returned for this node type.
			return 19924;
		}
	}
}
