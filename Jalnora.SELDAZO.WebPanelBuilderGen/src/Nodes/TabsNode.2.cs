/*
 * Produces the markup for a tabs container node in the web panel designer, in a form chosen by the
 * node's properties. GetWebForm branches on Render. The gxui branch builds one TabPanel element
 * from title and content containers for each TabNode child, plus a JSON tab list from
 * getDesignTimeTabsValue. The Default branch nests sections: title blocks with the first marked
 * selected, a container holding each child's form, and a trailing script block that calls
 * hideTabs(). GetAbstractWebForm writes a tab layout with one page per TabNode child.
 * IsVisibleProperty makes Render and Class mutually exclusive, depending on the root form's
 * generator.
 */
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using WebFormDefinitionNode = Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop.ObjectViewer;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs"
		, false
		, "Tabs"
		, InternalNameVisible = true
		, InternalNameDescription = "ControlName"
		)]
	[ControlDef("TabsControl"
		, ControlType_Enum.ContainerControl
		, ControlVisibilityType_Enum.InDesigner
		, "{InternalName}"
		, true
		, new string[] { "{InternalName}_TabsControl" }
		)]
	[ControlDef("TabsTextBlock"
		, ControlType_Enum.ContainerControl
		, ControlVisibilityType_Enum.InDesigner
		, "{InternalName}_TabsTextBlock"
		, true
		)]
	public partial class TabsNode : BaseDesignerNode,                
	IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.WWStandardTab)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue("Tab")]
		public ClassType Class
		{
			get { return (ClassType)GetClassType(this, "Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue("Default")]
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
                    {
                        // The root element is cast to WebFormNode, so this throws
                        // InvalidCastException if the designer root is any other node type.
                        return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Default;        
                    }
                case "Class":
                    {
                        return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Default;
                    }                                                                 
				default:
					// Only Render and Class have cases here; any other name raises
					// WebPanelDesignerException carrying the property name and this node's Path.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#region IWebFormGenerator Members
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbWebForm = new StringBuilder();
		
			StringBuilder sbTabsTitleSection = new StringBuilder();
			StringBuilder sbTabsSection = new StringBuilder();

            // If Render is neither gxui nor Default, neither branch runs and the method returns an
            // empty string.
            if (Render == RenderEnum.gxui)
            {
                // This branch visits only TabNode children and skips others, while the Default
                // branch casts every child.
                foreach (TabNode child in GetChildrenByType<TabNode>())
                {
                    sbTabsTitleSection.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", child.InternalName, child.Description);
                    sbTabsSection.AppendFormat("<container containerId=\"{0}\">{1}</container>", child.InternalName, child.GetWebForm(webFormPart));
                }
                // Placeholders: {0} is the design-time tab JSON, {1} the title containers and {2}
                // the content containers, both in child order, and {3} the control name.
                sbWebForm.AppendFormat("<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), sbTabsTitleSection.ToString(), sbTabsSection.ToString(), GetControlNameFromId("TabsControl"));
            }
            else if (Render == RenderEnum.Default)
			{
				sbWebForm.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));

					// Append one title section per tab
					bool bFirst = true;
					using (var eTitles = Children.GetEnumerator())
					{
						while (eTitles.MoveNext())
						{
							// Every child must be a TabNode here, otherwise the cast throws
							// InvalidCastException.
							TabNode tab = (TabNode)eTitles.Current;
							// Only the first title gets the "selected" section. With tabs A, B and
							// C, A is selected and B and C get "tab_desc".
							if (bFirst)
							{
								sbWebForm.Append(WebFormHelper.BeginSection("selected"));
								bFirst = false;
							}
							else
							{
								sbWebForm.Append(WebFormHelper.BeginSection("tab_desc"));
							}
							sbWebForm.Append(WebForm.TextBlock(string.Empty, "", tab.Description));
							sbWebForm.Append(WebFormHelper.EndSection());
						}
					}

					sbWebForm.Append(WebFormHelper.BeginSection("tabs_container"));

					// Append all children
					using (var eChildren = Children.GetEnumerator())
					{
						while (eChildren.MoveNext())
						{
							// Each child must implement IWebFormGenerator. Its markup is wrapped
							// in an unnamed section, in the same order as the titles above.
							IWebFormGenerator child = (IWebFormGenerator)eChildren.Current;
							sbWebForm.Append(WebFormHelper.BeginSection());
							sbWebForm.Append(child.GetWebForm(webFormPart));
							sbWebForm.Append(WebFormHelper.EndSection());
						}
					}

					// The first EndSection closes tabs_container and the second closes the outer
					// tabs_control section, in reverse order of opening.
					sbWebForm.Append(WebFormHelper.EndSection());
					sbWebForm.Append(WebFormHelper.EndSection());

					// The script text block follows the closed sections, so hideTabs() comes after
					// the tab markup. InternalName and the object name are supplied as format
					// arguments.
					sbWebForm.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", new Dictionary<string, object>() { { "GxFormat", 2 } }), InternalName, FormDesignerPart.KBObject.Name);
			}
		
			return sbWebForm.ToString();
		}
		#endregion
		#region IAbstractWebFormGenerator Members
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbWebForm = new StringBuilder();
			// The tab's class comes from Class.ToString(), the property shown only under the
			// Default generator.
			sbWebForm.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
			foreach (var child in Children.OfType<TabNode>())
			{
				// Each page takes its name from the child's own TabControl control id and its
				// caption from the child's Description.
				sbWebForm.Append(WebLayoutHelper.BeginTabPage(child.GetControlNameFromId("TabControl"), child.Description));
				sbWebForm.Append(child.GetAbstractWebForm(webFormPart));
				sbWebForm.Append(WebLayoutHelper.EndTabPage());
			}
			sbWebForm.Append(WebLayoutHelper.EndTab());

			return sbWebForm.ToString();
		}
		#endregion

		// Builds the JSON array for the DesignTimeTabs attribute from TabNode children in order.
		// With no tabs it returns "[]".
		private string getDesignTimeTabsValue()
		{
			StringBuilder sbWebForm = new StringBuilder();
			bool bFirst;
			 bFirst = true;
			sbWebForm.Append("[");	
				
				using (var eChildren = this.GetChildrenByType<TabNode>().GetEnumerator())
				{
					while (eChildren.MoveNext())
					{
						var child = eChildren.Current;
						// The comma goes before every entry except the first, so no trailing comma
						// is left before the closing bracket.
						if (!bFirst)
						{						
							sbWebForm.Append(",");
						}		
						
						// Only the first tab is marked selected, matching the first title being
						// selected in the Default rendering.
						string selected = bFirst ? "true" : "false";
						// Quotes are written as &quot; because the JSON sits inside a
						// double-quoted DesignTimeTabs attribute. Two tabs A and B give
						// [{"id":"A","selected":"true"},{"id":"B","selected":"false"}] in encoded
						// form.
						sbWebForm.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", child.InternalName, selected);
						
						bFirst = false;
					}
				}
				
				sbWebForm.Append("]");	

			return sbWebForm.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
