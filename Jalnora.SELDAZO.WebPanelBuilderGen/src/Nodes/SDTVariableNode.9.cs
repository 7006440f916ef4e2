/*
 * Models a designer node for a grid column or form field whose value is one item of an SDT
 * variable. The class attributes declare the generated variables, controls and methods tied to
 * each node. Most members first pick where the SDT comes from: when `GridDefinesSDT()` is true,
 * the node's own `KBObject` and `SdtOrBcVariable` supply it; otherwise the parent `AttributesNode`
 * and its `BasedOnSDT` do. From that item the code decides whether a grid key is generated and
 * whether runtime selection supports the item's type. It also reads column alignment and generator
 * settings from the host `GridNode`.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.BusinessComponentsIntegration;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.IntellisenseHandling;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.StandardColumns;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The names in the `VariableDef`, `ControlDef` and `MethodDef` attributes are templates in
    // which `{InternalName}` stands for this node's internal name. For a node named `Orders`, the
    // templates read `Orders_Iterator`, `S_Orders` and `TextBlock_var_Orders`.
    [NodeDefinition("SDTVariable", false, "SDT",
		InternalNameVisible = true,
		InternalNameDescription = "Control Name",
        CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required",
        ShowInternalNamePropertyAfter = "Field")]
	[IconDef("SDT")]
	[IconDef("SDTItemSameRow")]
	[IconDef("SDTItemRequired")]
	[IconDef("SDTItemSameRowRequired")]
	[IconDef("InvisibleSDTItem")]
    [VariableDef("Iterator", VariableVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_Iterator", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_MatchCount", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysAttachedToParent, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysAttachedToParent, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.AlwaysAttachedToParent, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.AlwaysAttachedToParent, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_SourceDPItem", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_DynamicComboValues", true)]
    [ControlDef("Variable", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]
    [ControlDef("Label", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.WebForm, ControlVisibilityType_Enum.AlwaysAttachedToParent, "{InternalName}_GridSettingsContainer", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.AlwaysAttachedToParent, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.AlwaysAttachedToParent, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
                                                     IWebFormGenerator,
                                                     IAbstractWebFormGenerator,
                                                     INodeIsVisibleProperty,
                                                     INodeGetDefaultValue,
                                                     IGridSDTVariableNode,
                                                     IGridItem,
                                                     IGetAvailableConditionalColumnClasses,
                                                     ICustomizableColumn,
                                                     IMethodsGenerator,
                                                     IVariablesDefinitionGenerator,
                                                     IVariablesGenerator,
                                                     IStandardGridDataColumn,
                                                     IStandardGridColumn
    {
        // Finds the SDT variable for `node`, taking it from the node itself when the grid defines
        // the SDT and from the node seen as an `AttributesNode` otherwise. In debug builds it
        // asserts when an SDT-based node has no variable.
        static internal bool NewMatchCountVariable(BaseDesignerNode node, bool gridKeyVariablesCount)
        {
            bool newMatchCount = false;
            bool gridDefinesSDT = node.GridDefinesSDT();

            AttributesNode attributesNode = null;
            Variable selectedSDTVariable = null;
            SDT selectedSDT = null;

            if (gridDefinesSDT)
            {
                selectedSDTVariable = node.SdtOrBcVariable;
                selectedSDT = (SDT)node.KBObject;
            }
            else
            {
                // This cast assumes that any node whose grid does not define the SDT is an
                // `AttributesNode`. Any other node type throws `InvalidCastException` here.
                attributesNode = (AttributesNode)node;

                selectedSDTVariable = attributesNode.SdtOrBcVariable;
                selectedSDT = (SDT)attributesNode.KBObject;
            }

            // Thanks to short-circuit evaluation, `attributesNode` is only dereferenced when
            // `gridDefinesSDT` is false, which is the only branch that assigns it.
            if (gridDefinesSDT || attributesNode.IsSDTAttributes())
            {
                if (selectedSDTVariable == null)
                    Debug.Assert(false, LanviRa.Resources.Messages.UnableToIdentifySDT);
            }
            return newMatchCount;
        }

        internal SDTVariableNode()
            : base()
        {
        }

        // The branch follows `srcNode`'s `GridDefinesSDT()`, not that of `sdtVariableNode`. When
        // the grid defines the SDT, the item is looked up by `SdtItemName` in the node's SDT;
        // otherwise it is resolved through the parent attributes node. The asserts only fire in
        // debug builds, so release builds can return null.
        internal static SDTItem GetSDTItemFromMatrix(BaseDesignerNode srcNode, SDTVariableNode sdtVariableNode)
        {
            SDTItem sdtItem;

            if (srcNode.GridDefinesSDT())
            {
                SDT sdt = (SDT)sdtVariableNode.KBObject;
                sdtItem = KBObjectUtils.SdtStructure.GetSDTItem(sdt, sdtVariableNode.SdtItemName);
                Debug.Assert(sdtItem != null, LanviRa.Resources.Messages.SDTUsedInVariableDoestNotContainItem);
            }
            else
            {
                sdtItem = sdtVariableNode.SDTAttributesItem;
                Debug.Assert(sdtItem != null);
            }

            return sdtItem;
        }

        #region Drag&Drop

        // Builds the node from its serialized XML element under `parent`; drag-and-drop uses this
        // constructor to recreate a dropped node.
        internal SDTVariableNode(XmlNode element, BaseDesignerNode parent)
            : base(element, parent)
        {
        }
        #endregion

        public override void GetGeneratedVariables(VariablesRequester variablesRequester)
        {
            base.GetGeneratedVariables(variablesRequester);
        }

        // `|=` is not short-circuiting, so `PasteVariables` still runs when the container update
        // already reported a change. The result is true if either step changed anything.
        public override bool UpdateSource(XmlDocument document, XmlNode sourceElement, XmlNode destinationElement)
        {
            bool updated = NodeContainersHelper.UpdateSource(document, sourceElement, destinationElement);
            updated |= WebPanelCommon.PasteVariables(this, Source, SdtOrBcVariableName, InternalName, VariablesManager);

            return updated;
        }

        #region Operations
        // Explicit interface member that forwards to the private property below, so callers
        // outside reach it only through `IGridItem`.
        bool IGridItem.NeedGenerateGridKey
        {
            get
            {
                return this.NeedGenerateGridKey;
            }
        }

        // A key is generated only when the column maps to a key variable, the column is a key
        // field, and the grid prints keys. When the grid defines the SDT, the grid SDT variable
        // name is the key name. For an SDT-attributes node, the name is that variable name, an
        // underscore, and the grid's key field name, so `Orders` and `OrderId` give
        // `Orders_OrderId`. The name is only tested for being non-empty. For any other node it
        // stays empty and the result is false.
        private bool NeedGenerateGridKey
        {
            get
            {
                bool needGenerateGridKey = false;

                GridNode gridNode = GetGridHost(this) as GridNode;
                string gridKeyVariableName = String.Empty;
                string sdtOrBcVariableName = GetGridSdtVariableName(gridNode);

                if (GridDefinesSDT())
                    gridKeyVariableName = sdtOrBcVariableName;
                else if (IsSDTAttributes())
                    gridKeyVariableName = sdtOrBcVariableName + "_" + gridNode.VariableKeyField.InternalName;

                if (!string.IsNullOrEmpty(gridKeyVariableName))
                {
                    // When the grid defines the SDT, printing keys also requires
                    // `IsAnyStandardGridColumn`. For attribute-based grids, `PrintKeys` alone
                    // decides.
                    bool printKeys = gridNode.PrintKeys && (!GridDefinesSDT() || IsAnyStandardGridColumn);
                    if (IsKeyField() && printKeys)
                        needGenerateGridKey = true;
                }

                return needGenerateGridKey;
            }
        }
        #endregion

        #region Gx Node Support

        void IElementRelativePosition.WarningInWebFormDefaultsPreviousVersion(OutputMessages messages)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, messages);
        }

        public override bool InternalValidateData(OutputMessages messages)
        {
            bool valid = base.InternalValidateData(messages);
            return valid;
        }

        // Matrix variables resolve the caption without passing `InternalName`; every other SDT
        // variable node passes its internal name to the resolver.
        [NotNull]
        public override string GetDynamicDescription()
        {
            string caption = DynamicDescriptionResolver.GetDescriptionValue(CalculatedDescriptionProperty.Instance.Value, FormDesignerPart.Model);

            if (this is MatrixSDTVariableNode)
                return AddExposeCaptionAndResolveVars(caption);
            else
                return AddExposeCaptionAndResolveVars(caption, InternalName);
        }

        #endregion

        #region SDT Specifics

        // Returns the SDT item from the full-descriptor property when the grid defines the SDT,
        // and otherwise resolves it through the parent attributes node.
        SDTItem IGridSDTVariableNode.SDTItem
        {
            get
            {
                if (GridDefinesSDT())
                    return (SDTItem)Get(PropertiesAPI.FullDescriptor);

                return SDTAttributesItem;
            }
        }

        // Requires `Parent` to be an `AttributesNode`. The item is looked up with a model key
        // built from the parent's based-on SDT key plus the current variable's type and subtype.
        // When the parent has no SDT variable, it asserts in debug builds and returns null.
        private SDTItem SDTAttributesItem
        {
            get
            {
                AttributesNode attributesNode = (AttributesNode)Parent;
                Variable currentSdtVariable = attributesNode.SdtOrBcVariable;
                if (currentSdtVariable != null)
                    return (SDTItem)Get(new ModelKey(SdtItemProperty.Instance, attributesNode.BasedOnSDT.Key, currentSdtVariable.Type, currentSdtVariable.Subtype));

                Debug.Assert(false, LanviRa.Resources.Messages.UnableToIdentifySDT);
                return null;
            }
        }

        bool IGridSDTVariableNode.IsTypeVisibleForRuntimeSelection { get { return IsTypeVisibleForRuntimeSelection(); } }

        // A collection item that uses new row selection is treated as `NUMERIC`. Any other item
        // uses its field type, and with no field type it yields null, which makes the result
        // false. For example, a collection item with new row selection reports visible unless
        // `NUMERIC` is an unsupported selection type.
        private bool IsTypeVisibleForRuntimeSelection()
        {
            eDBType? typeEnumeration = SdtItem.GetIsCollection() && ShouldGenerateNewRowSelection() ? (eDBType?)eDBType.NUMERIC :
                                       GetFieldType() != null ? GetFieldType().Type : (eDBType?)null;

            return typeEnumeration != null && !EDBTypeHelper.IsSelectionUnsupportedDataType((eDBType)typeEnumeration);
        }

        // Collects the siblings under `Parent` that share this node's default level and whose node
        // type matches the parent's node type. `new` hides the base member with the same name.
        private new IElementRelativePosition[] GetItemsInLevel()
        {
            BaseDesignerNode myParent = Parent;//set this as the parent of this grid builder object
            DesignerNodeDefinition parentDefinition = DesignerNodeAttribute.Get(myParent);
            IList<IElementRelativePosition> items = new List<IElementRelativePosition>();

            foreach (IElementRelativePosition node in myParent.GetChildren(typeof(IElementRelativePosition)))
            {
                if (DefaultLevelProperty.Instance.GetValueExternal((BaseDesignerNode)node) == DefaultLevelProperty.Instance.GetValueExternal(this) && DesignerNodeAttribute.Get((BaseDesignerNode)node).NodeType == parentDefinition.NodeType)
                    items.Add(node);
            }

            return items.ToArray();
        }

        IDictionary<Type, IDictionary<Type, string[]>> IGetAvailableConditionalColumnClasses.AvailableVariableConditionalColumns { get { return AvailableConditionalColumns; } }

        // The outer key is a column's current type. The inner map lists each type it may convert
        // to, with the command names for that conversion. A `DivColumn` can only become Div or
        // Fixed, while Fixed, Scalable and Wrap columns can become any of the four types. A fresh
        // table is built on each read, but those three keys share one inner dictionary instance,
        // so changing it through one key changes all three.
        protected IDictionary<Type, IDictionary<Type, string[]>> AvailableConditionalColumns
        {
            get
            {
                var verticalColumnsAvailable = new Dictionary<Type, string[]>{
                     { typeof (DivColumn), new[]{"ConvertToDiv"}},
                     { typeof (FixedColumn), new[]{"ConvertToFixed"}}
                };
                var horizontalColumnsAvailable = new Dictionary<Type, string[]>{
                     { typeof (DivColumn), new[]{"ConvertToDiv"}},
                     { typeof (FixedColumn), new[]{"ConvertToFixed"}},
                     { typeof (ScalableColumn), new[]{"ConvertToScalable"}},
                     { typeof (WrapColumn), new[]{"ConvertToWrap"}}
                 };
                var availableTypesConversions = new Dictionary<Type, IDictionary<Type, string[]>>{
                         { typeof (DivColumn), verticalColumnsAvailable },
                         { typeof (FixedColumn), horizontalColumnsAvailable },
                         { typeof (ScalableColumn), horizontalColumnsAvailable },
                         { typeof (WrapColumn), horizontalColumnsAvailable }
                    };

                return availableTypesConversions;
            }
        }

        #endregion // SDT Specifics

        #region IConditionalColumn members

        public KBObject ColumnItem { get { return SdtItem; } }

        // Yields null whenever the column item is an `SDTItem`; only a non-SDT item is returned as
        // the attribute.
        public KBObject ColumnAttribute { get { return ColumnItem is SDTItem ? null : ColumnItem; } }

        // The direct cast throws if the grid host is not a `GridNode`.
        public GridNode GetGridHost()
        {
            return (GridNode)GetGridHost(this);
        }
        #endregion

        #region ICustomizableColumn Members

        CellValuesAlignment ICustomizableColumn.CellValuesAlignment { get { return this.CellValuesAlignment; } }

        // Reads the settings from the host grid on each access, with no caching. A host that is
        // not a `GridNode` throws on the cast.
        WebPanelDesignerSettings GeneratorSettings
        {
            get
            {
                return ((GridNode)GetGridHost(this)).GeneratorSettings;
            }
        }



        // Recomputed on each read from the grid host and this node, so it tracks later changes to
        // either.
        protected CellValuesAlignment CellValuesAlignment
        {
            get { return (GetCellValuesAlignment((BaseDesignerNode)GetGridHost(this), this)); }
        }

        #endregion
    }
}
