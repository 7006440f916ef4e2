/*
 * Defines the Grid node of the web panel designer and what it generates on top of BaseGridNode.
 * Its attributes declare the subroutines, events, controls and variables each grid instance owns,
 * with names built from the node's InternalName. The two GXPath overrides send structures that GX
 * does not support through a helper that builds a dynamic parameter and, when needed, wraps it in
 * a conditional-exclude element; other structures go to the base logic. AddVariableChild reads
 * grid-metadata variables from a resource SDT's XML and passes them to AddGridMetadataSDTChild.
 * Vars and Columns extend the base variable list and the customizable column sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CoreAddIn;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Builders;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeArtifacts;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.PaginationUtils;
using Jalnora.SELDAZO.Common.GridBuilder;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Chunks;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GenerationErrors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each {InternalName} placeholder is replaced by the node's name, so every grid on a panel
    // gets its own members: a grid named Grid1 gets the control ExtendedGridUC_Grid1 and the event
    // ExportToCsv_Grid1. ExtendedGridUC and OrderByUC resolve to the same control name. The
    // ColumnOrderChanged and OrderByUCClick events are bound to that control.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true,
        InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal,
        "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal,
        "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal,
        "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'",
        true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'",
        true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'",
        true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedAndReference,
        "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate",
        true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal,
        "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}",
    false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "ExportToCsv_{InternalName}",
        false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "ImportFromCsvControl_{InternalName}",
        false)]
    [ControlDef("OrderByUC", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}",
        false)]
    [ControlDef("ExportControl", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "Export_{InternalName}",
        false)]
    [ControlDef("SelectColumns", ControlType_Enum.String, ControlVisibilityType_Enum.Internal,
        "K2BSelectColumns{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.String, ControlVisibilityType_Enum.Internal,
       "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.String, ControlVisibilityType_Enum.Internal,
        "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}",
        true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Methods

        // Protected, so instances come from the node framework through UDMNodeInitParams and not
        // from direct construction.
        protected GridNode(UDMNodeInitParams initParams)
            : base(initParams)
        {
        }

        // Adds the GXPath parameter for one structure to the given XML element, using custom
        // handling only for structures that GX does not support.
        protected override void AddGXpathParameter(XmlElement element, GeneratedCodeCollection code, IDataView view,
            string name, Jalnora.SELDAZO.Common.Structure structure, ISystemVariablesContainer systemVariablesContainer)
        {
            // Supported structures skip this whole branch and keep the inherited behaviour.
            if (_UnSupportedStructureHelper.IsNotSupportedOnGX(structure))
            {
                GXPathUnSupportedStructureHelper unsupportedStructureHelper = new GXPathUnSupportedStructureHelper(structure, name);
                // The helper produces the parameter as a dynamic GXPath expression in text form,
                // built from the view and the system variables, and may add code to the
                // collection.
                string gxPathParameters = unsupportedStructureHelper.GenerateGXPathDynamicParameter(view, systemVariablesContainer, code, GetNodeType());
                ConditionalExcludeHelper helper = new ConditionalExcludeHelper(GenerationOptions.Instance.Platform);
                // The id comes from the node type, parameter name and view, so the exclusion is
                // tied to this exact parameter on this grid.
                string idStructureForConditionalExclude = Jalnora.SELDAZO.ObjectDesigner.UDM.ExcludedInHelper.GetIdStructureForConditionalExclude(GetNodeType(), name,
                    view);
                string excludeCondition = helper.CreateExcludeCondition(idStructureForConditionalExclude);
                // The conditional element holds the GXPath block, and the element is appended only
                // after the block is inside it, so the parameter is emitted only when the exclude
                // condition allows it.
                XmlElement conditionalElement = CodeHelper.CreateConditionalExcludeElement(element.OwnerDocument, excludeCondition);
                conditionalElement.AppendChild(_ModelParser.GXPathUtil.CreateGXPathBlock(gxPathParameters.ToString(), element.OwnerDocument));
                element.AppendChild(conditionalElement);
            }
            else
            {
                base.AddGXpathParameter(element, code, view, name, structure, systemVariablesContainer);
            }

        }

        // Same flow as AddGXpathParameter, except that the conditional-exclude wrapper is applied
        // only to structures whose security level is NotSecret.
        protected override void AddGXpathParameterWithGXEncryptedBlock(XmlElement element, GeneratedCodeCollection code, IDataView view,
            string name, Jalnora.SELDAZO.Common.Structure structure, ISystemVariablesContainer systemVariablesContainer)
        {
            if (_UnSupportedStructureHelper.IsNotSupportedOnGX(structure))
            {
                GXPathUnSupportedStructureHelper unsupportedStructureHelper = new GXPathUnSupportedStructureHelper(structure, name);
                string gxPathParameters = unsupportedStructureHelper.GenerateGXPathDynamicParameter(view, systemVariablesContainer, code, GetNodeType());
                // Non-secret values get the exclude condition, as in the plain variant.
                if (structure.SecurityLevel == SecurityLevel.NotSecret)
                {
                    ConditionalExcludeHelper helper = new ConditionalExcludeHelper(GenerationOptions.Instance.Platform);
                    string idStructureForConditionalExclude = Jalnora.SELDAZO.ObjectDesigner.UDM.ExcludedInHelper.GetIdStructureForConditionalExclude(GetNodeType(), name,
                        view);
                    string excludeCondition = helper.CreateExcludeCondition(idStructureForConditionalExclude);
                    XmlElement conditionalElement = CodeHelper.CreateConditionalExcludeElement(element.OwnerDocument, excludeCondition);
                    conditionalElement.AppendChild(_ModelParser.GXPathUtil.CreateGXPathBlock(gxPathParameters.ToString(), element.OwnerDocument));
                    element.AppendChild(conditionalElement);
                }
                else
                {
                    // Any other security level appends the GXPath block directly, with no
                    // conditional wrapper.
                    element.AppendChild(_ModelParser.GXPathUtil.CreateGXPathBlock(gxPathParameters.ToString(), element.OwnerDocument));
                }
            }
            else
            {
                // Supported structures get the base encrypted-block handling unchanged.
                base.AddGXpathParameterWithGXEncryptedBlock(element, code, view, name, structure, systemVariablesContainer);
            }
        }

        // Collects grid-metadata variable structures from a resource SDT. If the node is not a
        // resource, or the SDT is null or its XML fails to load, the list stays empty.
        // AddGridMetadataSDTChild is called in every case.
        protected override void AddVariableChild(GXObjectsNode gxObjectsNode, IGXSDT sdt, BaseExtensionsNode sdtProperties)
        {
            List<Structure> variables = new List<Structure>();
            if (gxObjectsNode.Type == NodeType.Resource && sdt != null)
            {
                // Passes false to GetSDTXmlStructure, and the null check below handles XML that
                // fails to load.
                XmlDocument xmlDoc = DataHelper.LoadXmlDoc(sdt.GetSDTXmlStructure(false));
                if (xmlDoc != null)
                {
                    // Selects every element anywhere in the SDT document that is marked as a
                    // grid-metadata variable.
                    XmlNodeList list = xmlDoc.SelectNodes("//*[@GXDependentPropertyValue='GridmetadataVars']");
                    if (list != null)
                    {
                        foreach (XmlNode var in list)
                        {
                            string objUID = var.GetValue(XMLStructureNodes.UID);
                            string objType = var.GetValue(XMLStructureNodes.TYPE);
                            // The expression starts with "//", so it searches the whole document,
                            // not just this element's subtree. The sort node is the first element
                            // in document order with the same UID and type, which may be the
                            // element itself.
                            XmlNode sortNode = var.SelectSingleNode("//*[@"+XMLStructureNodes.UID+"='" + objUID + "' and @" + XMLStructureNodes.TYPE + "='" + objType + "']");
                            Dictionary<Guid, string> sdtItems = new Dictionary<Guid, string>();
                            Dictionary<Guid, string> resourceItems = new Dictionary<Guid, string>();
                            // Each variable is wrapped as a Value structure at level 0, with no
                            // parent, the SDT's Guid and fresh empty item maps.
                            Structure varStructure = new Structure(var, Structure.StructureType.Value, 0, null, sdt.Guid, sdtItems, resourceItems, sortNode: sortNode);
                            variables.Add(varStructure);
                        }
                    }
                }
            }
            this.AddGridMetadataSDTChild(variables);
        }

        #endregion
        #region IVariablesGenerator

        // Declared with new, so it hides BaseGridNode.Vars and does not override it. A caller
        // holding a BaseGridNode reference still gets only the base list.
        public new List<Variable> Vars
        {
            get
            {
                // A new list is built on every get, so changes made by callers do not carry over
                // to later reads.
                List<Variable> result = new List<Variable>();
                // Base variables come first, followed by this node's ten grid-specific variables
                // in a fixed order.
                result.AddRange(base.Vars);
                // Character variable of length 10, scoped to this grid by InternalName.
                result.Add(new Variable(FreezeColumnTitles, DATATYPES.character, 10, 0, this.InternalName));
                // SDT-typed variables pass Guid.Empty and resolve their structure through the
                // matching GetGridMetadata... helper.
                result.Add(new Variable(GridMetadata, "GridMetadata", Guid.Empty, this.GetGridMetadataSDTVar(), this.InternalName, false));
                result.Add(new Variable(GridMetadataColumnGroup, "GridMetadataColumnGroup", Guid.Empty, this.GetGridMetadataGroupColumnSDTVar(), this.InternalName));
                result.Add(new Variable(GridMetadataColumn, "GridMetadataColumn", Guid.Empty, this.GetGridMetadataColumnSDTVar(), this.InternalName));
                result.Add(new Variable(GridMetadataActionGroup, "GridMetadataActionGroup", Guid.Empty, this.GetGridMetadataActionGroupSDTVar(), this.InternalName));
                result.Add(new Variable(SelectedOrderBy, DATATYPES.smallint, 4, 0, this.InternalName));
                // GridOrders is looked up as a collection SDT by name, unlike the single-item SDTs
                // around it.
                result.Add(new Variable(GridOrders, "GridOrders", Guid.Empty, this.GetCollectionSDTVarFromName("GridOrders", Guid.Empty), this.InternalName));
                result.Add(new Variable(GridOrder, "GridOrder", Guid.Empty, this.GetGridOrderSDTVar(), this.InternalName));
                result.Add(new Variable(ExcelFileName, DATATYPES.longvarchar, 2097152, 0, this.InternalName));
                result.Add(new Variable(ErrorMessage, DATATYPES.character, 10, 0, this.InternalName));

                return result;
            }
        }

        #endregion

        #region IGrid

        // Reads the stored option each time, with no caching.
        public bool AllowRuntimeColumnSelection
        {
            get
            {
                return this.GetAllowRuntimeColumnSelectionValue();
            }
        }

        // Lazy iterator, so nothing runs until enumeration and every enumeration repeats all
        // checks and lookups.
        public IEnumerable<ICustomizableColumn> Columns
        {
            get
            {
                // Customizable columns are always yielded first, before any column added by
                // runtime selection.
                foreach (ICustomizableColumn column in this.GetCustomizableColumns())
                {
                    yield return column;
                }
                // The && short-circuits, so ShouldGenerateRuntimeColumnSelection runs and fills
                // the three excluded sets only when runtime column selection is enabled.
                if (this.GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out ProportionalAttributeNodes excludedAttributes,
                    out ProportionalVariableNodes excludedVariables, out AttributesSDTNodes excludedAttributesSDT))
                {
                    // Walks the grid's column children in their own order and yields only those
                    // found in the excluded set that matches their node type. Children in no set
                    // are skipped.
                    foreach (var node in this.GetChildByType<GridColumnsNode>().Children)
                    {
                        // AttributeNode is tested first, so a node matching it never reaches the
                        // variable or SDT checks.
                        if (node is AttributeNode && excludedAttributes.Contains(node as AttributeNode))
                        {
                            AttributeNode col = (node as AttributeNode);
                            yield return col;
                        }
                        else if (node is VariableNode && excludedVariables.Contains(node as VariableNode))
                        {
                            VariableNode col = (node as VariableNode);
                            yield return col;
                        }
                        else if (node is SDTVariableNode && excludedAttributesSDT.Contains(node as SDTVariableNode))
                        {
                            // Yields an SDT variable column only when it appears in the excluded
                            // SDT attribute set.
                            SDTVariableNode col = (node as SDTVariableNode);
                            yield return col;
                        }
                    }
                }
            }
        }
    }
    #endregion
}
