/*
 * Builds the markup for a Tabs node of the web panel designer, in two forms: the web form and the
 * abstract layout. GetWebForm chooses its output from Render: Default writes a row of tab
 * captions, then a container holding each child's own form, then a script text block, while gxui
 * writes one TabPanel element whose tab list comes from getDesignTimeTabsValue. GetAbstractWebForm
 * wraps each TabNode child in tab-page markup from WebLayoutHelper. IsVisibleProperty shows
 * exactly one of Render and Class, depending on the root form's generator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using System.Linq;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
 [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName")]
 [ControlDef("TabsControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Design, "{InternalName}_TabsControl", true)]
 [ControlDef("TabsTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Design, "{InternalName}_TabsTextBlock", true)]
 public partial class TabsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
 {
  #region Properties

  /// <summary>
  /// Shown only when the root form uses the gxui generator, as decided in IsVisibleProperty;
  /// GetAbstractWebForm passes it on as the tab class.
  /// </summary>
  [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue("Tab"),
  BaseClassType(BaseClassTypesEnum.GxTab), Category("Appearance")]
  public ClassType Class
  {
   get
   {
    return GetClassType(this, "Class");
   }
   set
   {
    SetPropertyValue("Class", value);
   }
  }

  /// <summary>
  /// Shown for any generator except gxui, and read by GetWebForm to pick the markup style.
  /// </summary>
  [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue("Default"), Category("Appearance")]
  public RenderEnum Render
  {
   get
   {
    return GetPropertyValue<RenderEnum>("Render");
   }
   set
   {
    SetPropertyValue("Render", value);
   }
  }

  #endregion

  #region Interface Implementation

  /// <summary>
  /// Render and Class are visible under opposite conditions, so exactly one appears at a time; any
  /// other property name throws a WebPanelDesignerException.
  /// </summary>
  public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
  {
   if (propertyName == "Render")
    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.gxui;
   else if (propertyName == "Class")
    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.gxui;
   else
    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
  }

  public string GetWebForm(WebFormPart webFormPart)
  {
   StringBuilder sb = null;
   RenderEnum renderMode;
   bool isFirst = true;

   sb = new StringBuilder();

   renderMode = Render;

   // A Render value other than Default or gxui matches neither branch, so an empty string is
   // returned.
   if (renderMode == RenderEnum.Default)
   {
    sb.AppendFormat(WebFormHelper.BeginSection(this.GetControlNameFromId("TabsControl"), "tabs_control"));
    isFirst = true;
    // Children are cast to TabNode here and to IWebFormGenerator in the next loop, so each child
    // has to support both.
    foreach (TabNode tabNode in this.Children)
    {
     // Only the first caption goes into a "selected" section; with three tabs the sections are
     // selected, tab_desc, tab_desc.
     if (isFirst)
     {
      sb.Append(WebFormHelper.BeginSection("selected"));
      isFirst = false;
     }
     else
      sb.Append(WebFormHelper.BeginSection("tab_desc"));

     sb.Append(WebForm.TextBlock(String.Empty, "", tabNode.Description));
     sb.Append(WebFormHelper.EndSection());
    }
    // Bodies are written in the same order as the captions, so caption i pairs with body i.
    sb.Append(WebFormHelper.BeginSection("tabs_container"));
    foreach (IWebFormGenerator WFGenerator in this.Children)
    {
     sb.Append(WebFormHelper.BeginSection());
     sb.Append(WFGenerator.GetWebForm(webFormPart));
     sb.Append(WebFormHelper.EndSection());
    }
    // The first EndSection closes tabs_container and the second closes the tabs_control section
    // opened at the start.
    sb.Append(WebFormHelper.EndSection());
    sb.Append(WebFormHelper.EndSection());

    // The text block is used as a format string, so InternalName fills {0} and the knowledge base
    // object's name fills {1}.
    sb.AppendFormat(WebForm.TextBlock((string)this.GetControlNameFromId("TabsTextBlock"), "", "<script type=\"text/javascript\">hideTabs();</script>", new Dictionary<string, object> { { "GxFormat", 2 } }), this.InternalName, this.FormDesignerPart.KBObject.Name);
   }
   else if (renderMode == RenderEnum.gxui)
   {
    StringBuilder title = new StringBuilder();
    StringBuilder container = new StringBuilder();

    // GetChildrenByType skips any child that is not a TabNode. Titles are named "Title" plus
    // InternalName and bodies use the bare InternalName, which pairs each caption with its
    // content.
    foreach (TabNode tabNode in base.GetChildrenByType<TabNode>())
    {
     title.AppendFormat("<container containerId=\"Title{0}\">{1}</container>", tabNode.InternalName, tabNode.Description);
     container.AppendFormat("<container containerId=\"{0}\">{1}</container>", tabNode.InternalName, tabNode.GetWebForm(webFormPart));
    }

    // {0} is the tab list, {1} all titles, {2} all bodies and {3} the control name, so every title
    // comes before any body.
    sb.AppendFormat("<gxgxui.TabPanel" +
                   " AutoWidth=\"True\"" +
                   " AutoHeight=\"True\"" +
                   " DesignTimeTabs=\"{0}\"" +
                   " Layout=\"Default\"" +
                   " AddToParentGxUIControl=\"false\"" +
                   " ControlName=\"{3}\">{1}" +
                   "{2}</gxgxui.TabPanel>", getDesignTimeTabsValue(), title.ToString(), container.ToString(), this.GetControlNameFromId("TabsControl"));
   }

   return sb.ToString();
  }

  /// <summary>
  /// Render is ignored here; OfType skips any child that is not a tab, and each page takes its name
  /// from the tab's own TabControl.
  /// </summary>
  public string GetAbstractWebForm(WebFormPart webFormPart)
  {
   StringBuilder sb = null;

   sb = new StringBuilder();

   sb.Append(WebLayoutHelper.BeginTab(this.GetControlNameFromId("TabsControl"), Class.ToString()));

   foreach (TabNode tab in Children.OfType<TabNode>())
   {
    sb.Append(WebLayoutHelper.BeginTabPage(tab.GetControlNameFromId("TabControl"), tab.Description));
    sb.Append(tab.GetAbstractWebForm(webFormPart));
    sb.Append(WebLayoutHelper.EndTabPage());
   }

   sb.Append(WebLayoutHelper.EndTab());

   return sb.ToString();
  }

  #endregion

  #region Auxiliar methods

  /// <summary>
  /// Builds the JSON-like array for the DesignTimeTabs attribute, one entry per TabNode child, or
  /// "[]" when there are none.
  /// </summary>
  private string getDesignTimeTabsValue()
  {
   StringBuilder sb = null;
   bool isFirst = false;

   sb = new StringBuilder();
   sb.Append("[");
   isFirst = true;

   foreach (TabNode tabNode in base.GetChildrenByType<TabNode>())
   {
    if (!isFirst)
     sb.Append(",");

    // Braces are doubled to escape String.Format, so each tab yields a literal object; the quotes
    // are written as &quot; entities because the array becomes an attribute value. Only the first
    // tab gets "true", e.g. three tabs give [{id A,true},{id B,false},{id C,false}].
    sb.AppendFormat("{{&quot;id&quot;:&quot;{0}&quot;,&quot;selected&quot;:&quot;{1}&quot;}}", tabNode.InternalName, isFirst ? "true" : "false");
    isFirst = false;
   }

   sb.Append("]");

   return sb.ToString();
  }

  #endregion

  public override int GetHelpPageId()
  {
   return 19924;
  }
 }
}
