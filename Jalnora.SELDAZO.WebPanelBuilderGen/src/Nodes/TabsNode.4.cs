/*
 * Builds the web form markup for a tab set in a designer whose children are TabNode objects, and
 * decides which of its two style properties the property grid shows. GetWebForm picks its output
 * by Render: gxui emits a single TabPanel control with per-tab title and content containers,
 * Default emits nested sections with a header row, a content container and a script text block.
 * GetAbstractWebForm emits a tab layout through WebLayoutHelper instead. In every path each child
 * TabNode supplies its own inner markup, while this node only wraps it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Controls;
using Jalnora.Core.UI;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Packages.DefaultParts;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO;
using Jalnora.SELDAZO.SmartDevices;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CustomPattern;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.Common.Models;
using Jalnora.SELDAZO.Packages.Editors.UI.Models;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs",false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDef("TabsControl", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsTextBlock", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		#region Properties
		/// <summary>
		/// Shown only when the root form uses the Default generator, as decided in
		/// IsVisibleProperty; the value is read and written through the property bag under the key
		/// "Class".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Tab")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.bctTabs)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType Class
		{
			get
			{
				return BaseDesignerNode.GetClassType(this, "Class");
			}
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Visible only for non-Default generators, so Class and Render are never shown together.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RenderEnum Render
		{
			get
			{
				return this.GetPropertyValue<RenderEnum>("Render");
			}
			set
			{
				SetPropertyValue("Render", value);
			}
		}
		#endregion

		#region INodeIsVisibleProperty
		/// <summary>
		/// Both branches read the generator of the root WebFormNode, so the two results are always
		/// opposite for the same form; any other property name reaches the throw.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				WebFormNode wfn = this.FormDesignerPart.RootElement as WebFormNode;
				return wfn.WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Default;
			}
			else if (propertyName == "Class")
			{
				WebFormNode wfn = this.FormDesignerPart.RootElement as WebFormNode;
				return wfn.WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Default;
			}

			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region IWebFormGenerator Members
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder res = new StringBuilder();
			// If Render is neither gxui nor Default, nothing is appended and an empty string is
			// returned.
			if (this.Render == RenderEnum.gxui)
			{
				StringBuilder desc = new StringBuilder();
				StringBuilder items = new StringBuilder();
				// Title and content containers share the tab InternalName as id, with "Title"
				// prefixed for the title, so the panel can pair them.
				foreach (TabNode tab in base.GetChildrenByType<TabNode>())
				{
					desc.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tab.InternalName, tab.Description);
					items.AppendFormat("<container containerId=\"{0}\">{1}</container>", tab.InternalName, tab.GetWebForm(webFormPart));
				}
				// For tabs A and B, DesignTimeTabs becomes a JSON array with the quotes written as
				// &quot; entities, where A is selected and B is not.
				res.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), desc.ToString(), items.ToString(), this.GetControlNameFromId("TabsControl"));
			}
			else if (this.Render == RenderEnum.Default) //////////////////DEFAULT//////////////////
			{
				res.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));

				Boolean isFirst = true;
				// Every child is cast to TabNode here, so a child of another type would throw; the
				// first tab header goes into a "selected" section and the rest into "tab_desc".
				foreach (TabNode tab in this.Children)
				{
					if (isFirst)
					{
						res.Append(WebFormHelper.BeginSection("selected"));
					}
					else
					{
						res.Append(WebFormHelper.BeginSection("tab_desc"));
					}
					res.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Empty, String.Empty, tab.Description));
					res.Append(WebFormHelper.EndSection());
					isFirst = false;
				}

				res.Append(WebFormHelper.BeginSection("tabs_container"));
				// Content sections are appended in the same child order as the headers, so header
				// N matches content N.
				foreach (var child in this.Children)
				{
					IWebFormGenerator webFormGenerator = (IWebFormGenerator)child;
					res.Append(WebFormHelper.BeginSection());
					res.Append(webFormGenerator.GetWebForm(webFormPart));

					res.Append(WebFormHelper.EndSection());
				}
				res.Append(WebFormHelper.EndSection());
				// Closes the outer tabs_control section opened before the header loop.
				res.Append(WebFormHelper.EndSection());

				var properties = new Dictionary<string, object>() ;
				properties.Add("GxFormat", 2);
				// The text block markup is itself used as a format string, so {0} and {1} inside
				// it are filled with InternalName and the object name.
				res.AppendFormat(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), String.Empty, "<script type=\"text/javascript\">hideTabs();</script>", properties), this.InternalName, this.FormDesignerPart.KBObject.Name);
			}
			return res.ToString();
		}
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			webForm.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), this.Class.ToString()));
			// OfType silently skips non-tab children here, unlike the casts in GetWebForm.
			foreach (var child in this.Children.OfType<TabNode>())
			{
				webForm.Append(WebLayoutHelper.BeginTabPage(child.GetControlNameFromId("TabControl"), child.Description));
				webForm.Append(child.GetAbstractWebForm(webFormPart));
				webForm.Append(WebLayoutHelper.EndTabPage());//ends tab page
			}
			webForm.Append(WebLayoutHelper.EndTab());//ends tab
			return webForm.ToString();

		}

		#endregion

		#region Auxiliary
		/// <summary>
		/// Marks only the first TabNode as selected; with no tabs it returns "[]".
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder res = new StringBuilder();
			res.Append("[");
			Boolean isFirst = true;
			foreach (var child in this.GetChildrenByType<TabNode>())
			{
				if (!isFirst)
					res.Append(",");
				var selectedValue = (isFirst) ? "true" : "false";
				res.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, selectedValue);
				isFirst = false;
			}
			res.Append("]");
			return res.ToString();

		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
