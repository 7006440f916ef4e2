/*
 * Builds the form markup for a node that holds tabs, with one tab per child node. GetWebForm picks
 * its output by the Render setting. Default writes a title section for each child, then a
 * container that wraps each child's own form, then a script text block. gxui pairs title and
 * content containers inside a TabPanel element, whose DesignTimeTabs attribute comes from
 * getDesignTimeTabsValue. GetAbstractWebForm wraps each TabNode child's abstract form in a tab
 * page instead. IsVisibleProperty shows Render only when the root form's generator is not Sencha,
 * and Class only when it is.
 */
using System.ComponentModel;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebPanelBuilderGen;
using Artech.Common.Framework.Images;
using System;
using Artech.Genexus.Common.Helpers;
using System.Linq;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Tabs Node
	/// </summary>
	[ControlDef("TabsControl", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.Hide, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.Hide, "{InternalName}_TabsTextBlock", true)]
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		/// <summary>
		/// Render Node Type Render Property
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Default")]
		public RenderEnum Render
		{
			get { return this.GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Class Property
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.View)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Tab")]
		public ClassType Class
		{
			get { return GetClassType(this, "Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Checks if the given property of this node is visible and returns the result
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				return (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator) != WebFormGenerators_Enum.Sencha);
			}
			else if (propertyName == "Class")
			{
				return (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator) == WebFormGenerators_Enum.Sencha);
			}

			// Any property name other than Render or Class raises an exception that names the
			// property and this node's path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// GetWebForm
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			switch (Render)
			{
				case RenderEnum.Default:
					// Opens the outer section named after the TabsControl id; it is closed by the
					// second EndSection after the container.
					sb.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

					bool firstTab = true;
					// Every child is cast to TabNode here. The first gets a "selected" section and
					// the rest get "tab_desc", so three tabs yield selected, tab_desc, tab_desc.
					foreach (TabNode child in Children)
					{
						if (firstTab)
						{
							sb.Append(WebFormHelper.BeginSection("selected"));
							firstTab = false;
						}
						else
						{
							sb.Append(WebFormHelper.BeginSection("tab_desc"));
						}
						sb.Append(WebForm.TextBlock(string.Empty, string.Empty, child.Description));
						sb.Append(WebFormHelper.EndSection());
					}

					// A second pass over the same children emits each child's body in an unnamed
					// section, in the same order as the titles, so the Nth title matches the Nth
					// body.
					sb.Append(WebFormHelper.BeginSection("tabs_container"));
					{
						foreach (IWebFormGenerator child in Children)
						{
							sb.Append(WebFormHelper.BeginSection());
							sb.Append(child.GetWebForm(webFormPart));
							sb.Append(WebFormHelper.EndSection());
						}
					}
					// The first EndSection closes tabs_container and the next closes the outer
					// TabsControl section.
					sb.Append(WebFormHelper.EndSection());
					sb.Append(WebFormHelper.EndSection());

					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add("GxFormat", 2);

					// The text block's markup is used as a format string, with InternalName as {0}
					// and the KB object name as {1}.
					sb.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), string.Empty,
						"<script type=\"text/javascript\">hideTabs();</script>", parameters),
						this.InternalName, this.FormDesignerPart.KBObject.Name);
					break;
				case RenderEnum.gxui:
					StringBuilder sbcontents = new StringBuilder();
					StringBuilder sbtitles = new StringBuilder();

					// Only TabNode children are taken here. Titles and contents are built in step,
					// so the title container "Title<name>" pairs with the content container
					// "<name>" for the same child.
					using (IEnumerator<TabNode> enumerator = this.GetChildrenByType<TabNode>().GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							TabNode child = enumerator.Current;
							sbtitles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", child.InternalName, child.Description);
							sbcontents.AppendFormat("<container containerId=\"{0}\">{1}</container>", child.InternalName, child.GetWebForm(webFormPart));
						}
					}
					// {0} is the design-time tab list, {1} the title containers, {2} the content
					// containers and {3} the control name.
					sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), sbtitles.ToString(), sbcontents.ToString(), GetControlNameFromId("TabsControl"));
					break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// GetAbstractWebForm
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Class supplies the style for the tab group. Each page is named by the child's
			// TabControl id and titled by its description.
			sb.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
			using (IEnumerator<TabNode> tabEnum = this.Children.OfType<TabNode>().GetEnumerator())
			{
				while (tabEnum.MoveNext())
				{
					TabNode node = tabEnum.Current;

					sb.Append(WebLayoutHelper.BeginTabPage(node.GetControlNameFromId("TabControl"), node.Description));

					sb.Append(node.GetAbstractWebForm(webFormPart));

					sb.Append(WebLayoutHelper.EndTabPage());
				}
			}
			sb.Append(WebLayoutHelper.EndTab());
			return sb.ToString();
		}

		/// <summary>
		/// Gets the Design Time Tabs value
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder sb = new StringBuilder();
			// Append returns the same builder, so ss and sb write to one buffer.
			StringBuilder ss = sb.Append("[");
			bool firstTab = true;
			using (IEnumerator<TabNode> enumerator = this.GetChildrenByType<TabNode>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TabNode child = enumerator.Current;

					// A comma goes before every entry but the first, so two tabs give "{A},{B}"
					// with no trailing comma.
					if (!firstTab)
						ss.Append(",");

					string selected = "false";
					// Only the first tab is marked selected, matching the "selected" section in
					// the Default render.
					if (firstTab)
						selected = "true";

					// Braces are doubled to escape them in the format, and quotes are &quot;
					// because the result sits inside an XML attribute. For tabs A and B this
					// yields
					// [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...B...false...}].
					// With no tabs the result is "[]".
					sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, selected);

					firstTab = false;
				}
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Help Topic for each Node type
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
