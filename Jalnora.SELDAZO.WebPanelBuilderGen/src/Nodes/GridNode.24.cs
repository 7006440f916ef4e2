/*
 * Defines the designer node for a grid in a generated web panel. Class-level attributes declare
 * the controls, variables, events and subroutines whose names are built from the node's
 * InternalName, and the class exposes the grid's designer properties and its validation. Most
 * properties store values through the base node's GetPropertyValue and SetPropertyValue, keyed by
 * the property name. The CSV export and import properties instead delegate to dedicated
 * property-definition objects. Validation runs the base checks first, then the grid-specific
 * rules, then prepares the responsive layout resources, and it stops at the first stage that
 * yields false.
 */
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRa.Resources;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ActionsSecurity;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.References;
using Jalnora.SELDAZO.ObjectDesigner.Base;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Handlers;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Description;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Packaging;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyValueConverter;
using Jalnora.SELDAZO.WebPanelBuilderGen.EventHandling;
using Jalnora.SELDAZO.WebPanelBuilderGen.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // Grid node for the web panel designer. Every ControlDef, VariableDef and MethodDef template
  // embeds {InternalName}, so the generated names follow the node's name. For example, for a grid
  // named Orders the GridOrder template gives GridOrder_Orders and the ExportEvent template gives
  // 'Export_Orders'. Renaming the node changes every identifier declared here.
  [NodeDefinition("Grid",
                  false,
                  "LanviRa.Resources.Icons, Grid",
                  typeof(Icons),
                  InternalNameVisible = true,
                  InternalNameDescription = "Name",
                  CaptionProperties = "InternalName",
                  ManagesChildrenSet = true)]
  [ControlDef("ExportControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Both, "Export_{InternalName}", false)]
  [ControlDef("ExportToCsvControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Both, "ExportToCsv_{InternalName}", false)]
  [ControlDef("ImportFromCsvCtl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Both, "ImportFromCsvControl_{InternalName}", false)]
  [ControlDef("ExtendedGridUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Both, "ExtendedGridUC_{InternalName}", false)]
  [ControlDef("SelectColumns", ControlType_Enum.Panel, ControlVisibilityType_Enum.Both, "SELDAZOSelectColumns{InternalName}", false)]
  [ControlDef("ColumnFilterSections", ControlType_Enum.Panel, ControlVisibilityType_Enum.Both, "ColumnFilterSections_{InternalName}", false)]
  [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.Both, "FreezeColumnTitlesContainer_{InternalName}", false)]
  [ControlDef("OrderByUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Both, "ExtendedGridUC_{InternalName}", false)]

  [VariableDef("GridOrder", VariableVisibilityType_Enum.Both, "GridOrder_{InternalName}", true)]
  [VariableDef("GridOrders", VariableVisibilityType_Enum.Both, "GridOrders_{InternalName}", true)]
  [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Both, "FreezeColumnTitles_{InternalName}", true)]
  [VariableDef("GridMetadata", VariableVisibilityType_Enum.Both, "GridMetadata_{InternalName}", true)]
  [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Both, "ExcelFileName_{InternalName}", true)]
  [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Both, "ExcelErr_{InternalName}", true)]
  [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Both, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Both, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Both, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Both, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Both, "GridMetadataActionGroup_{InternalName}", true)]

  [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Both, "'E_ApplyGridConfiguration({InternalName})'", true)]
  [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.EventsOnly, "'U_OnLineActivate({InternalName})'", true)]
  [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "'Export_{InternalName}'", true)]
  [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "{InternalName}.OnLineActivate", true)]
  [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Both, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
  [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
  [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
  [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "'ExportToCsv_{InternalName}'", true)]
  [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "'E_SelectColumns({InternalName})'", true)]
  [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "'ImportFromCsv_{InternalName}'", true)]
  [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Both, "'E_HideShowColumns({InternalName})'", true)]
  [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.EventsOnlyPublic, "'ToggleContentView_{InternalName}'", true)]
  public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
  {
    /// <summary>
    /// Maps an event identifier to its actual generated name by delegating to the base EvtAID2AN;
    /// no lookup or caching happens in this class.
    /// </summary>
    public string GetEventActualName(string eventId)
    {
      return base.EvtAID2AN(eventId);
    }

    /// <summary>
    /// Leaves the supplied list unchanged, so this grid adds no extra variable definitions through
    /// this hook.
    /// </summary>
    public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
    {
    }

    /// <summary>
    /// Explicit IGrid implementation, reachable only through an IGrid reference; it reports the
    /// node's UseBaseTrn value.
    /// </summary>
    bool IGrid.ShouldUseBaseTrn()
    {
      return UseBaseTrn;
    }

    /// <summary>
    /// Returns true only when base validation, the grid rules and the layout preparation all
    /// succeed; warnings added along the way do not by themselves make it fail.
    /// </summary>
    protected override bool InternalValidateData(OutputMessages output)
    {
      // Base validation runs first. When it fails, the grid rules and the layout preparation below
      // are skipped and false is returned.
      bool result = base.InternalValidateData(output);
      if (result)
      {
        // Infinite scrolling combined with aggregations only adds a warning; result stays true, so
        // validation continues.
        if (GetPagingMode() == PagingMode.InfiniteScrolling && GridContainsAggregations())
        {
          output.Add(new OutputError(MessageService.GetMessage("K2BERR_GridContainsAggregation"), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
        }

        // Frozen column titles require grid settings to be generated. This case blocks validation:
        // after the warning the method returns false at once, skipping the parent check and the
        // layout preparation.
        if (FreezeColumnTitles == FreezeColumnTitlesEnum.True && !GenerateGridSettings)
        {
          output.Add(new OutputError(MessageService.GetMessage("K2BERR_InvalidView"), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
          return false;
        }

        // Under a business analysis view, the parent panel's layout check decides the result. The
        // cast to PanelNode requires that such a parent is a PanelNode, otherwise it throws.
        if (Parent is BusinessAnalysisViewNode)
        {
          result = ((PanelNode)Parent).CheckOutLayout(output);
        }
      }

      if (result)
      {
        // The resources path depends on the UI pattern and on whether the web form holding this
        // node's event handlers previews with the WebPanelNet generator; that comparison becomes
        // the boolean argument.
        string resourcesPath = UiPanelLayoutHelper.GetUiPanelLayoutResourcesPath(Definition.UiPattern, ((WebFormNode)APIFrameworkHelper.GetwwHandlerContainerOfEvent(this.RootNode as WebFormNode)).Definition.PreviewGenerator == WebFormGenerators_Enum.WebPanelNet);
        // PrepareForUse receives the responsive layout object, whether a layout is assigned and
        // whether grid settings are generated; its outcome becomes the final result.
        result = UiPanelLayoutHelper.PrepareForUse(ResponsiveLayoutObject, resourcesPath, HasResponsiveLayoutAssigned(), GenerateGridSettings, output, new FormDesignerPosition(this));
      }

      return result;
    }

    /// <summary>
    /// Caption shown for the node: CustomCaption when UseCustomCaption() is true, otherwise the
    /// base caption.
    /// </summary>
    public override string InternalCaption
    {
      get 
      {
        if (UseCustomCaption())
        {
          return CustomCaption;
        }

        return base.InternalCaption;
      }
    }

    /// <summary>
    /// Class theme of the grid. It defaults to Grid_WorkWith and is limited to grid object classes
    /// by BaseClassType; its visibility resolver is keyed on Scroll.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("Scroll"), DefaultValue("Grid_WorkWith"), BaseClassType(BaseClassTypesEnum.GridObject)]
    [NodePropertyDefinition()]
    [Category("Appearance"), Description("Class")]
    public override ClassType Theme
    {
      get
      {
        return base.GetPropertyValue<ClassType>("Theme");
      }
      set
      {
        base.SetPropertyValue("Theme", value);
      }
    }

    /// <summary>
    /// User control reference for a custom render of the grid, stored under the CustomRender key;
    /// its visibility resolver has an empty key.
    /// </summary>
    [NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("")]
    public UserControlReference CustomRender
    {
      get
      {
        return base.GetPropertyValue<UserControlReference>("CustomRender");
      }
      set
      {
        base.SetPropertyValue("CustomRender", value);
      }
    }

    /// <summary>
    /// Defaults to false. GenerateOnLineActivateEvent's visibility resolver is keyed on this
    /// property.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Behavior")]
    [DefaultValue(false)]
    public bool AllowSelection
    {
      get
      {
        return base.GetPropertyValue<bool>("AllowSelection");
      }
      set
      {
        base.SetPropertyValue("AllowSelection", value);
      }
    }

    /// <summary>
    /// Defaults to true, but its visibility is resolved from AllowSelection.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("AllowSelection")]
    [Category("Behavior")]
    [DefaultValue(true)]
    public bool GenerateOnLineActivateEvent
    {
      get
      {
        return base.GetPropertyValue<bool>("GenerateOnLineActivateEvent");
      }
      set
      {
        base.SetPropertyValue("GenerateOnLineActivateEvent", value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether export to spreadsheet enabled
    /// </summary>
    [BaseDesignerNodeVisibleResolver("")]
    [DescriptionHelper(typeof(Messages), "ExportCaptionHelper")]
    [Description("Export to spreadsheet enabled"), DefaultValue(false)]
    [NodePropertyDefinition]
    [Category("Export to spreadsheet")]
    public bool Export
    {
      // Stored under the Export key, which is also the visibility key of the spreadsheet
      // properties that follow.
      get 
      {
        return base.GetPropertyValue<bool>("Export");
      }

      set 
      {
        base.SetPropertyValue("Export", value);
      }
    }


    /// <summary>
    /// Gets or sets the generated export object name for external export object
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Export")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    [Category("Export to spreadsheet")]
    public string GeneratedExportObjectName
    {
      // Its default comes from the OnParentChange resolver, and its visibility is keyed on Export.
      get
      {
        return base.GetPropertyValue<string>("GeneratedExportObjectName");
      }

      set
      {
        base.SetPropertyValue("GeneratedExportObjectName", value);
      }
    }

    /// <summary>
    /// Gets or sets the export spreadsheet condition.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Export")]
    [Category("Export to spreadsheet")]
    public string ExportCondition
    {
      get
      {
        // Held as a plain string, unlike the CSV condition below, which is held as Code.
        return base.GetPropertyValue<string>("ExportCondition");
      }

      set
      {
        base.SetPropertyValue("ExportCondition", value);
      }
    }

    /// <summary>
    /// Gets or sets the export spreadsheet layout.
    /// </summary>
    [KBObjectReferenceSettings(typeof(Procedure))]
    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    [BaseDesignerNodeVisibleResolver("Export")]
    [Category("Export to spreadsheet")]
    public KBObjectReference ExportLayout
    {
      // Restricted to Procedure objects by KBObjectReferenceSettings. Like
      // GeneratedExportObjectName, its default comes from the OnParentChange resolver.
      get
      {
        return base.GetPropertyValue<KBObjectReference>("ExportLayout");
      }

      set
      {
        base.SetPropertyValue("ExportLayout", value);
      }
    }

    /// <summary>
    /// Unlike the spreadsheet properties, storage goes through an ExportToCsvProperty created anew
    /// on each get and set and handed this node. The same type is named as the attribute's
    /// Definition.
    /// </summary>
    [NodePropertyDefinition(Definition = typeof(ExportToCsvProperty))]
    public bool ExportToCsv
    {
      get
      {
        // The cast to Property<bool> selects the typed GetValue; if the definition were not a
        // Property<bool>, the cast would throw.
        return ((Property<bool>)new ExportToCsvProperty()).GetValue(this);
      }

      set
      {
        ((Property<bool>)new ExportToCsvProperty()).SetValue(this, value);
      }
    }

    /// <summary>
    /// Name of the object generated for CSV export, read and written through a fresh
    /// ExportToCsvGeneratedObjectNameProperty on every access.
    /// </summary>
    [NodePropertyDefinition(Definition = typeof(ExportToCsvGeneratedObjectNameProperty))]
    public string ExportToCsvGeneratedObjectName
    {
      get
      {
        return ((Property<string>)new ExportToCsvGeneratedObjectNameProperty()).GetValue(this);
      }

      set
      {
        ((Property<string>)new ExportToCsvGeneratedObjectNameProperty()).SetValue(this, value);
      }
    }

    /// <summary>
    /// Condition for CSV export, held as Code through ExportToCsvConditionProperty.
    /// </summary>
    [NodePropertyDefinition(Definition = typeof(ExportToCsvConditionProperty))]
    public Code ExportToCsvCondition
    {
      get
      {
        return ((Property<Code>)new ExportToCsvConditionProperty()).GetValue(this);
      }

      set
      {
        ((Property<Code>)new ExportToCsvConditionProperty()).SetValue(this, value);
      }
    }

    /// <summary>
    /// Layout object reference for CSV export, stored through ExportToCsvLayoutObjectProperty.
    /// </summary>
    [NodePropertyDefinition(Definition = typeof(ExportToCsvLayoutObjectProperty))]
    public KBObjectReference ExportToCsvLayoutObject
    {
      get
      {
        return ((Property<KBObjectReference>)new ExportToCsvLayoutObjectProperty()).GetValue(this);
      }

      set
      {
        ((Property<KBObjectReference>)new ExportToCsvLayoutObjectProperty()).SetValue(this, value);
      }
    }

    /// <summary>
    /// Reads and writes through a new ImportFromCsvProperty on each access, in the same way as the
    /// CSV export properties.
    /// </summary>
    public bool ImportFromCsvEnabled
    {
      get
      {
        return ((Property<bool>)new ImportFromCsvProperty()).GetValue(this);
      }

      set
      {
        ((Property<bool>)new ImportFromCsvProperty()).SetValue(this, value);
      }
    }

    /// <summary>
    /// Name of the object generated for CSV import, stored through
    /// ImportFromCsvGeneratedObjectNameProperty.
    /// </summary>
    [NodePropertyDefinition(Definition = typeof(ImportFromCsvGeneratedObjectNameProperty))]
    public string ImportFromCsvGeneratedObjectName
    {
      get
      {
        return ((Property<string>)new ImportFromCsvGeneratedObjectNameProperty()).GetValue(this);
      }

      set
      {
        ((Property<string>)new ImportFromCsvGeneratedObjectNameProperty()).SetValue(this, value);
      }
    }

    /// <summary>
    /// Name of the object generated for the CSV import preview, stored through its own property
    /// definition.
    /// </summary>
    [NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewGeneratedObjectNameProperty))]
    public string ImportFromCsvPreviewGeneratedObjectName
    {
      get
      {
        return ((Property<string>)new ImportFromCsvPreviewGeneratedObjectNameProperty()).GetValue(this);
      }

      set
      {
        ((Property<string>)new ImportFromCsvPreviewGeneratedObjectNameProperty()).SetValue(this, value);
      }
    }

    /// <summary>
    /// Name of the panel generated for the CSV import preview; like the other CSV properties, it
    /// creates a new definition object on every get and set.
    /// </summary>
    [NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewPanelGeneratedObjectNameProperty))]
    public string ImportFromCsvPreviewPanelGeneratedObjectName
    {
      get
      {
        return ((Property<string>)new ImportFromCsvPreviewPanelGeneratedObjectNameProperty()).GetValue(this);
      }

      set
      {
        ((Property<string>)new ImportFromCsvPreviewPanelGeneratedObjectNameProperty()).SetValue(this, value);
      }
    }
  }
}
