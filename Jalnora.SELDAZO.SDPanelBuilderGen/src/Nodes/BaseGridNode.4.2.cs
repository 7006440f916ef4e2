/*
 * Builds the grid's data section of a layout, works out which SDT collection expression the grid
 * binds to, and validates the grid's settings. AppendGridData writes paired begin and end markers
 * into a shared StringBuilder: the grid header, then orders, then filter variables.
 * GetSDTCollection depends on GetMainSDT, which climbs through parent grid or attributes nodes
 * until a grid that defines its own SDT variable is found. Validation depends on GridType:
 * data-provider grids check their input variables against the provider's output SDT, and other
 * grids that are not based on a table must not have order children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ids in these attributes, such as Grid and SDTVariable, are the ids passed to
    // GetControlNameFromId and GetVariableNameFromId below, and each comes with a name template
    // built around {InternalName}.
    [ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Visible, "{InternalName}")]
    [ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Visible, "GridSummary_{InternalName}")]
    [ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Visible, "GridFilter_{InternalName}")]
    [MethodDef("DefaultAction", MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
    [MethodDef("SubLoadRowVars", MethodType_Enum.Sub, MethodVisibilityType_Enum.PublicAndEvent, "'U_LoadRowVars{InternalName}'")]
    [MethodDef("UserDefaultAction", MethodType_Enum.Sub, MethodVisibilityType_Enum.PublicAndEvent, "'U_GridDefaultAction{InternalName}'")]
    [MethodDef("PrepareDataProvider", MethodType_Enum.Sub, MethodVisibilityType_Enum.PublicAndEvent, "'U_PrepareDataProvider({InternalName})'", true)]
    [MethodDef("Load", MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Public, "LoadRow_{InternalName}", true)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Public, "ItemSelected_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Public, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Public, "LoadCount_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT", true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
    {
        // The order of the markers is fixed, and each Begin call is matched by its End call. The
        // orders and filter blocks are written even when they have no content, so they can be
        // empty.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            OrdersNode orders = GetChildByType<OrdersNode>();

            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), Lapse));
            sb.Append(SDLayoutHelper.BeginOrders());

            if (orders != null)
            {
                foreach (OrderOption orderOption in orders.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginOrder(orderOption.OrderValue));
                    foreach (var (attribute, extraAttribute) in orderOption.Attributes)
                    {
                        sb.Append(SDLayoutHelper.OrderAttribute(attribute, extraAttribute));
                    }
                    sb.Append(SDLayoutHelper.EndOrder());
                }
            }

            sb.Append(SDLayoutHelper.EndOrders());
            sb.Append(SDLayoutHelper.BeginFilter());

            // Filter variables are written only when a filters node exists, has children and has
            // visualization mode None. In every other case the filter block stays empty.
            if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.None)
            {
                foreach (FilterNode fNode in filters.GetChildrenByType<FilterNode>())
                {
                    // The & prefix turns the FilterVariable property value into a variable
                    // reference, so a value of "Name" becomes "&Name".
                    sb.Append(SDLayoutHelper.FilterVariable(string.Format("&{0}", fNode.GetPropertyValue("FilterVariable")), fNode.PropertyValue));
                }
            }

            sb.Append(SDLayoutHelper.EndFilter());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        // With a main SDT of "Items" and a LevelGridSDT of "Detail", the result is
        // "&Items.Detail". With no level set, the result is just "&Items".
        internal string GetSDTCollection()
        {
            string mainSDT = "&" + GetMainSDT();
            if (string.IsNullOrEmpty(LevelGridSDT))
                return mainSDT;
            return $"{mainSDT}.{LevelGridSDT}";
        }

        // Keeps recursing up the parent chain until it reaches a node that supplies the SDT. It
        // throws when the parent is neither a grid nor an attributes node, for example a level
        // grid that sits directly under some other node.
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
                return GridSDTVariableName();
            BaseDesignerNode owner = InternalParent as BaseDesignerNode;
            if (owner is BaseGridNode gridNode)
                return gridNode.GetMainSDT();
            else if (owner is AttributesNode attributesNode)
                return attributesNode.GetMainSDT();
            else
                throw new SDPanelDesignerException($"Must provide a SDT for {this.InternalName} grid, particularly {this.BasedOnSdtObject}{this.LevelGridSDT}");
        }

        // True only for an SDT grid that has no LevelGridSDT. A grid with a level set points into
        // an ancestor's SDT, so it does not define its own.
        internal bool GridDefinesSDT()
        {
            if (this.GridType != GridType_Enum.SDTGrid)
                return false;

            if (string.IsNullOrEmpty(LevelGridSDT))
                return true;

            return false;
        }

        internal string GridSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        // A grid with orders that is neither a data-provider grid nor a base-table grid is
        // reported at Warning level, but the method still returns false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }
            else if (GridType != GridType_Enum.WithBaseTable && this.HasChildrenOfType(typeof(OrdersNode)))
            {
                output.Add(new OutputError(Messages.AvoidOrdersInTableGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            
            return true;
        }

        // Checks every input-type grid variable and reports each missing name separately instead
        // of stopping at the first one. Variables that are not input-type are never checked.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool esDataProviderSdtConsistent = true;
            List<string> validTableAttrs = GetValidNamesFromDataProvider();

            foreach (IGridVariableNode item in GridVariables)
            {
                if (item.IsInputType() && !validTableAttrs.Contains(item.GetVariableName()))
                {
                    esDataProviderSdtConsistent = false;
                    output.Add(new OutputError(string.Format(Messages.SDDataProviderVariableNotExist, item.GetVariableName(), DataProvider.GetInternalName(FormDesignerPart.Model))));
                }
            }

            return esDataProviderSdtConsistent;
        }

        // If the data provider has no OutputSDT reference, or the reference does not resolve to an
        // SDT, the list is empty. In that case every input variable fails validation.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> validTableAttrs = new List<string>();
            var model = base.FormDesignerPart.Model;
            // Reads the data provider's OutputSDT property and casts the referenced object to SDT;
            // if it is unset or not an SDT, no valid names are returned.
            var outputSdt = ((Jalnora.Common.Properties.PropertiesObject)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
            if (outputSdt == null)
                return validTableAttrs;
            // Simple items marked as member or variable are left out. All other items returned by
            // Root.GetItems are kept, including non-simple ones.
            var attrs = outputSdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => !(i is SDTSimpleItem sdti) || (!sdti.IsMember && !sdti.IsVariable));
            foreach (var attr in attrs)
            {
                validTableAttrs.Add(attr.Name);
            }

            return validTableAttrs;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }

        // Builds a variable reference from the parameter's ExposeAs value, which is used here as a
        // variable id.
        private string GetParameterVariableName(Parameter parameter)
        {
            return "&" + GetVariableNameFromId(parameter.ExposeAs);
        }
    }
}
