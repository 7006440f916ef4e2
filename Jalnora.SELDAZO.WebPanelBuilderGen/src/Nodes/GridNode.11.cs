/*
 * Declares, through attributes on the grid node class, the events, subroutines, variables and
 * controls that a grid brings into the generated web panel, each named from a pattern that embeds
 * {InternalName}. HasActions decides whether an order option brings actions. It first requires the
 * order to carry an attribute, then checks the grid's own attributes and variables for any entry
 * flagged UseForAction, so the answer depends on grid-wide settings rather than on which attribute
 * the order names.
 */
using System;
using System.Linq;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Location;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common.Layout;
using Artech.Common.Helpers.Lists;
using Artech.Common.Helpers.UI.TreeView;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Artech.Common.Helpers.Dependencies;
using Artech.Common.Helpers.Editor;
using Artech.Common.Helpers.Enum;
using Artech.Common.Helpers.Strings;
using Artech.Architecture.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using System.ComponentModel;
using Artech.Architecture.Common.Collections;
using Artech.Common.Search;
using Artech.Common.Properties.Editor;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Language.Services;
using Artech.Common.Helpers.Reflection;
using Jalnora.SELDAZO.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Metadata;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Models;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.WorkWithBuilders;
using LanviRa.Utils.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelCodeEditor;
using LanviRa.Resources;
using LanviRa.Utils.Helpers.ColorSchema;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Designer;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Interfaces.Constants;
using Jalnora.SELDAZO.ObjectDesigner.MetadataFilters;
using UARTEngine.Repository;
using Jalnora.SELDAZO.ObjectDesigner.UI.DynamicImage;
using Attribute = Artech.Genexus.Common.Attribute;
using Jalnora.SELDAZO.Common.BusinessAnalysisView;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies.Helpers.Candidates;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Method Definitions
    // Each method entry gives a key, a kind (Event or Sub), a visibility and a name pattern; every
    // method and variable entry in this class passes true as the last argument, while every
    // control entry passes false. Patterns quoted as 'E_...(...)' or 'U_...(...)' name user events
    // or subroutines, while OrderByChanged and ColumnOrderChanged hang off
    // ExtendedGridUC_{InternalName}, the same pattern used by both the OrderByUC and
    // ExtendedGridUC control entries. OnLineActivateSubroutine is the only private member declared
    // here; keys such as SelectColumns are reused for both a control and a method.
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    #endregion

    #region Variables Definitions
    [VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
    [VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
    #endregion

    #region Control Definitions
    [ControlDefAttribute("ExportControl", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    #endregion
    [NodeDefinitionAttribute("Grid", false, "Grid", 
        CaptionProperties = "InternalName:GridSDT:LevelGridSDT",
        InternalNameDescription = "Name",
        InternalNameVisible = true,
        ManagesChildrenSet = true)]
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
    [ControlDefAttribute("ExportToCsvControl", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [ControlDefAttribute("SelectColumns", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
    [ControlDefAttribute("ExtendedGridUC", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
    [ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
    public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
    {
        // Checks run in a fixed order and stop at the first decisive one: a missing order
        // attribute gives false, any grid attribute flagged UseForAction gives true, and otherwise
        // the grid variables decide. The order's attribute only has to be present and is never
        // compared with the grid attributes. Example: an order with an attribute, two grid
        // attributes both unflagged and one grid variable flagged gives false, false, then true
        // from the variable check. The same order on a grid with no attributes and no variables
        // gives false, since Any on an empty sequence is false.
        private bool HasActions(OrderOption order)
        {
            // This guard comes before both grid-wide scans, so an order without an attribute
            // reports no actions even when grid attributes or variables are flagged for action.
            if (order.Attribute == null)
            {
                // Returning here also skips iterating GridAttributes and GridVariables, so neither
                // collection is touched for attribute-less orders.
                return false;
            }

            // Any stops at the first flagged attribute, and a single flagged attribute anywhere in
            // the grid is enough. The check is not limited to the attribute the order refers to,
            // so every order that has an attribute gets the same answer from this step.
            if (this.GridAttributes.Any(p => p.UseForAction))
            {
                // A true result here means the variable scan is never reached, so flagged
                // variables cannot change the outcome once an attribute has already qualified.
                return true;
            }

            // Reached only when the order has an attribute and no grid attribute is marked for
            // action, so an order is then reported to bring actions exactly when some grid
            // variable is marked for action.
            return this.GridVariables.Any(p => p.UseForAction);
        }
    }
}
