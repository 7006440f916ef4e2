/*
 * Gives the partial WebFormNode a set of internal static one-call helpers, and carries attributes
 * that list variable, control and method definitions with their visibility values. Each helper
 * passes its arguments unchanged to a single member of a designer node, KB reference, layout, SDT
 * structure, XML node or XPath type, and returns that member's result. Many results are widened to
 * object, so callers must cast them back before use. The helpers keep no state and none of them
 * calls another, so they can be called in any order. The parameter types form one path:
 * KBObjectReference gives an EntityKey, the key and a KBModel give a layout object, and a
 * LayoutObject gives its web form content.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.GXplorer.Common;
using LanviRa.Utils.Helpers;
using LanviRa.Resources;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list is metadata on the class. Strings such as
    // "K2BFilterValuesSDT_{InternalName}" keep the literal {InternalName} text as written; nothing
    // in this file substitutes it. The trailing booleans differ between entries, for example false
    // for Message and true for WizardMainSDT, so copy an entry's full argument list when adding
    // one.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
    [VariableDef("Guid")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("OutFile")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("Session")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Protected_Values_Collection, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Protected_Values_Collection, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Protected_Values_Collection, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Protected_Values_Collection, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Protected_Values_Collection, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Protected_Values_Collection, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Protected_Values_Collection, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Protected_Values_Collection, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Protected_Values_Collection, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        #region helpers

        // Resolves the display name of a KB reference by asking the reference itself, with the
        // given model as context. The model argument matters because the same reference can be
        // read against different models.
        internal static string GetReferenceName(KBObjectReference reference, KBModel model)
        {
            return reference.GetName(model);
        }

        // Returns the grid's page value unboxed as int, unlike most helpers here, so callers can
        // use it in arithmetic without a cast.
        internal static int GetGridPageValue(BaseGridNode grid)
        {
            return grid.GetPageValue();
        }

        // Forwards to the grid's own rows-per-page decision. Any rule about when rows per page are
        // emitted lives in BaseGridNode, not here.
        internal static bool ShouldGenerateRowsPerPage(BaseGridNode grid)
        {
            return grid.ShouldGenerateRowsPerPage();
        }

        // string.Concat treats null arguments as empty strings, so ("a", null, "b", "c") yields
        // "abc" rather than throwing. The four parts are joined in argument order with no
        // separator.
        internal static string ConcatStrings(string first, string second, string third, string fourth)
        {
            return string.Concat(first, second, third, fourth);
        }

        // Appends initialization code for a line separator directly into the caller's builder. The
        // builder is shared, so text lands after whatever the caller wrote before this call.
        internal static void AppendLineSeparatorInitialization(LineSeparatorNode lineSeparator, StringBuilder builder)
        {
            lineSeparator.AppendLineSeparatorInitializtionCode(builder);
        }

        // Returns the attributes node's BasedOnSDT value as object; the caller casts it to its
        // real type.
        internal static object GetBasedOnSDT(AttributesNode attributes)
        {
            return attributes.BasedOnSDT;
        }

        // Companion to GetBasedOnSDT, reading the level within the SDT instead of the SDT itself,
        // also widened to object.
        internal static object GetBasedOnSDTLevel(AttributesNode attributes)
        {
            return attributes.BasedOnSDTLevel;
        }

        // Asks the grid whether it defines its own SDT and returns the bool unchanged.
        internal static bool GridDefinesSDT(BaseGridNode grid)
        {
            return grid.GridDefinesSDT();
        }

        // Returns the grid's check-all choice as a bool, with the decision made entirely inside
        // BaseGridNode.
        internal static bool ShouldGenerateNewCheckAll(BaseGridNode grid)
        {
            return grid.ShouldGenerateNewCheckAll();
        }

        // Reads the PersistSelectedRows property directly rather than calling a method, so its
        // value reflects the grid's current setting at call time.
        internal static bool PersistsSelectedRows(BaseGridNode grid)
        {
            return grid.PersistSelectedRows;
        }

        // Writes into the shared builder the code the grid emits for refresh variables; the method
        // name ties this to grids without persistence, but this helper applies no check and always
        // forwards.
        internal static void UpdateGridRefreshVariablesWhenNoPersistence(BaseGridNode grid, StringBuilder builder)
        {
            grid.UpdateGridRefreshVariablesWhenNoPersistence(builder);
        }

        // Exposes a method definition attribute's InternalId as object, letting code read the
        // identifier without referencing MethodDefAttribute's property type.
        internal static object GetMethodInternalId(MethodDefAttribute methodDef)
        {
            return methodDef.InternalId;
        }

        // Lets the wizard node append its start code into the builder the caller is assembling, in
        // the caller's chosen position.
        internal static void AppendWizardStartCode(WizardMainNode wizard, StringBuilder builder)
        {
            wizard.AppendStartCode(builder);
        }

        // Runs the node's own element selection with the given path string and returns the result
        // as object; the path syntax is whatever BaseDesignerNode expects.
        internal static object SelectSingleElement(BaseDesignerNode node, string path)
        {
            return node.SelectSingleElement(path);
        }

        // Reads the SDTStructure part from an SDT object. Its result is widened to object, so
        // callers cast it before passing it to GetStructureRoot, which takes SDTStructurePart.
        internal static object GetSDTStructure(Jalnora.Genexus.Common.Objects.SDT sdt)
        {
            return sdt.SDTStructure;
        }

        // Second step of the SDT walk: returns the structure part's Root as object.
        internal static object GetStructureRoot(SDTStructurePart structure)
        {
            return structure.Root;
        }

        // Returns the Name of a leaf item in an SDT level, typed as object.
        internal static object GetLeafItemName(LeafItem<Jalnora.Genexus.Common.Parts.SDT.SDTLevelEntity> item)
        {
            return item.Name;
        }

        // Exposes a designer node's Model as object; the model is what GetReferenceName,
        // GetGlobalEventsQualifiedName and GetLayoutObject take as context.
        internal static object GetNodeModel(BaseDesignerNode node)
        {
            return node.Model;
        }

        // Delegates to GlobalEventsHelper to build the qualified global events name for the given
        // model.
        internal static object GetGlobalEventsQualifiedName(KBModel model)
        {
            return GlobalEventsHelper.GetGlobalEventsQualifiedName(model);
        }

        // Passes the generator, which may be this node since WebFormNode implements
        // IPopOverGenerator, to PopOverHelper to produce the pop-over activate component result.
        internal static object GeneratePopOverActivateComponent(IPopOverGenerator generator)
        {
            return PopOverHelper.GeneratePopOverActivateComponent(generator);
        }

        // Counterpart of GeneratePopOverActivateComponent that asks PopOverHelper for the clear
        // component result from the same kind of generator.
        internal static object GeneratePopOverClearComponent(IPopOverGenerator generator)
        {
            return PopOverHelper.GeneratePopOverClearComponent(generator);
        }

        // Appends a plain variable's modal-cancelled code into the builder.
        internal static void AppendVariableModalCancelledCode(VariableNode variable, StringBuilder builder)
        {
            variable.AppendModalCancelledCode(builder);
        }

        // Same as AppendVariableModalCancelledCode but typed for SDT variable nodes, so the call
        // binds to SDTVariableNode's own member.
        internal static void AppendSDTVariableModalCancelledCode(SDTVariableNode variable, StringBuilder builder)
        {
            variable.AppendModalCancelledCode(builder);
        }

        // Appends a plain variable's modal-confirmed code into the builder.
        internal static void AppendVariableModalConfirmedCode(VariableNode variable, StringBuilder builder)
        {
            variable.AppendModalConfirmedCode(builder);
        }

        // SDT-variable form of AppendVariableModalConfirmedCode.
        internal static void AppendSDTVariableModalConfirmedCode(SDTVariableNode variable, StringBuilder builder)
        {
            variable.AppendModalConfirmedCode(builder);
        }

        // Compares with KBObjectReference's == operator. Unless that type overloads it, this is
        // reference identity, so two distinct objects pointing at the same target would compare
        // unequal, while two nulls compare equal.
        internal static bool AreSameReference(KBObjectReference first, KBObjectReference second)
        {
            return first == second;
        }

        // Returns the resource string from Messages as is, with no formatting applied.
        internal static object GetLayoutObjectNotFoundMessage()
        {
            return Messages.PELRETECLayoutObjectNotFound;
        }

        // Reads the EntityKey of a reference; that key is the first argument GetLayoutObject
        // expects.
        internal static object GetReferenceEntityKey(KBObjectReference reference)
        {
            return reference.EntityKey;
        }

        // Looks the layout up through LayoutObjectCache by key and model.
        internal static object GetLayoutObject(EntityKey key, KBModel model)
        {
            return LayoutObjectCache.GetLayoutObject(key, model);
        }

        // Returns the layout's IsAbstractLayout flag unchanged.
        internal static bool IsAbstractLayout(LayoutObject layout)
        {
            return layout.IsAbstractLayout;
        }

        // Returns another Messages resource value without formatting.
        internal static object GetLayoutWithoutAbstractFormMessage()
        {
            return Messages.PELRETECLayoutObjectDoesNotContainAbstractForm;
        }

        // Returns the layout's WebFormContent as object; callers cast it to whatever type they
        // work with.
        internal static object GetWebFormContent(LayoutObject layout)
        {
            return layout.WebFormContent;
        }

        // XPathExpression.Compile throws XPathException on a malformed expression, so a bad string
        // fails here rather than at selection time. The compiled expression is returned as object.
        internal static object CompileXPath(string expression)
        {
            return XPathExpression.Compile(expression);
        }

        // Recovers the source text of a compiled expression; this is the string form
        // SelectSingleXmlNode and SelectXmlNodes take.
        internal static object GetXPathExpressionText(XPathExpression expression)
        {
            return expression.Expression;
        }

        // SelectSingleNode returns the first match in document order, or null when nothing
        // matches, so callers must handle a null result.
        internal static object SelectSingleXmlNode(XmlNode node, string xpath)
        {
            return node.SelectSingleNode(xpath);
        }

        // Returns a further Messages resource value without formatting.
        internal static object GetMissingGlobalGridTableMessage()
        {
            return Messages.PELRETECLayoutNotContainGlobalGridTable;
        }

        // Forwards to the class's static RemoveNode, keeping the parent-then-child argument order.
        internal static void RemoveXmlNode(XmlNode parent, XmlNode child)
        {
            RemoveNode(parent, child);
        }

        // Runs XmlNode.SelectNodes with the given XPath and returns the resulting node list as
        // object.
        internal static object SelectXmlNodes(XmlNode node, string xpath)
        {
            return node.SelectNodes(xpath);
        }

        // Returns the list's enumerator; as with any IEnumerator, MoveNext must be called before
        // Current is read.
        internal static object GetXmlNodesEnumerator(XmlNodeList nodes)
        {
            return nodes.GetEnumerator();
        }

        #endregion
    }
}
