/*
 * Builds the form markup for a tab container node in the web panel designer. GetWebForm switches
 * on Render: gxui emits a TabPanel element with a title container and a content container for each
 * TabNode child, plus a JSON DesignTimeTabs attribute from getDesignTimeTabsValue. Default instead
 * emits nested sections, with all titles first, then a tabs_container of contents, then a text
 * block carrying a hideTabs script. GetAbstractWebForm wraps each TabNode child's abstract output
 * in tab-page markup, styled by Class. IsVisibleProperty ties both properties to the root form's
 * generator, so exactly one of Render and Class is shown at a time.
 */
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Framework.Design;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Reflection;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("TabsControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibilityHidden, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibilityHidden, "{InternalName}_TabsTextBlock", true)]
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{

		[Category("Appearance")]
		[DefaultValue("Tab")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.tabs)]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get { return GetClassType(this, "Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[Category("Appearance")]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Render":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.DesignTime;
				case "Class":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DesignTime;
				default:
					// Any other property name raises WebPanelDesignerException with the name and
					// node path, so each property using this resolver needs its own case here.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Render values other than gxui and Default append nothing, so the result is an empty
			// string.
			switch (this.Render)
			{
				case RenderEnum.gxui:
					{
						StringBuilder titles = new StringBuilder();
						StringBuilder tabs = new StringBuilder();

						// Tab "T1" described "Info" yields a title container "TitleT1" holding
						// "Info" and a content container "T1" holding that tab's own form.
						foreach (TabNode tab in GetChildrenByType<TabNode>())
						{
							titles.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tab.InternalName, tab.Description);
							tabs.AppendFormat("<container containerId=\"{0}\">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart));
						}

						// Placeholder {0} takes the JSON array, {1} the titles, {2} the contents
						// and {3} the control name.
						sb.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), titles.ToString(), tabs.ToString(), this.GetControlNameFromId("TabsControl"));
						break;
					}
				case RenderEnum.Default:
					{
						Dictionary<string, object> parameters = new Dictionary<string, object> { { "GxFormat", 2 } };
						// Only the first title opens with the "selected" section; every later
						// title uses "tab_desc".
						bool tabOpen = true;

						sb.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

						// The foreach casts each child to TabNode, so in this branch every child
						// must be a TabNode.
						foreach (TabNode tab in this.Children)
						{
							if (tabOpen)
							{
								sb.Append(WebFormHelper.BeginSection("selected"));
								tabOpen = false;
							}
							else
							{
								sb.Append(WebFormHelper.BeginSection("tab_desc"));
							}
							sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, string.Empty, tab.Description));
							sb.Append(WebFormHelper.EndSection());
						}

						sb.Append(WebFormHelper.BeginSection("tabs_container"));

						// This second pass walks the same children in the same order, so the nth
						// content section matches the nth title; each child must implement
						// IWebFormGenerator.
						foreach (IWebFormGenerator node in this.Children)
						{
							sb.Append(WebFormHelper.BeginSection());
							sb.Append(node.GetWebForm(webFormPart));
							sb.Append(WebFormHelper.EndSection());
						}

						// These two calls close tabs_container and then the outer tabs_control
						// section opened before the title loop.
						sb.Append(WebFormHelper.EndSection());
						sb.Append(WebFormHelper.EndSection());

						// The text block result is used as a format string, so any {0} or {1} in
						// it becomes the node's InternalName or the KB object name.
						sb.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TabsTextBlock"), string.Empty, "<script type=\"text/javascript\">hideTabs();</script>", parameters), this.InternalName, this.FormDesignerPart.KBObject.Name);
						break;
					}
			}

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()));

			// OfType skips children that are not TabNode, unlike the Default branch of GetWebForm,
			// which casts every child.
			foreach (TabNode tab in this.Children.OfType<TabNode>())
			{
				sb.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));

				sb.Append(tab.GetAbstractWebForm(webFormPart));

				sb.Append(WebLayoutHelper.EndTabPage());
			}

			sb.Append(WebLayoutHelper.EndTab());

			return sb.ToString();
		}

		/// <summary>
		/// Génère le tableau JSON conforme au paramètre DesignTimeTabs du contrôle GxUI
		/// </summary>
		/// <returns>Tableau JSON sous forme de chaîne de caractères</returns>
		private string getDesignTimeTabsValue()
		{
			StringBuilder designTimeTabs = new StringBuilder();

			designTimeTabs.Append("[");

			// Only the first tab gets "true". Tabs A and B give
			// [{"id":"A","selected":"true"},{"id":"B","selected":"false"}], with each quote
			// written as &quot;. With no tabs the result is "[]".
			bool selected = true;

			foreach (TabNode tab in this.GetChildrenByType<TabNode>())
			{
				// A comma goes before every entry except the first, so the array never starts with
				// a comma or ends with one.
				if (selected == false)
					designTimeTabs.Append(",");

				string strSel;

				if (selected == true)
					strSel = "true";
				else
					strSel = "false";

				// Quotes are written as &quot; because the array is placed inside the
				// double-quoted DesignTimeTabs attribute; the doubled braces emit literal { and }.
				designTimeTabs.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tab.InternalName, strSel);

				selected = false;
			}

			designTimeTabs.Append("]");

			return designTimeTabs.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
