/*
 * Builds the data markup for a grid, finds the SDT variable the grid is bound to, and validates
 * the grid according to its GridType. AppendGridData writes a fixed order of sections: grid
 * header, orders, filters, then the closing footers. GetSDTCollection builds on GetMainSDT, which
 * walks up through parent grid nodes until one defines its own SDT. If no grid does, it falls back
 * to an enclosing AttributesNode, or else throws. For data provider grids, validation checks each
 * property-bound variable against the non-collection items of the provider's output SDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    #region Variables

    // Each name template carries the {InternalName} placeholder, which ties the generated names to
    // this node's internal name. GridSDTVariableName looks up the SDTVariable entry by its id.
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Local, "LoadRow_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Local, "LoadCount_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Local, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Local, "{InternalName}_SDT", true)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Local, "ItemSelected_{InternalName}", true)]
    #endregion

    #region Controls

    [ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.PublicEvent, "{InternalName}", false)]
    [ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.PublicEvent, "GridFilter_{InternalName}", false)]
    [ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.PublicEvent, "GridSummary_{InternalName}", false)]
    #endregion

    #region Methods
    [MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicEvent, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.PublicUser, "'U_GridDefaultAction{InternalName}'", false)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicEvent, "{InternalName}.Load", false)]
    [MethodDef("PrepareDataProvider", MethodType_Enum.User, MethodVisibilityType_Enum.PublicUser, "'U_PrepareDataProvider({InternalName})'", true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.PublicUser, "'U_LoadRowVars{InternalName}'", false)]
    #endregion

    public abstract partial class BaseGridNode : BaseDesignerNode,
                                                 IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
                                                 ISDLayoutGenerator, INodeIsVisibleProperty
    {
        #region Methods(Code)

        // Appends the whole grid data block to sb. The orders and filters sections always get
        // their header and footer, even when there is no OrdersNode or FiltersNode child, so the
        // section is simply left empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            OrdersNode orders = GetChildByType<OrdersNode>();

            // The header receives the grid control's generated name, the grid conditions property
            // value and Lapse, in that order.
            sb.Append(GetGridDataHeader(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), Lapse));
            sb.Append(GetOrdersHeader());

            if (orders != null)
            {
                var optionsOrderCollection = orders.GecyviLorptions();

                foreach (var opt in optionsOrderCollection)
                {
                    // Each order option is written as its opening entry, then one entry per
                    // attribute, then a literal </OrderOption> closing tag.
                    sb.Append(GetFromOrder(opt));

                    foreach (var attr in opt.Attributes)
                    {
                        // Only a second item equal to true marks the attribute as descending. Any
                        // other value gives ascending.
                        bool desc = (attr.Item2 == true);
                        sb.Append(GetFromOrderAttribute(attr.Item1, desc));
                    }

                    sb.Append("</OrderOption>");
                }
            }

            sb.Append(GetOrdersFooter());
            sb.Append(GetFiltersHeader());

            if (filtersNode != null)
            {
                // Filter entries are written only in AutoFilter mode and only when the filters
                // node has children. In any other mode the filters section stays empty.
                if (!filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.AutoFilter)
                {
                    // Save the dynamic filters
                    foreach (var filterNode in filtersNode.GetChildrenByType<FilterNode>())
                    {
                        // The FilterVariable property gets a & prefix to form a variable
                        // reference. For example, "CustName" becomes "&CustName". An empty
                        // property yields just "&".
                        sb.Append(GetDynamicFilterData($"&{filterNode.GetPropertyValueAsStringOrEmpty("FilterVariable")}", filterNode.VariableName));
                    }
                }
            }

            sb.Append(GetFiltersFooter());
            sb.Append(GetGridDataFooter());
        }

        // Returns the main SDT reference, followed by the level path when LevelGridSDT is set. For
        // example, main SDT "Cust_SDT" with level "Orders" gives "&Cust_SDT.Orders", and with no
        // level it gives "&Cust_SDT".
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetSDTCollection()
        {
            string sdtCollection = $"&{GetMainSDT()}";
            if (!string.IsNullOrEmpty(LevelGridSDT))
            {
                return $@"{sdtCollection}.{LevelGridSDT}";
            }
            else
            {
                return sdtCollection;
            }
        }

        // Starts at this node and climbs through Parent while the node is a BaseGridNode,
        // returning the first grid that defines its own SDT. For example, a level grid inside an
        // SDT grid with no level resolves to the outer grid's SDTVariable name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetMainSDT()
        {
            BaseDesignerNode parameterHolder = this;
            while (parameterHolder is BaseGridNode)
            {
                if (((BaseGridNode)parameterHolder).GridDefinesSDT())
                {
                    return ((BaseGridNode)parameterHolder).GridSDTVariableName();
                }
                else
                {
                    parameterHolder = (BaseDesignerNode)parameterHolder.Parent;
                    continue;
                }
            }

            // The walk leaves the loop at the first non-grid ancestor, and only an AttributesNode
            // there can still supply the SDT.
            if (parameterHolder is AttributesNode)
            {
                return (((AttributesNode)parameterHolder).GetAttributesNodeSDT());
            }

            // The message carries this grid's internal name and the concatenation of
            // BasedOnSdtObject and LevelGridSDT.
            throw new SDPanelDesignerException(string.Format(Messages.CantGetSDTForGrid, this.InternalName, string.Concat(BasedOnSdtObject, LevelGridSDT)));

        }

        // A grid owns an SDT variable only when it is an SDTGrid with no LevelGridSDT. A grid with
        // a level path takes its SDT from an ancestor through GetMainSDT instead.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GridDefinesSDT()
        {
            if (GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }

            if (string.IsNullOrEmpty(LevelGridSDT))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GridSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        #endregion

        #region Validate

        // Data provider grids go to the item-name check, and base table grids always pass. For
        // every other grid type, having an OrdersNode child adds an error and fails validation.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }
            else if (GridType == GridType_Enum.WithBaseTable)
            {
                // Nothing to validate in this type of node
                return true;
            }

            if (HasChildByType(typeof(OrdersNode)))
            {
                output.AddError(new OutputError(Messages.GridMustHaveChildOrderNode,
                                                MessageLevel.Error,
                                                new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            // All variables are checked before returning, so every missing name is reported at
            // once rather than stopping at the first one.
            bool result = true;

            List<string> sdtPropertyNames = GetValidNamesFromDataProvider();

            foreach (var variable in this.GridVariables)
            {
                // Only variables related to a property are checked. The others pass regardless of
                // their names.
                if (variable.IsRelatedtoProperty)
                {
                    // The identifier string is matched against the item names with List.Contains,
                    // which compares strings exactly, including case.
                    if (!sdtPropertyNames.Contains(GeneratorUtilities.GetIdentifierString(variable)))
                    {
                        output.AddError(new OutputError(string.Format(Messages.VariableNotExistsAsAttributeOrSDTItemInSDTOfDataProvider,
                                                                      GeneratorUtilities.GetIdentifierString(variable),
                                                                      DataProvider.GetKBObject(this.FormDesignerPart.Model))));
                        result = false;
                    }
                }
            }
            return result;
        }

        // Loads the data provider object, follows its OutputSDT reference to an SDT, and collects
        // the names of the items from the structure root that are not collections.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> sdtAttr = new List<string>();
            Jalnora.Architecture.Common.Objects.KBModel model = this.FormDesignerPart.Model;

            SDT sdt;
            sdt = this.DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
            IEnumerable<Jalnora.Genexus.Common.Parts.SDT.SDTItem> items = sdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>();
            foreach (var item in items.Where((i) => i.Type != Jalnora.Genexus.Common.eDBType.GX_COLLECTION))
            {
                sdtAttr.Add(item.Name);
            }
            return sdtAttr;
        }

        #endregion

        #region DefaultActionRule

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // The help page id is a fixed value for every grid node.
            return 20912;
        }

        #endregion

        #region General

        // Uses the parameter's Description as the variable id and prefixes the looked-up name with
        // &.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetVariableQualifiedNameFromId(Jalnora.Genexus.Common.Objects.Parameter parameter) => $@"&{GetVariableNameFromId(parameter.Description)}";
        #endregion
    }
}
