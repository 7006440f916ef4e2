/*
 * Defines the designer node for one column cell in a web panel layout tree, with its settings
 * stored in the node's property bag. The root WebFormNode's WebFormGenerator decides which
 * settings apply. With the default generator only ResponsiveSizes is shown; with any other, the
 * fixed Align, VerticalAlign, Width and Height settings are shown instead. GetWebForm wraps the
 * attribute markup in a cell built from the fixed settings. GetAbstractWebForm registers the
 * column's container table on the root and emits responsive markup. Allowed children and commands
 * depend on whether the column sits under a FiltersNode or an AttributesNode.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
  [ControlDef("ColumnContainerTable", ControlType_Enum.DomainNode, ControlVisibilityType_Enum.Cell, "ColumnContainerTable_{InternalName}", true)]
  public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
  {
    /// <summary>
    /// Falls back to the base caption when InternalName is null or empty, so an unnamed column
    /// still shows a caption.
    /// </summary>
    public override string InternalCaption
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        if (string.IsNullOrEmpty(this.InternalName))
          return base.InternalCaption;
        return this.InternalName;
      }
    }

    /// <summary>
    /// Kept in the property bag under its own name; its visibility comes from IsVisibleProperty and
    /// its default from GetDefaultValue in this class.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
    [NodePropertyDefinition]
    public ResponsiveSizes ResponsiveSizes
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return base.GetPropertyValue<ResponsiveSizes>(nameof (ResponsiveSizes));
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this.SetPropertyValue(nameof (ResponsiveSizes), (object) value);
      }
    }

    /// <summary>
    /// Its enum member name, not its numeric value, is passed to the cell markup in GetWebForm.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [NodePropertyDefinition]
    public ColumnNode.Align_Enum Align
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return base.GetPropertyValue<ColumnNode.Align_Enum>(nameof (Align));
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this.SetPropertyValue(nameof (Align), (object) value);
      }
    }

    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [NodePropertyDefinition]
    public ColumnNode.VerticalAlign_Enum VerticalAlign
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return base.GetPropertyValue<ColumnNode.VerticalAlign_Enum>(nameof (VerticalAlign));
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this.SetPropertyValue(nameof (VerticalAlign), (object) value);
      }
    }

    /// <summary>
    /// Free text checked by MeasureValidResolver and passed unchanged to BeginCell in GetWebForm,
    /// as Width is too.
    /// </summary>
    [NodePropertyDefinition(ValidResolverType = typeof (MeasureValidResolver))]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [DefaultValue("")]
    [Category("Size")]
    public string Height
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return base.GetPropertyValue<string>(nameof (Height));
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this.SetPropertyValue(nameof (Height), (object) value);
      }
    }

    [NodePropertyDefinition(ValidResolverType = typeof (MeasureValidResolver))]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [DefaultValue("")]
    [Category("Size")]
    public string Width
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return base.GetPropertyValue<string>(nameof (Width));
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this.SetPropertyValue(nameof (Width), (object) value);
      }
    }

    /// <summary>
    /// The two groups are exclusive. If WebFormGenerator holds its default value, ResponsiveSizes
    /// is visible and Align, VerticalAlign, Height and Width are hidden; any other value gives the
    /// reverse. Any other property name throws, so a new property that uses the visible resolver
    /// must be added here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      if (propertyName == "Align" || propertyName == "VerticalAlign" || propertyName == "Height" || propertyName == "Width")
        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default (WebFormGenerators_Enum);
      if (propertyName == "ResponsiveSizes")
        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default (WebFormGenerators_Enum);
      throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
    }

    /// <summary>
    /// Only ResponsiveSizes has a computed default; any other name throws. It returns true only
    /// when the helper produced a non-null value, and value is cleared first so it is null on the
    /// false path.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      value = null;
      if (!(propertyName == "ResponsiveSizes"))
        throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
      value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
      return value != null;
    }

    /// <summary>
    /// Delegates entirely to the helper, which receives this node as a plain object.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string[][] GetRowsCells()
    {
      return WebFormHelper.GetRowsCells((object) this);
    }

    /// <summary>
    /// The steps must stay in this order: BeginCell opens the cell, the attribute section writes
    /// inside it, and EndCell closes it. Reordering would place content outside the cell.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetWebForm(WebFormPart webFormPart)
    {
      StringBuilder stringBuilder = new StringBuilder();
      // Enum.GetName turns each alignment value into its member name string for the markup.
      stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof (ColumnNode.Align_Enum), (object) this.Align), Enum.GetName(typeof (ColumnNode.VerticalAlign_Enum), (object) this.VerticalAlign), this.Width, this.Height));
      WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);
      stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
      return stringBuilder.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
      StringBuilder stringBuilder = new StringBuilder();
      // The id matches the ControlDef on this class, whose name pattern is
      // ColumnContainerTable_{InternalName}.
      string controlNameFromId = this.GetControlNameFromId("ColumnContainerTable");
      (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlNameFromId);
      WebFormHelper.GenerateResponsiveAttributesInFormSection(controlNameFromId, this.ResponsiveSizes, this, ref stringBuilder, webFormPart);
      return stringBuilder.ToString();
    }

    /// <summary>
    /// FiltersNode is checked before AttributesNode, so a column under both gets only the filter
    /// set. Inside a filter, the children are the four filter controls plus the four container
    /// types at the end. Elsewhere, an AttributesNode ancestor adds field-level controls ahead of
    /// the general set, and SDTVariableNode is offered only inside an SDT.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IEnumerable<Type> GetSupportChildsTypes()
    {
      if (this.IsInsideParentType<FiltersNode>())
      {
        yield return typeof (VariableNode);
        yield return typeof (ActionNode);
        yield return typeof (ComboNode);
        yield return typeof (TextBlockNode);
      }
      else
      {
        if (this.IsInsideParentType<AttributesNode>())
        {
          yield return typeof (VariableNode);
          yield return typeof (AttributeNode);
          yield return typeof (ActionNode);
          yield return typeof (ComboNode);
        }
        yield return typeof (ActionsNode);
        yield return typeof (AttributesNode);
        yield return typeof (WebComponentNode);
        yield return typeof (EmbeddedPageNode);
        yield return typeof (ImageNode);
        yield return typeof (TextBlockNode);
        yield return typeof (GridNode);
        yield return typeof (LayoutGridNode);
        yield return typeof (LayoutContentNode);
        yield return typeof (FreeStyleGridNode);
        yield return typeof (MultipleSelectionNode);
        yield return typeof (UserRegionNode);
        yield return typeof (QueryViewerNode);
        yield return typeof (WizardMainNode);
        if (CommonHelpers.IsInsideSDT(this))
          yield return typeof (SDTVariableNode);
      }
      // These container and separator types are allowed in every case.
      yield return typeof (GroupNode);
      yield return typeof (ColumnsNode);
      yield return typeof (TabsNode);
      yield return typeof (LineSeparatorNode);
    }

    /// <summary>
    /// Inside a filter no commands are offered. Elsewhere the eight add-grid, add-attributes, SDT
    /// and multiple-selection commands are created anew on each enumeration.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
    {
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

    /// <summary>
    /// Returns a fixed help page id for column nodes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int GetHelpPageId()
    {
      return 19990;
    }
  }
}
