/*
 * Builds the web form markup for a tab control designer node whose children are tab nodes.
 * GetWebForm picks one of two outputs by the Render property: nested sections with a header strip
 * and a content container, or a gxui TabPanel. GetAbstractWebForm emits layout tab markup through
 * WebLayoutHelper instead, styled by Class. Which of Class and Render the designer shows depends
 * on whether the root web form uses the declarative generator. In every path each child tab
 * supplies its own inner markup through its GetWebForm or GetAbstractWebForm.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Resources = LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDef("TabsControl", ControlType_Enum.Declarative, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsControl", true)]
	[ControlDef("TabsTextBlock", ControlType_Enum.Declarative, ControlVisibilityType_Enum.Visible, "{InternalName}_TabsTextBlock", true)]
	public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		#region Public Properties

		[Category("Appearance")]
		[BaseClassType( BaseClassTypesEnum.Tabs )]
		[DefaultValue("Tab")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public ClassType Class
		{
			get { return GetClassType( this, "Class" ); }
			set { SetPropertyValue("Class", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}
		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Class is shown only under the declarative generator and Render only otherwise, so
			// exactly one is visible at a time. Any other property name throws.
			if( propertyName == "Class" )
				return ( (WebFormNode)( ( this.FormDesignerPart.RootElement ) ) ).WebFormGenerator == WebFormGenerators_Enum.Declarative;
			else if( propertyName == "Render" )
				return ( (WebFormNode)( ( this.FormDesignerPart.RootElement ) ) ).WebFormGenerator != WebFormGenerators_Enum.Declarative;
			else
				throw new WebPanelDesignerException( string.Format( Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path ) );
		}
		#endregion

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder tabControl = new StringBuilder();

			RenderEnum render = this.Render;

			if( render == RenderEnum.Default )
			{
				// The section text is used as a format string with no arguments, so it must not
				// contain brace placeholders.
				tabControl.AppendFormat( WebFormHelper.BeginSection( this.GetControlNameFromId( "TabsControl" ), "tabs_control" ) );

				bool firstTab = true;
				// The foreach casts every child to TabNode, so a child of any other type throws
				// InvalidCastException here.
				foreach( TabNode tabNode in this.Children )
				{
					// Only the first tab's header gets the "selected" section and the rest get
					// "tab_desc", so with tabs A, B and C only A starts selected.
					if( firstTab )
					{
						tabControl.Append( WebFormHelper.BeginSection( "selected" ) );
						firstTab = false;
					}
					else
					{
						tabControl.Append( WebFormHelper.BeginSection( "tab_desc" ) );
					}

					tabControl.Append( WebForm.TextBlock( string.Empty, "", tabNode.Description ) );
					tabControl.Append( WebFormHelper.EndSection() );
				}

				// Headers are written in the first loop and bodies in this second one, in the same
				// child order, so header n matches body n.
				tabControl.Append( WebFormHelper.BeginSection( "tabs_container" ) );

				foreach( IWebFormGenerator child in this.Children )
				{
					tabControl.Append( WebFormHelper.BeginSection() );
					tabControl.Append( child.GetWebForm( webFormPart ) );
					tabControl.Append( WebFormHelper.EndSection() );
				}

				// The first EndSection closes tabs_container and the second closes the
				// tabs_control section opened at the start.
				tabControl.Append( WebFormHelper.EndSection() );
				tabControl.Append( WebFormHelper.EndSection() );

				Dictionary<string, object> attributes = new Dictionary<string, object>();
				attributes.Add( "GxFormat", 2 );

				// The text block is used as a format string, so any {0} or {1} in it becomes the
				// internal name or the object name.
				tabControl.AppendFormat(
					WebForm.TextBlock(
							this.GetControlNameFromId( "TabsTextBlock" ),
							"",
							"<script type=\"text/javascript\">hideTabs();</script>",
							attributes
						),
					this.InternalName,
					this.FormDesignerPart.KBObject.Name );
			}
			else if( render == RenderEnum.gxui )
			{
				StringBuilder sbTabControls = new StringBuilder();
				StringBuilder sbTabPages = new StringBuilder();

				// Titles and pages go into separate builders, so all title containers come before
				// all page containers in the panel, each tied to its page through the "Title"
				// prefix on the tab's internal name.
				foreach( TabNode tabNode in this.GetChildrenByType<TabNode>() )
				{
					sbTabControls.AppendFormat( "<container containerId=\"Title{0}\">{1}</container>", tabNode.InternalName, tabNode.Description );
					sbTabPages.AppendFormat( "<container containerId=\"{0}\">{1}</container>", tabNode.InternalName, tabNode.GetWebForm( webFormPart ) );
				}

				// {0} is the design-time tab list, {1} the titles, {2} the pages and {3} the
				// control name.
				tabControl.AppendFormat( "<gxgxui.TabPanel AutoWidth=\"True\" AutoHeight=\"True\" DesignTimeTabs=\"{0}\" Layout=\"Default\" AddToParentGxUIControl=\"false\" ControlName=\"{3}\">{1}{2}</gxgxui.TabPanel>", this.getDesignTimeTabsValue(), sbTabControls.ToString(), sbTabPages.ToString(), this.GetControlNameFromId( "TabsControl" ) );
			}

			// Any Render value other than Default or gxui leaves the builder empty and returns an
			// empty string.
			return tabControl.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder strTabPanel = new StringBuilder();

			strTabPanel.Append( WebLayoutHelper.BeginTab( this.GetControlNameFromId( "TabsControl" ), ( this.Class ).ToString() ) );

			// Each tab page is named from the child's own TabControl id, not from this node's id.
			foreach( TabNode tabNode in this.Children )
			{
				strTabPanel.Append( WebLayoutHelper.BeginTabPage( tabNode.GetControlNameFromId( "TabControl" ), tabNode.Description ) );

				strTabPanel.Append( tabNode.GetAbstractWebForm( webFormPart ) );

				strTabPanel.Append( WebLayoutHelper.EndTabPage() );
			}

			strTabPanel.Append( WebLayoutHelper.EndTab() );

			return strTabPanel.ToString();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// With no TabNode children the result is just "[]". The first tab is marked selected and
		/// every later one is not.
		/// </summary>
		private string getDesignTimeTabsValue()
		{
			StringBuilder strDesignTimeTabs = new StringBuilder();

			strDesignTimeTabs.Append( "[" );

			bool firstTime = true;
			foreach( TabNode tabNode in this.GetChildrenByType<TabNode>() )
			{
				if( !firstTime )
				{
					strDesignTimeTabs.Append( "," );
				}

				string selected = "false";
				if( firstTime ) selected = "true";

				// Braces are doubled because this is a format string. The quotes are written as
				// &quot; because the value ends up inside a double-quoted attribute. For tabs A
				// and B the result is
				// [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{...B...false...}].
				strDesignTimeTabs.AppendFormat( @"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, selected );

				firstTime = false;
			}

			strDesignTimeTabs.Append( "]" );

			return strDesignTimeTabs.ToString();
		}
		#endregion

		#region Public override Methods

		public override int GetHelpPageId()
		{
			return 19924;
		}
		#endregion
	}
}
