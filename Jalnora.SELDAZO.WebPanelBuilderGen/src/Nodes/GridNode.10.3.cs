/*
 * Configures the Grid designer node and supplies the code-generation hooks it needs. The
 * attributes on the class declare the events, subroutines, controls and variables a grid owns, and
 * each name template embeds {InternalName}. The instance members turn those ids into concrete
 * names, emit the legacy check-all column title, decide whether export applies, and expose export
 * generators and report helpers. Many small static helpers each take untyped object arguments,
 * cast them to one designer or model type and forward to a single member, so any caller holding
 * plain objects can reach those members.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Dt;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Parsing;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ReturnTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each MethodDef, ControlDef and VariableDef is the id that
    // GetVariableName, GetControlName and GetEventName below pass to GetVariableNameFromId,
    // GetControlNameFromId and GetEventNameFromId. The third argument is the name template, and
    // every template here contains {InternalName}.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",
       typeof(global::LanviRa.Resources.Icons),
       InternalNameVisible = true, InternalNameDescription = "Name",
       CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected,
           "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
            "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Emits two lines of generated code for the ItemSelected variable: a TitleFormat of 1,
        // then a Title holding an HTML checkbox whose onClick calls checkallgrid with the resolved
        // variable name. For example, if ItemSelected resolved to Sel, the handler text would read
        // checkallgrid(event,'Sel').
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            // The variable name is resolved again on each line, so both lines refer to the same
            // resolved name only while the node's variable ids stay unchanged during the call.
            sb.AppendLine($"&{GetVariableName(this, "ItemSelected")}.TitleFormat = 1");
            sb.AppendLine($"&{GetVariableName(this, "ItemSelected")}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{GetVariableName(this, "ItemSelected")}'\" +  !');\" class=\"{string.Empty}\" >'");
        }

        // Parameterless overload: variable definitions come from GridExtensionsHelper, which is
        // given this node and its Model, and no base-class entries are added here.
        public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
        {
            return GridExtensionsHelper.DefineGridMetadataVariables(this, Model);
        }
        // Passes the base variables through unchanged and lazily, so the base enumeration runs
        // only when the caller iterates.
        public override IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varPart)
        {
            foreach (var v in base.GetVariables(varPart))
            {
                yield return v;
            }
        }
        // Yields exactly the base columns in base order. It adds no grid-specific columns and
        // filters none out.
        public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            foreach (ICustomizableColumn c in base.GetRuntimeColumnSelectionColumns())
                yield return c;
        }
        public override string FreezeGridColumnTitles
        {
            // Resolves the FreezeColumnTitlesControlContainer control id, whose template gives
            // FreezeColumnTitlesContainer_{InternalName}. The result is cast to string, and that
            // cast throws if the resolver returns a non-string object.
            get { return (string)GetControlName(this, "FreezeColumnTitlesControlContainer"); }
        }
        public override string FreezeGridColumnTitleVariableName
        {
            // Same pattern for the FreezeColumnTitles variable id, whose template is
            // FreezeColumnTitles_{InternalName}.
            get { return (string)GetVariableName(this, "FreezeColumnTitles"); }
        }
        public bool IsExportSupported()
        {
            // Walks node to FormDesignerPart to RootElement, then reads WebFormGenerator from the
            // root as a WebFormNode. Export counts as supported only when that generator is
            // Angular and the grid type is WithBaseTable or WithoutBaseTableForEachInfered, so any
            // other grid type gives false.
            return GetWebFormGenerator(GetRootElement(GetNodeFormDesignerPart(this)) as Nodes.WebFormNode) == WebFormGenerators_Enum.Angular && (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
        }
        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            // Flattens the generated objects of every entry in ExportGenerators.List into one lazy
            // sequence, keeping list order and then each generator's own order.
            return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
        }
        // Returns null when no export generator is registered for the requested action, and the
        // helper of the matching generator otherwise.
        public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
        {
            ImportExportGenerator exportGenerator = ExportGenerators[exportAction];
            if (exportGenerator == null)
            {
                return null;
            }
            return exportGenerator.BaseReportHelper;
        }

        // From here on, each static helper takes untyped arguments, casts them to one known type
        // and calls a single member. Passing an argument of the wrong type throws
        // InvalidCastException at the cast.
        internal static object GetFormDesignerPart(object a)
        {
            return ((SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).FormDesignerPart;
        }

        // Fixed results, usable wherever a callable returning a bool is expected.
        internal static bool ReturnTrue()
        {
            return true;
        }

        internal static bool ReturnFalse()
        {
            return false;
        }

        // Leaves the decision to the grid node's own GenerateStandardActionsSubroutine, so this
        // helper also works for subclasses of BaseGridNode.
        internal static bool ShouldGenerateStandardActionsSubroutine(object a)
        {
            return ((BaseGridNode)a).GenerateStandardActionsSubroutine();
        }

        // Reads the per-generator flag, while AnyGeneratorShouldBeGenerated below reads the
        // aggregate flag on the collection.
        internal static bool GeneratorShouldBeGenerated(object a)
        {
            return ((WebPanelBuilderGen.Helpers.ImportExportGenerator)a).ShouldBeGenerated;
        }

        internal static object GetActionVisibilityCode(object a)
        {
            return ((ImportExportGenerator)a).ActionVisibilityCode();
        }

        // Returns the same StringBuilder that AppendLine gives back, so callers can keep appending
        // to it.
        internal static object AppendCodeLine(object a, object b)
        {
            return ((StringBuilder)a).AppendLine((string)b);
        }

        internal static bool AnyGeneratorShouldBeGenerated(object a)
        {
            return ((ImportExportGenerators)a).AnyShouldBeGenerated;
        }

        internal static object GetNodeFormDesignerPart(object a)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).FormDesignerPart;
        }

        // Links an actions node back to its owning grid. The second argument must be a GridNode,
        // not just any BaseGridNode.
        internal static void SetParentGridNode(object a, object b)
        {
            ((ActionsNode)a).ParentGridNode = (Nodes.GridNode)b;
        }

        internal static object GetParent(object a)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).Parent;
        }

        internal static object GetParentNode(object a)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).Parent;
        }

        internal static object GetInternalName(object a)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).InternalName;
        }

        internal static WebFormGenerators_Enum GetWebFormGenerator(object a)
        {
            return ((WebFormNode)a).WebFormGenerator;
        }

        internal static object GetStrCode(object a)
        {
            return ((Code)a).StrCode;
        }

        // Casting both sides to KBObjectReference makes != resolve against that type's operator if
        // it declares one, instead of object reference inequality.
        internal static bool ReferencesDiffer(object a, object b)
        {
            return (Jalnora.Architecture.Common.Objects.KBObjectReference)a != (Jalnora.Architecture.Common.Objects.KBObjectReference)b;
        }

        // Resolves a declared variable id, such as "ItemSelected" or "FreezeColumnTitles", into
        // the concrete name for this node.
        internal static object GetVariableName(object a, object b)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).GetVariableNameFromId((string)b);
        }

        internal static object GetControlName(object a, object b)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).GetControlNameFromId((string)b);
        }

        internal static object GetPartModel(object a)
        {
            return ((Jalnora.Architecture.Common.Objects.KBObjectPart)a).Model;
        }

        internal static object GetReferencedObject(object a, object b)
        {
            return ((KBObjectReference)a).GetKBObject((Jalnora.Architecture.Common.Objects.KBModel)b);
        }

        // Same typed-inequality approach as ReferencesDiffer, applied to KBObject.
        internal static bool ObjectsDiffer(object a, object b)
        {
            return (Jalnora.Architecture.Common.Objects.KBObject)a != (Jalnora.Architecture.Common.Objects.KBObject)b;
        }

        // Resolves the reference within the given model, in the same way as GetReferencedObject.
        internal static object ResolveReferencedObject(object a, object b)
        {
            return ((KBObjectReference)a).GetKBObject((Jalnora.Architecture.Common.Objects.KBModel)b);
        }

        // Uses C# string concatenation, which treats a null operand as empty: "Grid" + null gives
        // "Grid".
        internal static object ConcatStrings(object a, object b)
        {
            return (String)a + (String)b;
        }

        internal static object GetVariableNameFromId(object a, object b)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).GetVariableNameFromId((string)b);
        }

        // Asks the orders node whether its choice of sort order has to be left to the user.
        internal static bool OrdersNeedUserChoice(object a)
        {
            return ((OrdersNode)a).NeedsUserChoice();
        }

        internal static object GetEventName(object a, object b)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).GetEventNameFromId((string)b);
        }

        // Returns the resource text for the case where aggregations are combined with infinite
        // scrolling.
        internal static object GetAggregationsWithInfiniteScrollingMessage()
        {
            return global::LanviRa.Resources.Messages.AggregationsWithInfiniteScrollingnotSupported;
        }

        // Adds one diagnostic to the output collection. The message must derive from BaseMessage.
        internal static void AddOutputMessage(object a, object b)
        {
            ((Jalnora.Common.Diagnostics.OutputMessages)a).Add((Jalnora.Common.Diagnostics.BaseMessage)b);
        }

        // Returns the effective freeze-column-titles mode as BaseGridNode computes it, not the raw
        // property value.
        internal static FreezeColumnTitlesEnum GetFreezeColumnTitlesMode(object a)
        {
            return ((BaseGridNode)a).GetEffectiveFreezeColumnTitles();
        }

        internal static object GetFreezeColumnTitlesNeedsSettingsMessage()
        {
            return global::LanviRa.Resources.Messages.FreezeColumnTitlesRuntimeNeedsGridSettings;
        }

        internal static Type GetTypeFromHandle(RuntimeTypeHandle a)
        {
            return Type.GetTypeFromHandle(a);
        }

        // Checks whether the node has a child node of the given Type. GetTypeFromHandle above can
        // supply that Type from a RuntimeTypeHandle.
        internal static bool HasChildNodeOfType(object a, Type b)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).HasChildNodeType(b);
        }

        // Delegates layout validation to BusinessAnalysisView.Validate, which reports problems
        // into the given OutputMessages and returns a bool.
        internal static bool IsLayoutSupported(object a, object b)
        {
            return Jalnora.SELDAZO.Common.BusinessAnalysisView.Validate.LayoutSupported((LayoutObject)a, (Jalnora.Common.Diagnostics.OutputMessages)b);
        }

        internal static object GetImportFromCsvProperty()
        {
            return PropertyDefinitions.ImportFromCsvProperty.Instance;
        }

        // The results of GetEntityKey and GetNodeModel match the two parameter types of
        // GetLayoutObject below, so those three calls can be chained to obtain a cached layout.
        internal static object GetEntityKey(object a)
        {
            return ((Jalnora.Architecture.Common.Objects.KBObjectReference)a).EntityKey;
        }

        internal static object GetNodeModel(object a)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).Model;
        }

        internal static object GetLayoutObject(object a, object b)
        {
            // Looks the layout up through LayoutObjectCache, keyed by entity key and model.
            return LayoutObjectCache.GetLayoutObject((EntityKey)a, (Jalnora.Architecture.Common.Objects.KBModel)b);
        }

        internal static object GetNodeAttributes(object a)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).Attributes;
        }

        internal static object GetRootElement(object a)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)a).RootElement;
        }

        // Forwards all six arguments to ImportFromCsvProperty.IsValid. These are the layout, the
        // properties object, a flag, the output messages and a position, and problems are reported
        // through the messages argument.
        internal static bool IsImportFromCsvValid(object a, object b, object c, bool d, object e, object f)
        {
            return ((Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty)a).IsValid((LayoutObject)b, (Jalnora.Common.Properties.PropertiesObject)c, d, (Jalnora.Common.Diagnostics.OutputMessages)e, (Jalnora.Common.Location.IPosition)f);
        }

        internal static bool IsEmptyString(object a)
        {
            // True for null or "". A non-string argument throws at the cast.
            return string.IsNullOrEmpty((string)a);
        }

        internal static object GetInternalCaption(object a)
        {
            return ((SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).InternalCaption;
        }

        internal static object GetNodeClassType(object a, object b)
        {
            // Calls the static BaseDesignerNode.GetClassType with the node and a string key.
            return SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetClassType((SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a, (string)b);
        }

        internal static void SetNodePropertyValue(object a, object b, object c)
        {
            ((SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).SetPropertyValue((string)b, c);
        }

        internal static object GetExportToCsvProperty()
        {
            // Returns the shared ExportToCsvProperty instance, in the same way
            // GetImportFromCsvProperty returns its own property.
            return PropertyDefinitions.ExportToCsvProperty.Instance;
        }

        internal static object GetExportToCsvGeneratedObjectNameProperty()
        {
            return PropertyDefinitions.ExportToCsvGeneratedObjectNameProperty.Instance;
        }
    }
}
