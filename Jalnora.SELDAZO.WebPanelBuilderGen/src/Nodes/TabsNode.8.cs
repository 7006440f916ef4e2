/*
 * Generates web form markup for a tab control node whose children are tab nodes. GetWebForm picks
 * its output by the Render property. The Default path writes a header section per child, then a
 * container holding each child's own markup, then a script text block. The gxui path builds a
 * TabPanel element from title and page containers, plus a design-time tabs array built by
 * getDesignTimeTabsValue. GetAbstractWebForm writes a layout tab with one tab page per TabNode
 * child. IsVisibleProperty shows Render only when the root form's generator is not Javascript, and
 * Class only when it is.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Drawing;
using Artech.Common.Ext;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Helpers.Drawing;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
   [ControlDef("TabsControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.VISIBLE_ALWAYS, "{InternalName}_TabsControl", true)]
   [ControlDef("TabsTextBlock", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.VISIBLE_ALWAYS, "{InternalName}_TabsTextBlock", true)]
   public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
   {
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      [Category("Appearance")]
      [BaseClassType(BaseClassTypesEnum.BaseTabs)]
      [DefaultValue("Tab")]
      [NodePropertyDefinition]
      public ClassType Class
      {
         get { return GetClassType(this, "Class"); }
         set { SetPropertyValue("Class", value); }
      }

      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      [Category("Appearance")]
      [DefaultValue("Default")]
      [NodePropertyDefinition]
      public RenderEnum Render
      {
         get { return GetPropertyValue<RenderEnum>("Render"); }
         set { SetPropertyValue("Render", value); }
      }



      #region IWebFormGenerator
      /// <summary>
      /// Only Render and Class are resolved here; any other property name throws
      /// WebPanelDesignerException naming the property and this node's Path. Render and Class are
      /// mutually exclusive, because one tests the root generator with != and the other with ==.
      /// </summary>
      public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
      {
         if (propertyName == "Render")
         {
            return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Javascript;
         }
         else if (propertyName == "Class")
         {
            return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Javascript;
         }
         else
         {
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
         }
      }
      public string GetWebForm(WebFormPart webFormPart)
      {
         StringBuilder wf = new StringBuilder();
         // A Render value other than Default or gxui matches no case, so the method returns an
         // empty string.
         switch (Render)
         {
            case RenderEnum.Default:
               wf.AppendFormat(WebFormHelper.BeginSection(GetControlNameFromId("TabsControl"), "tabs_control"));
               bool isFirstTab = true;
               // This loop casts each child to TabNode, so the Default render needs every child to
               // be a TabNode.
               foreach (TabNode node in Children)
               {
                  // Only the first header gets the "selected" section and the rest get "tab_desc".
                  // With three children the headers are selected, tab_desc, tab_desc.
                  if (isFirstTab)
                  {
                     wf.Append(WebFormHelper.BeginSection("selected"));
                     isFirstTab = false;
                  }
                  else
                  {
                     wf.Append(WebFormHelper.BeginSection("tab_desc"));
                  }
                  wf.Append(WebForm.TextBlock(string.Empty, string.Empty, node.Description));
                  wf.Append(WebFormHelper.EndSection());
               }
               wf.Append(WebFormHelper.BeginSection("tabs_container"));
               // The bodies are emitted in the same child order as the headers, so header n pairs
               // with body n. Each body sits in its own unnamed section.
               foreach (IWebFormGenerator nodeGenerator in Children)
               {
                  wf.Append(WebFormHelper.BeginSection());
                  wf.Append(nodeGenerator.GetWebForm(webFormPart));
                  wf.Append(WebFormHelper.EndSection());
               }
               // The first EndSection closes tabs_container and the second closes the tabs_control
               // section opened at the start.
               wf.Append(WebFormHelper.EndSection());
               wf.Append(WebFormHelper.EndSection());

               // GxFormat 2 is passed as a render property to the text block that carries the
               // hideTabs script.
               Dictionary<string, object> renderProperties = new Dictionary<string, object>();
               renderProperties.Add("GxFormat", 2);
               // The text block output is used as a format string: {0} is filled with InternalName
               // and {1} with the KBObject's name.
               wf.AppendFormat(WebForm.TextBlock(GetControlNameFromId("TabsTextBlock"), string.Empty, @"<script type=""text/javascript"">hideTabs();</script>", renderProperties), InternalName, ((KBObjectPart)(this.FormDesignerPart)).KBObject.Name);
               break;
            case RenderEnum.gxui:
               StringBuilder tabsWF = new StringBuilder();
               StringBuilder tabPagesWF = new StringBuilder();
               // Unlike the Default path, GetChildrenByType keeps only TabNode children, so other
               // children are left out of the panel.
               foreach (TabNode node in this.GetChildrenByType<TabNode>())
               {
                  // A tab named A yields a title container with id TitleA and a page container
                  // with id A, which keeps the two ids distinct.
                  tabsWF.AppendFormat(@"<container containerId=""Title{0}"">{1}</container>", node.InternalName, node.Description);
                  tabPagesWF.AppendFormat(@"<container containerId=""{0}"">{1}</container>", node.InternalName, node.GetWebForm(webFormPart));
               }
               // The placeholders fill out of order: {0} is the design-time tabs array, {1} the
               // titles, {2} the pages and {3} the control name.
               wf.AppendFormat(@"<gxgxui.TabPanel AutoWidth=""True"" AutoHeight=""True"" DesignTimeTabs=""{0}"" Layout=""Default"" AddToParentGxUIControl=""false"" ControlName=""{3}"">{1}{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), tabsWF.ToString(), tabPagesWF.ToString(), GetControlNameFromId("TabsControl"));
               break;
         }

         return wf.ToString();
      }
      #endregion

      #region IAbstractWebFormGenerator Members

      public string GetAbstractWebForm(WebFormPart webFormPart)
      {
         StringBuilder webform = new StringBuilder();
         // The Class value is passed as the tab's class, while Render plays no part in this
         // abstract layout.
         webform.Append(WebLayoutHelper.BeginTab(GetControlNameFromId("TabsControl"), Class.ToString()));
         // Tab's child is included into a TabPage
         foreach (TabNode node in Children.OfType<TabNode>())
         {
            webform.Append(WebLayoutHelper.BeginTabPage(
               node.GetControlNameFromId("TabControl"), node.Description));
            webform.Append(node.GetAbstractWebForm(webFormPart));
            webform.Append(WebLayoutHelper.EndTabPage());
         }
         webform.Append(WebLayoutHelper.EndTab());
         return webform.ToString();
      }

      #endregion



      /// <summary>
      /// Only the first TabNode child is marked selected. With no TabNode children the result is
      /// "[]".
      /// </summary>
      private string getDesignTimeTabsValue()
           {
               StringBuilder tabsValue = new StringBuilder();
               tabsValue.Append("[");
               bool isFirstTab = true;
               foreach (TabNode node in this.GetChildrenByType<TabNode>())
               {
                   // The comma goes before every entry except the first, so the array gets no
                   // trailing separator.
                   if (!isFirstTab)
                   {
                       tabsValue.Append(@",");
                   }
                   string selectedValue;
                   if (isFirstTab)
                   {
                       selectedValue = @"true";
                   }
                   else
                   {
                       selectedValue = @"false";
                   }
                   // Doubled braces emit literal braces and quotes are written as &quot; because
                   // the array sits inside the DesignTimeTabs attribute. With children A and B
                   // this yields
                   // [{&quot;id&quot;:&quot;A&quot;,&quot;selected&quot;:&quot;true&quot;},{&quot;id&quot;:&quot;B&quot;,&quot;selected&quot;:&quot;false&quot;}].
                   tabsValue.AppendFormat(@"{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", node.InternalName, selectedValue);
                   isFirstTab = false;
               }
               tabsValue.Append("]");
               return tabsValue.ToString();
           }

      public override int GetHelpPageId()
      {
         return 19924;
      }

   }
}
