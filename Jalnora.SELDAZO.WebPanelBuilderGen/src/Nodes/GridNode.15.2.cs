/*
 * Describes a grid node for the web panel designer. The attribute stack declares the controls,
 * variables and methods tied to each grid, with names built from the grid's InternalName.
 * InternalVariables yields the variable definitions the grid needs: an ordering variable when the
 * grid has orders, then one definition per grid variable that either is based on a knowledge base
 * object or reuses an existing variable with known type information. Two settable flags cover
 * standard actions security.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Rules;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Objects.Designer.UI.Helpers;
using Jalnora.SELDAZO.Packages.Editors.Infrastructure;
using Jalnora.SELDAZO.Packages.Editors.Infrastructure.Tool;
using Jalnora.SELDAZO.Packages.Editors.ViewModels.PropertiesPanel;
using Jalnora.SELDAZO.Packages.Editors.WebPanel.ViewModels.PropertiesPanel.Common;
using Jalnora.SELDAZO.WebPanelBuilder.Provider.Common.Forms.Nodes;
using Jalnora.SELDAZO.WebPanelBuilder.Provider.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Infrastructure;
using Jalnora.Common;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Resources;
using Jalnora.Core.UI.PropertiesPanel.Controls;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeParser;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers.Generation;
using Jalnora.Genexus.Common.Helpers.Resources;
using Jalnora.GXplorer.Common.Forms;
using Jalnora.GXplorer.Common.Nodes;
using Jalnora.SELDAZO;
using Jalnora.SELDAZO.Common.Helpers.Resources;
using Jalnora.SELDAZO.Html.Common;
using Jalnora.SELDAZO.Html.Common.ObjDescriptores;
using Jalnora.SELDAZO.Html.Common.Types;
using Jalnora.SELDAZO.Html.Common.WorkingWithHTMLControlHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Serializer.KnowledgeBase.WebPanel;
using Jalnora.SELDAZO.Packages.Editors.Ext;
using Jalnora.SELDAZO.WebPanelBuilder.Provider.Common.Forms.Helpers;
using Jalnora.SELDAZO.WebPanelBuilder.Provider.Common.Model.Groups;
using Jalnora.SELDAZO.WebPanelBuilder.Provider.Common.Model.WebElements;
using Jalnora.SELDAZO.WebPanelBuilder.Provider.Common.Model.WebElements.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Ext;
using Jalnora.SELDAZO.WebPanelBuilderGen.Infrastructure.Serializer.WebPanelProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesigner;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources.Types;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef template embeds {InternalName}, so every grid in
    // the same object gets its own set of names. For a grid whose InternalName is Orders,
    // "GridOrders_{InternalName}" reads GridOrders_Orders. Renaming an entry here changes the name
    // produced for every grid. CaptionProperties points at InternalName, so the node's caption
    // follows the same value the templates use.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "OrderByUC_{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "GridTotalsUC_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.LocalVariable, "GridOrders_{InternalName}", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "ColumnFilterSections_{InternalName}")]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.LocalVariable, "GridTotal_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "Export_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.LocalVariable, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.LocalVariable, "GridTotals_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.LocalVariable, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.LocalVariable, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.LocalVariable, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.LocalVariable, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.LocalVariable, "GridColumns_{InternalName}", true)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "OverflowMenuUC_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "ExportToCsv_{InternalName}")]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.LocalVariable, "GridFiltersUC_{InternalName}")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.LocalVariable, "GridOrder_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        /// <summary>
        /// Implemented as an iterator, so nothing is computed until a caller enumerates it. Each
        /// enumeration re-reads HasOrders and GridVariables, so the result reflects the grid's
        /// current state and is never cached. The ordering variable, when present, always comes
        /// first, followed by the grid variables in GridVariables order.
        /// </summary>
        public IEnumerable<VariableDefinition> InternalVariables
        {
            get
            {
                // Only grids with orders need the variable that holds the current ordering. Grids
                // without orders yield no such definition.
                if (HasOrders)
                {
                    // The name comes from the base class helper, keyed by the id "OrderedBy". The
                    // type is plain VARCHAR rather than a type tied to the grid.
                    VariableDefinition varDef = new VariableDefinition(GetVariableNameFromId("OrderedBy"), eDBType.VARCHAR);
                    // The description is set to an empty string instead of being left unassigned.
                    varDef.Description = string.Empty;
                    yield return varDef;
                }

                // Each grid variable yields at most one definition. Variables that match neither
                // case below produce nothing.
                foreach(VariableNode variable in GridVariables)
                {
                    // BasedOn is checked first and takes precedence over the UseExistingVariable
                    // and TypeInfo path.
                    if (variable.BasedOn != null)
                    {
                        // The type is resolved through GetKBObject against the model of the
                        // variable's own form designer part. Because of the "as" cast, the
                        // definition carries null as its type when the resolved object is not an
                        // ITypedObject.
                        yield return new VariableDefinition(variable.VariableName, variable.BasedOn.GetKBObject(variable.FormDesignerPart.Model) as ITypedObject);
                        // Skipping ahead prevents a based-on variable that also has
                        // UseExistingVariable set from being yielded a second time.
                        continue;
                    }
                    // A variable is skipped unless it reuses an existing variable and has
                    // TypeInfo. For example, UseExistingVariable true with TypeInfo null yields
                    // nothing.
                    if (!variable.UseExistingVariable || variable.TypeInfo == null)
                        continue;
                    // Unlike the "as" cast above, this direct cast throws InvalidCastException if
                    // TypeInfo is not an ITypedObject.
                    yield return new VariableDefinition(variable.VariableName, (ITypedObject)variable.TypeInfo);
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no logic behind it. It reads false until a caller sets it.
        /// </summary>
        public bool DefineStandardActionsDataView { get; set; }

        /// <summary>
        /// Plain auto-property, also false by default. Nothing in this class reads it.
        /// </summary>
        public bool IgnoreCascadedSecurityForStandardLevel { get; set; }
    }
}
