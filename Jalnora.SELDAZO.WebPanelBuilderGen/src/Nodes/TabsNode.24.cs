/*
 * Turns a tab control in the form designer into web form markup built from its child tab nodes,
 * and into an abstract layout form. Class and Render are read from and written to the node's
 * property bag, and IsVisibleProperty shows exactly one of them, depending on whether the root
 * form's generator is WebPanel. GetWebForm reads Render once and builds one of two outputs.
 * Default gives a strip of tab headers, a container of tab pages and a script text block. gxui
 * gives a single TabPanel element whose DesignTimeTabs attribute comes from
 * getDesignTimeTabsValue. GetAbstractWebForm wraps each child's own abstract form in tab page
 * markers.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("TabsControl", ControlType_Enum.Div, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsTextBlock", true)]
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	public class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
        public enum RenderEnum
        {
            /// <summary>
            /// Default
            /// </summary>
            Default,
            /// <summary>
            /// Gxui
            /// </summary>
            gxui
        }

        // Properties
        #region Class
        /// <summary>
        /// Tab Panel class
        /// </summary>
		[DefaultValue("Tab")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.TAB)]
        public ClassType Class
		{
			get { return (ClassType)GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}
        #endregion // Class

        #region Render
        /// <summary>
        /// Rendering property. Default or gxui.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Default")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }
		#endregion // Render

		#region INodeIsVisibleProperty implementation
		/// <summary>
        /// Determines if the <see cref="System.ComponentModel.PropertyDescriptor"/> is visible.
        /// </summary>
        /// <param name="propertyName">Name of the <see cref="System.ComponentModel.PropertyDescriptor"/>.</param>
        /// <param name="propertyBag">The property bag of the current node.</param>
        /// <returns></returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only the two properties handled here are expected to reach this resolver. Any other
            // name throws WebPanelDesignerException, with the name and this node's path in the
            // message.
            switch (propertyName)
            {
                case "Render":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebPanel;

                case "Class":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName,this.Path));
            }
        }
        #endregion

        #region IWebFormGenerator implementation
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="This is the only way to implement this functionality in our node.")]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();

			// Render is read once into a local, so both branch tests use the same value. A value
			// that matches neither branch makes the method return an empty string.
			RenderEnum render = Render;
            if (render == RenderEnum.Default)
            {
				// Tabs Section
				webForm.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));
				bool first = true;
				// Each child is cast to TabNode by the foreach, so a child of any other type
				// throws InvalidCastException here.
				foreach (TabNode currentTab in this.Children)
				{
					// Only the first tab is opened with the "selected" section, and every later
					// one uses "tab_desc". With three tabs the headers come out as selected,
					// tab_desc, tab_desc.
					if (first)
					{
						webForm.Append(WebFormHelper.BeginSection("selected"));
						first = false;
					}
					else
					{
						webForm.Append(WebFormHelper.BeginSection("tab_desc"));
					}
					webForm.Append(WebForm.TextBlock(string.Empty, "", currentTab.Description));
					webForm.Append(WebFormHelper.EndSection());
				}

				// Tab pages section
				webForm.Append(WebFormHelper.BeginSection("tabs_container"));
				// This second pass emits the page bodies in the same child order as the headers,
				// each wrapped in its own plain section.
				foreach (IWebFormGenerator currentChild in this.Children)
				{
					webForm.Append(WebFormHelper.BeginSection());
					webForm.Append(currentChild.GetWebForm(webFormPart));
					webForm.Append(WebFormHelper.EndSection());
				}
				// The first EndSection closes tabs_container and the second closes the TabsControl
				// section opened at the start.
				webForm.Append(WebFormHelper.EndSection());
				webForm.Append(WebFormHelper.EndSection());

				Dictionary<string, object> textBlockProperties = new Dictionary<string, object>();
				textBlockProperties.Add("GxFormat", 2);
				// The text block output is used as a format string. Any {0} or {1} placeholders in
				// it are replaced with InternalName and the KB object's name.
				webForm.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", @"<script type=""text/javascript"">hideTabs();</script>", textBlockProperties), InternalName, FormDesignerPart.KBObject.Name);
			}
            else if (render == RenderEnum.gxui)
            {
				StringBuilder tabContainers = new StringBuilder();
				StringBuilder tabControls = new StringBuilder();
				// GetChildrenByType filters by type, so unlike the Default branch, children that
				// are not TabNode are skipped rather than cast.
				foreach (TabNode tab in GetChildrenByType<TabNode>())
				{
					// Each tab adds a title container whose id is "Title" followed by its internal
					// name, and a content container whose id is the internal name alone. The two
					// stay paired by that name.
					tabContainers.AppendFormat(@"<container containerId=""Title{0}"">{1}</container>", tab.InternalName, tab.Description);
					tabControls.AppendFormat(@"<container containerId=""{0}"">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart));
				}

				// Format arguments are placed so that all titles ({1}) come before all contents
				// ({2}), while {0} and {3} fill attributes.
				webForm.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"" ControlName=""{3}"">{1}{2}</gxgxui.TabPanel>",
					getDesignTimeTabsValue(),
					tabContainers.ToString(),
					tabControls.ToString(),
					GetControlNameFromId("TabsControl")
					);
			}

            return webForm.ToString();
        }

		/// <summary>
		/// Gets the compatible abstract form for the transaction.
		/// </summary>
		/// <param name="webFormPart">Object to generate the form for.</param>
		/// <returns>The compatible form for the specified object, including it's children.</returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			// The Class property's string form is passed as the tab's class.
			webForm.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
            foreach (TabNode currentTab in this.Children)
            {
				// The page name comes from the child's own "TabControl" id, and the page caption
				// is the child's description.
				webForm.Append(WebLayoutHelper.BeginTabPage(currentTab.GetControlNameFromId("TabControl"),currentTab.Description));
				webForm.Append(currentTab.GetAbstractWebForm(webFormPart));
                webForm.Append(WebLayoutHelper.EndTabPage());
            }

			webForm.Append(WebLayoutHelper.EndTab());
			return webForm.ToString();
		}
		#endregion

		/// <summary>
		/// Builds a JSON-style array with one entry per TabNode child, in child order, and marks
		/// only the first as selected. With no tabs it returns "[]".
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder val = new StringBuilder();

            val.Append("[");
            bool first = true;
            foreach (TabNode tab in GetChildrenByType<TabNode>())
            {
                if (!first)
                {
                    val.Append(",");
                }
                string selected = "false";
                if (first)
                {
                    selected = "true";
                }
                // Quotes are written as &quot; so the array can sit inside the double-quoted
                // DesignTimeTabs attribute, and the doubled braces emit literal braces. Tabs A and
                // B give
                // [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{&quot;id&quot;:&quot;B&quot;,&quot;selected&quot;:&quot;false&quot;}].
                val.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tab.InternalName, selected);
                first = false;
            } 
            val.Append("]");

			return val.ToString();
		}

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }
	}
}
