/*
 * Defines the designer node for a grid. Its class attributes register the methods, variables and
 * controls the node contributes, each named by a pattern built on {InternalName}. The class
 * supplies two code fragments: the grid-metadata load, which it hands to GridExtensionsHelper, and
 * a column-header initialization script built from its child items. It reports a fixed set of
 * visible standard actions. It also yields variable definitions lazily, from its ordering setting,
 * its grid variables and its import/export generators.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Encoding;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataObjectProperties;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesignerPackage.Controls;
using Jalnora.SELDAZO.ObjectDesignerPackage.Controls.EventLinesEditors;
using Jalnora.SELDAZO.ObjectDesignerPackage.Controls.VisualDesigner;
using Jalnora.SELDAZO.ObjectDesignerPackage.Services.Navigation;
using Jalnora.SELDAZO.ObjectDesignerPackage.Services.Navigation.Filters;
using Jalnora.SELDAZO.ObjectDesignerPackage.Services.OOEventBinding;
using Jalnora.SELDAZO.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using ColumnsGroupCollection = Jalnora.SELDAZO.Common.ColumnsGroupCollection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name pattern below embeds {InternalName}, the name this definition makes visible and
    // uses as the caption, so each generated name is tied to this grid's own internal name.
    // ExtendedGridUC and OrderByUC share the pattern ExtendedGridUC_{InternalName}, so both point
    // at one control name.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Normal,"GridOrder_{InternalName}", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Normal, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Normal, "FreezeColumnTitles_{InternalName}", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Open, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [VariableDef("SelectedOrderBy",VariableVisibilityType_Enum.Normal, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Normal,"ExcelFileName_{InternalName}", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}")]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Normal,"GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Normal, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Normal, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Normal, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Normal, "GridMetadata_{InternalName}", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [ControlDef("SelectColumns", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [VariableDef("GridMetadataConvertedColumn", VariableVisibilityType_Enum.Normal, "GridMetadataConvertedColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Normal, "GridOrders_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Private methods

        /// <summary>
        /// Adds nothing of its own. It passes this node, the target builder and the model to
        /// GridExtensionsHelper, which writes the metadata-loading code into the builder.
        /// </summary>
        private void AppendLoadGridMetadataCode(StringBuilder builder, KBModel subroutineModel)
        {
            GridExtensionsHelper.AppendLoadGridMetadataCode(this, builder, subroutineModel);
            return;

        }

        /// <summary>
        /// Builds generated source text, not runtime data. It writes one Clear line, then lets each
        /// supported child append its own header setup, in the order of Children. If no child
        /// matches, the result is only the Clear line.
        /// </summary>
        private string GetColumnHeaderInitializationCode()
        {
            StringBuilder builder = new StringBuilder();
            // The generated code empties the header collection before refilling it, so headers set
            // by an earlier run of the same code are not kept alongside the new ones.
            builder.AppendLine($"{AttributeColumnHeadersVariables}.Clear()");


            // Children that are not IGridItem are skipped. IGridItem children of any type other
            // than the five below contribute no line.
            foreach (IGridItem item in Children.OfType<IGridItem>())
            {
                // These are separate ifs, not else-ifs, so an item that is an instance of more
                // than one of the five types appends once for each type it matches.
                if (item is AttributeNode)
                {
                    ((AttributeNode)item).AppendColumnHeaderInitialization(builder);

                }
                if (item is VariableNode)
                {
                    ((VariableNode)item).AppendColumnHeaderInitialization(builder);
                }
                if (item is SDTVariableNode)
                {
                    ((SDTVariableNode)item).AppendColumnHeaderInitialization(builder);
                }
                if (item is ActionNode)
                {
                    ((ActionNode)item).AppendColumnHeaderInitialization(builder);
                }
                if (item is ActionGroupNode)
                {
                    ((ActionGroupNode)item).AppendColumnHeaderInitialization(builder);
                }
            }
            // A grid with one attribute child and one action child yields the Clear line, then the
            // attribute's lines, then the action's lines.
            return builder.ToString();
        }

        #endregion

        #region IStandardActionsSecurity implementation
        /// <summary>
        /// These are explicit interface implementations, reachable only through
        /// IStandardActionsSecurity. Each returns a constant, so no configuration of the node
        /// changes which standard actions are shown.
        /// </summary>
        bool IStandardActionsSecurity.CancelButtonVisible
        {
            get { return false; }
        }

        bool IStandardActionsSecurity.ConfirmButtonVisible
        {
            get { return false; }
        }

        bool IStandardActionsSecurity.DisplayButtonVisible
        {
            get { return false; }
        }

        bool IStandardActionsSecurity.EditButtonVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Export, import, refresh, column selection, hide/show, filter and freeze all return true,
        /// so a grid always offers its data-view tools.
        /// </summary>
        bool IStandardActionsSecurity.ExportButtonVisible
        {
            get { return true; }
        }

        bool IStandardActionsSecurity.ImportButtonVisible
        {
            get { return true; }
        }

        bool IStandardActionsSecurity.RefreshButtonVisible
        {
            get { return true; }
        }

        bool IStandardActionsSecurity.SelectColumnsButtonVisible
        {
            get { return true; }
        }

        bool IStandardActionsSecurity.ColumnHideShowButtonVisible
        {
            get { return true; }
        }

        bool IStandardActionsSecurity.FilterButtonVisible
        {
            get { return true; }
        }

        bool IStandardActionsSecurity.FreezeColumnsButtonVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Add, change and delete return false, as do cancel, confirm, display and edit above, so
        /// this grid exposes no record-editing actions.
        /// </summary>
        bool IStandardActionsSecurity.AddButtonVisible
        {
            get { return false; }
        }

        bool IStandardActionsSecurity.ChangeButtonVisible
        {
            get { return false; }
        }

        bool IStandardActionsSecurity.DeleteButtonVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Switching to grid returns false while grid mode below returns true.
        /// </summary>
        bool IStandardActionsSecurity.SwitchToGridButtonVisible
        {
            get { return false; }
        }

        bool IStandardActionsSecurity.GridModeButtonVisible
        {
            get { return true; }
        }
        #endregion

        #region IVariablesGenerator implementation

        /// <summary>
        /// Evaluated lazily on each enumeration. First comes the ordering variable, yielded only
        /// when HasOrders is set, then one definition per qualifying grid variable. Example: a grid
        /// with orders and three variables, one BasedOn, one using an existing variable with
        /// TypeInfo and one with neither, yields three definitions: OrderedBy, the BasedOn one and
        /// the existing one.
        /// </summary>
        IEnumerable<VariableDefinition> IVariablesGenerator.VariableDefinitions
        {
            get
            {
                GridNode grid = this;

                // The name comes from GenericPrefix("OrderedBy"), so it is prefixed like the
                // node's other generated names. The type is VARCHAR.
                if (grid.HasOrders)
                    yield return new VariableDefinition(grid.GenericPrefix("OrderedBy"), eDBType.VARCHAR);

                foreach (VariableNode var in grid.GridVariables)
                {
                    // BasedOn takes priority. UseExistingVariable is checked only for variables
                    // with no BasedOn.
                    if (var.BasedOn != null)
                    {
                        // The referenced object is resolved in the model of the variable's form
                        // designer part. Because of the as cast, an object that is not an
                        // ITypedObject is passed on as null, not rejected.
                        yield return new VariableDefinition(var.VariableName,
                                                             var.BasedOn.GetKBObject(var.FormDesignerPart.Model) as
                                                             ITypedObject);
                    }
                    else if (var.UseExistingVariable)
                    {
                        // A variable that uses an existing variable but has no TypeInfo yields
                        // nothing. Unlike the as cast above, this direct cast throws if TypeInfo
                        // is not an ITypedObject.
                        if (var.TypeInfo != null)
                            yield return new VariableDefinition(var.VariableName, (ITypedObject)var.TypeInfo);
                    }
                }
            }

        }
        #endregion

        #region IVariablesDefinitionGenerator implementation

        /// <summary>
        /// Yields the objects produced by each import/export generator that is marked to be
        /// generated and has conditional visibility. Example: of three generators, if only the
        /// second meets both tests and produces two objects, two definitions result.
        /// </summary>
        IEnumerable<IVariableDefinition> IVariablesDefinitionGenerator.VariableDefinitions
        {
            get
            {
                // The generator sequence is copied to an array when enumeration starts, so the
                // loop runs over that snapshot.
                ImportExportGenerator[] impExpts = this.ImportExportGenerators.ToArray();
                // Each generated object is cast directly to IVariableDefinition, so an object that
                // does not implement it throws during enumeration.
                for (int i = 0; i < impExpts.Length; i++)
                    if (impExpts[i].ShouldBeGenerated && impExpts[i].HasConditionalVisibility())
                        foreach (IObjectGenerator ioGen in impExpts[i].GetGeneratedObjects())
                            yield return (IVariableDefinition)ioGen;
            }
        }
        #endregion
    }
}
