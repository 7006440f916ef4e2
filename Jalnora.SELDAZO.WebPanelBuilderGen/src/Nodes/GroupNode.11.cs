/*
 * Models a titled group container in the web panel designer and turns it into web form markup.
 * GetWebForm and GetAbstractWebForm each open a group, let WebFormHelper append the children's
 * markup to the same StringBuilder, then close the group; which one applies depends on the root
 * form's generator, and that same setting decides whether ResponsiveSizes is shown.
 * GetSupportChildsTypes and GetCommands look at the node's ancestors, so a group inside a
 * FiltersNode or AttributesNode accepts fewer child types and offers no commands. Caption and
 * ResponsiveSizes get their default values from GetDefaultValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editor;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.Architecture.UI.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers.Reference;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

  /// <summary>
  /// The ids "GroupMainTabResponsiveTable" and "GroupControl" are the keys that GetAbstractWebForm
  /// passes to GetControlNameFromId, and their name patterns are built from InternalName.
  /// </summary>
  [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Div, ControlVisibilityType_Enum.Always, "MainGroupResponsiveTable_{InternalName}", true)]
  [ControlDef("GroupControl", ControlType_Enum.Div, ControlVisibilityType_Enum.Always, "{InternalName}", true)]
  [NodeDefinition("Group"
    , false
    , "LanviRa.Resources.Icons, Group"
    , typeof(Icons)
    , CaptionProperties = "Caption"
    , InternalNameVisible = true
    , InternalNameDescription = "ControlName"
  )]
  
  public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
  {
    #region Properties

    [BaseDesignerNodeDefaultValueResolver("InternalName")]
    [NodePropertyDefinition]
    [Description("Title")]
    public string Caption
    {
      get { return GetPropertyValue<string>("Caption"); }
      set { SetPropertyValue("Caption", value); }
    }

    /// <summary>
    /// The getter reads the value through GetClassType rather than GetPropertyValue, and it can
    /// return null, which both generators turn into an empty class string.
    /// </summary>
    [BaseClassType(BaseClassTypesEnum.WCLayoutAppStyles)]
    [Category("Appearance")]
    [DefaultValue("Group_Tabular")]
    [NodePropertyDefinition]
    [Description("Class")]
    public ClassType Theme
    {
      get { return (ClassType)GetClassType(this, "Theme"); }
      set { SetPropertyValue("Theme", value); }
    }

    /// <summary>
    /// GetDefaultValue and IsVisibleProperty below handle this property's default value and its
    /// visibility.
    /// </summary>
    [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [NodePropertyDefinition]
    public ResponsiveSizes ResponsiveSizes
    {
      get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
      set { SetPropertyValue("ResponsiveSizes", value); }
    }
    #endregion

    #region INodeIsVisibleProperty members
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      // ResponsiveSizes is shown only when the root WebFormNode uses the Abstract generator, the
      // one that reads it in GetAbstractWebForm.
      if (propertyName == "ResponsiveSizes")
        return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;

      // Any other property name has no visibility rule, so it throws instead of returning a guess.
      throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
    }
    #endregion

    #region INodeGetDefaultValue members

    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      switch (propertyName)
      {
        case "Caption":
          // A space goes between each lowercase letter and the uppercase letter after it, so
          // "CustomerInfo" becomes "Customer Info" and "ABC" stays as it is.
          value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
          break;
        case "ResponsiveSizes":
          value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
          break;
        default:
          // A property with no default rule throws, so the switch never leaves value unassigned.
          throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
      }

      // Returns false when the helper or regex produced null, which means no default value exists.
      return value != null;
    }

    #endregion

    #region IGetRowsCells

    public string[][] GetRowsCells()
    {
      return WebFormHelper.GetRowsCells(this);
    }

    #endregion

    public override string InternalCaption
    {
      get
      {
        // An empty Caption falls back to the base caption, so the designer never shows a blank
        // label.
        if (string.IsNullOrEmpty(Caption))
          return base.InternalCaption;
        else
          return Caption;
      }
    }
    #region IWebFormGenerator Members
    public string GetWebForm(WebFormPart webFormPart)
    {
      StringBuilder sb = new StringBuilder();
      
      sb.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));

      // The helper appends the child nodes' markup to the same builder between BeginGroup and
      // EndGroup, which is why the calls must stay in this order.
      WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

      sb.Append(WebForm.EndGroup());
      return sb.ToString();
    }

    #endregion

    #region IAbstractWebFormGenerator members
    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
      StringBuilder sb = new StringBuilder();
      
      sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

      // ResponsiveSizes controls the layout of the inner responsive table that holds the children.
      WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);

      sb.Append(WebLayoutHelper.EndGroup());
      return sb.ToString();
    }
    #endregion

    protected override IEnumerable<Type> GetSupportChildsTypes()
    {
      // The FiltersNode check runs first, so a group inside both kinds of ancestor gets only the
      // filter set plus the four shared types at the end.
      if (this.IsInsideParentType<FiltersNode>())
      {
        yield return typeof(VariableNode);
        yield return typeof(ActionNode);
        yield return typeof(ActionGroupNode);
        yield return typeof(TextBlockNode);
      }
      else
      {
        // Inside AttributesNode, the field-level types are added on top of the general list.
        if (this.IsInsideParentType<AttributesNode>())
        {
          yield return typeof(VariableNode);
          yield return typeof(AttributeNode);
          yield return typeof(ActionNode);
          yield return typeof(ActionGroupNode);
          yield return typeof(TextBlockNode);
        }

        yield return typeof(ActionsNode);
        yield return typeof(AttributesNode);
        yield return typeof(WebComponentNode);
        yield return typeof(EmbeddedPageNode);
        yield return typeof(ImageNode);
        yield return typeof(TextBlockNode);
        yield return typeof(GridNode);
        yield return typeof(LayoutGridNode);
        yield return typeof(LayoutContentNode);
        yield return typeof(FreeStyleGridNode);
        yield return typeof(MultipleSelectionNode);
        yield return typeof(UserRegionNode);
        yield return typeof(QueryViewerNode);
        yield return typeof(WizardMainNode);

        // SDTVariableNode is offered only when the group sits inside an SDT.
        if (CommonHelpers.IsInsideSDT(this))
          yield return typeof(SDTVariableNode);
      }

      // Every group, wherever it sits, can hold nested groups, columns, tabs and separators.
      yield return typeof(GroupNode);
      yield return typeof(ColumnsNode);
      yield return typeof(TabsNode);
      yield return typeof(LineSeparatorNode);
    }

    #region IGetCommands Members
    public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
    {
      // Inside an AttributesNode or FiltersNode the sequence is empty, so none of the add-grid or
      // add-attributes commands appear there.
      if (this.IsInsideParentType<AttributesNode>())
        yield break;
      if (this.IsInsideParentType<FiltersNode>())
        yield break;

      yield return new CommandAddGridFromTransaction();
      yield return new CommandAddGridFromDataProvider();
      yield return new CommandAddGridFromSDT();
      yield return new CommandAddAttributesFromTransaction();
      yield return new CommandAddAttributesFromDataProvider();
      yield return new CommandAddAttributesFromSDT();
      yield return new CommandAddSDT();
      yield return new CommandAddMultipleSelection();
    }
    #endregion

    #region HelpPage

    public override int GetHelpPageId()
    {
      return 19922;
    }

    #endregion

  }


}
