/*
 * Builds the generated code for one changeable area of a layout: its event code, its variables and
 * its methods, driven by the layout definition node found as the first LayoutDefinitionRootNode
 * child of Root. Each generator method looks that definition node up again, reads event, variable
 * or action definitions from it, and passes them to UDOHelper or ActionsSupport together with this
 * node's Name or InternalName. LayoutSlotName selects the cases: HeaderRow0 skips mapped-source
 * events and the nested-layout toggle, the invisible-controls slot is hidden, and LeftPanel gains
 * the breadcrumb result variable. The variables produced also depend on where this node sits among
 * its ILayoutContent siblings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

/// <summary>
/// Represents the node associated with layout content defined in a layout (top menu, navigation menu, user profile, etc.)
/// When defining a layout, the user is able to specify that some contents within the layout
/// panel may change. These dynamic parts/areas will be represented by the node <see cref="LayoutContentNode"/>
/// in our UDM.
/// </summary>
[NodeDefinition("LayoutContent", false, "LayoutContent", CaptionProperties = "DynamicLayout",
    InternalNameVisible = false, ManagesChildrenSet = true)]
[ControlDef("InvisibleControlsSection", ControlType_Enum.HtmlPTableLayout,
    ControlVisibilityType_Enum.PatternDefined, "{InternalName}_InvisibleControlsSection", true)]
[MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.PublicService, "'ToggleContentView_{InternalName}'", true)]
[VariableDef("SDTVariable", VariableVisibilityType_Enum.PublicVariable, "{InternalName}_SDT", true)]
public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator,
IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator,
ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
{
    #region Already dynamic code

    /// <summary>
    /// Generates the dynamic methods for this node.
    /// </summary>
    /// <param name="dynamicMethodsGenerator"></param>
    void IDynamicMethodsGenerator.GenerateDynamicMethods(IDynamicMethodsGenerator dynamicMethodsGenerator)
    {
        {
            // The HeaderRow0 slot skips the mapped-source event blocks, but the SDT event step
            // below runs for every slot.
            if (LayoutSlotName != GXLayoutDynamicSlotNames.HeaderRow0)
                GenerateUserDefinedEvents();
            GenerateMethodsForSDT();
        }
    }

    private void GenerateMethodsForSDT()
    {
        {
            // Root must have a LayoutDefinitionRootNode child; if it has none, the next line
            // throws NullReferenceException, which nothing here catches.
            LayoutDefinitionRootNode layoutDefinitionNode = Root.FirstChildOfType<LayoutDefinitionRootNode>();
            LayoutDefinitionEventNode layoutDefinitionSDTGenerationEvent = layoutDefinitionNode.GetLayoutDefinitionEventNode(layoutDefinitionNode.SDTGenerationEventId);
            // Event code is copied only when the definition exists, is implemented and carries
            // user-defined code; otherwise the method adds nothing.
            if (layoutDefinitionSDTGenerationEvent != null && layoutDefinitionSDTGenerationEvent.Implemented && layoutDefinitionSDTGenerationEvent.HasUserDefined)
            {
                KBObject source = layoutDefinitionSDTGenerationEvent.GetUserDefinedEventSource();
                // Passes the Guid of the object holding the user-defined event, this node's Name,
                // the event header and the target name "SDT" to UDOHelper.SetEventCode.
                UDOHelper.SetEventCode(this.Model, source.Guid, this.Name, "Event ASSIGNING_LAYOUT_TO_CONTENT", "SDT");
            }
        }
    }

    private void GenerateUserDefinedEvents()
    {
        {
            LayoutDefinitionRootNode layoutDefinitionNode = Root.FirstChildOfType<LayoutDefinitionRootNode>();
            // The mapped value is parsed as a Guid below; null or empty means no transaction
            // source is mapped, and this whole block is skipped.
            string mappedSource = layoutDefinitionNode.GetMappedSource("TransactionEventSource", this);
            if (!string.IsNullOrEmpty(mappedSource))
            {
                KBObject source = null;
                try
                {
                    // A resolver result of null skips all three events without an error.
                    source = (KBObject)MappingResolver.GetSource(Model, new Guid(mappedSource));
                    if (source != null)
                    {
                        {
                            // Three definition events are checked one after another in a fixed
                            // order, each on its own, so any subset of them can be generated.
                            LayoutDefinitionEventNode layoutDefinitionEventIP_AfterSelect = layoutDefinitionNode.GetLayoutDefinitionEventNode(
                                layoutDefinitionNode.DynamicTransactionBasedContentGenerationEventId);
                            if (layoutDefinitionEventIP_AfterSelect != null && layoutDefinitionEventIP_AfterSelect.Implemented && layoutDefinitionEventIP_AfterSelect.HasUserDefined)
                            {
                                KBObject sourceEvent = layoutDefinitionEventIP_AfterSelect.GetUserDefinedEventSource();
                                // The Guid passed here is the one resolved from the mapping,
                                // paired with the 'IP_AfterSelect' header and the "EndEventWeb"
                                // target.
                                UDOHelper.SetEventCode(this.Model, source.Guid, this.Name, "Event 'IP_AfterSelect'", "EndEventWeb");
                            }

                            layoutDefinitionEventIP_AfterSelect = layoutDefinitionNode.GetLayoutDefinitionEventNode(
                                layoutDefinitionNode.ContentUpdatedEventId);
                            if (layoutDefinitionEventIP_AfterSelect != null && layoutDefinitionEventIP_AfterSelect.Implemented && layoutDefinitionEventIP_AfterSelect.HasUserDefined)
                            {
                                KBObject sourceEvent = layoutDefinitionEventIP_AfterSelect.GetUserDefinedEventSource();
                                UDOHelper.SetEventCode(this.Model, source.Guid, this.Name, "Event 'CONTENT_UPDATED'", "CONTENT_UPDATED");
                            }

                            layoutDefinitionEventIP_AfterSelect = layoutDefinitionNode.GetLayoutDefinitionEventNode(
                                layoutDefinitionNode.ContentSelectedEventId);
                            if (layoutDefinitionEventIP_AfterSelect != null && layoutDefinitionEventIP_AfterSelect.Implemented && layoutDefinitionEventIP_AfterSelect.HasUserDefined)
                            {
                                KBObject sourceEvent = layoutDefinitionEventIP_AfterSelect.GetUserDefinedEventSource();
                                UDOHelper.SetEventCode(this.Model, source.Guid, this.Name, "Event 'CONTENT_SELECTED'", "CONTENT_SELECTED");
                            }
                        }
                    }
                }
                catch (NullReferenceException)
                {
                    // Any NullReferenceException inside the try, including one from the event
                    // lookups or from GetUserDefinedEventSource, is reported as a missing source.
                    throw new GenexusBuilderException($"The source used to map events for the Layout Definition, was not found.");
                }
                catch (IndexOutOfRangeException)
                {
                    // An IndexOutOfRangeException from any call inside the try is reported as a
                    // source lacking the required parts.
                    throw new GenexusBuilderException(
                        $"The source used to map events for the Layout Definition, does not have the required parts.");
                }
            }
        }

        {
            // This second block runs after the first whichever way that one went, unless it threw.
            // It reads the "CustomGridLayoutEventSource" mapping, and for HeaderRow0 it uses null
            // so that nothing is generated.
            string mappedSource = LayoutSlotName == GXLayoutDynamicSlotNames.HeaderRow0
                ? null
                : Root.FirstChildOfType<LayoutDefinitionRootNode>().GetMappedSource("CustomGridLayoutEventSource", this);

            if (!string.IsNullOrEmpty(mappedSource))
            {
                try
                {
                    LayoutDefinitionRootNode layoutDefinitionNode = Root.FirstChildOfType<LayoutDefinitionRootNode>();
                    KBObject source = (KBObject)MappingResolver.GetSource(Model, new Guid(mappedSource));
                    if (source != null)
                    {
                        {
                            // This block uses the AFTER_SELECT header where the first block uses
                            // IP_AfterSelect. CONTENT_UPDATED and CONTENT_SELECTED repeat here, so
                            // when both mappings resolve, SetEventCode is called twice for each of
                            // these headers, with a different source Guid each time.
                            LayoutDefinitionEventNode layoutDefinitionEventIP_AfterSelect = layoutDefinitionNode.GetLayoutDefinitionEventNode(
                                layoutDefinitionNode.AfterSelectGridEventId);
                            if (layoutDefinitionEventIP_AfterSelect != null && layoutDefinitionEventIP_AfterSelect.Implemented && layoutDefinitionEventIP_AfterSelect.HasUserDefined)
                            {
                                KBObject sourceEvent = layoutDefinitionEventIP_AfterSelect.GetUserDefinedEventSource();
                                UDOHelper.SetEventCode(this.Model, source.Guid, this.Name, "Event 'AFTER_SELECT'", "EndEventWeb");
                            }

                            layoutDefinitionEventIP_AfterSelect = layoutDefinitionNode.GetLayoutDefinitionEventNode(
                                layoutDefinitionNode.ContentUpdatedEventId);
                            if (layoutDefinitionEventIP_AfterSelect != null && layoutDefinitionEventIP_AfterSelect.Implemented && layoutDefinitionEventIP_AfterSelect.HasUserDefined)
                            {
                                KBObject sourceEvent = layoutDefinitionEventIP_AfterSelect.GetUserDefinedEventSource();
                                UDOHelper.SetEventCode(this.Model, source.Guid, this.Name, "Event 'CONTENT_UPDATED'", "CONTENT_UPDATED");
                            }

                            layoutDefinitionEventIP_AfterSelect = layoutDefinitionNode.GetLayoutDefinitionEventNode(
                                layoutDefinitionNode.ContentSelectedEventId);
                            if (layoutDefinitionEventIP_AfterSelect != null && layoutDefinitionEventIP_AfterSelect.Implemented && layoutDefinitionEventIP_AfterSelect.HasUserDefined)
                            {
                                KBObject sourceEvent = layoutDefinitionEventIP_AfterSelect.GetUserDefinedEventSource();
                                UDOHelper.SetEventCode(this.Model, source.Guid, this.Name, "Event 'CONTENT_SELECTED'", "CONTENT_SELECTED");
                            }
                        }
                    }
                }
                catch (NullReferenceException)
                {
                    throw new GenexusBuilderException($"The source used to map events for the Layout Definition, was not found.");
                }
                catch (IndexOutOfRangeException)
                {
                    throw new GenexusBuilderException(
                        $"The source used to map events for the Layout Definition, does not have the required parts.");
                }
            }
        }
    }
    #endregion Already dynamic code

    /// <summary>
    /// Determines whether the node is visible or not
    /// </summary>
    public bool NodeIsVisible
    {
        get
        {
            // Only the invisible-controls slot reports false; every other slot, including an
            // unrecognised one, is visible.
            switch (this.LayoutSlotName)
            {
                case GXLayoutDynamicSlotNames.InvisibleControlsSectionSlot:
                    return false;
                default:
                    return true;
            }
        }
    }

    /// <summary>
    /// Generates a context method for this node (returns the corresponding control name)
    /// </summary>
    string IDynamicMethodsGenerator.GenerateContexMethods()
    {
        // An empty control name gives null, so no context method is produced for a slot that has
        // no control.
        string controlName = GetControlNameFromId(LayoutSlotName);
        if (controlName.Length > 0)
            return RuleGenerationHelper.GenerateGetControlNameWrapper(controlName);
        return null;
    }

    #region Already dynamic code
    /// <summary>
    /// Generates the variables for this node.
    /// </summary>
    /// <param name="variableGenerator"></param>
    void IVariablesGenerator.GenerateVariables(IVariablesGenerator variableGenerator)
    {
        // Adds the Helper variable of the first ILayoutContent sibling that is not this node, then
        // stops. With siblings [A, this, B] that is A; with [this, B] it is B. This node is
        // skipped without breaking the loop.
        foreach (ILayoutContent nodeSource in Parent.ChildNodes.OfType<ILayoutContent>())
        {
            if (nodeSource != this)
            {
                string variableHelper = GetVariableNameFromId($"{nodeSource.LayoutSlotName}.Helper");
                if (!String.IsNullOrEmpty(variableHelper))
                    earlyDependantVariables.Add($"Dependant.{variableHelper}");
                break;
            }
        }

        {
            {
                // Adds the Result variable of the first ILayoutContent sibling, but only when that
                // sibling is not this node. With [A, this] A's result is added; with [this, B] the
                // loop stops at once and nothing is added.
                foreach (ILayoutContent nodeSource in Parent.ChildNodes.OfType<ILayoutContent>())
                {
                    if (nodeSource == this)
                        break;

                    string variableResult = GetVariableNameFromId($"{nodeSource.LayoutSlotName}.Result");
                    if (!String.IsNullOrEmpty(variableResult))
                        variables.Add($"Normal.{variableResult}");
                    

                    break;
                }

                // The left panel also depends on the breadcrumb's Result variable, whatever its
                // position among its siblings.
                if (LayoutSlotName == GXLayoutDynamicSlotNames.LeftPanel)
                {
                    string variableResult = GetVariableNameFromId($"{GXLayoutDynamicSlotNames.Breadcrumb}.Result");
                    if (!String.IsNullOrEmpty(variableResult))
                        variables.Add($"Normal.{variableResult}");

                }
            }
        }
    }

    /// <summary>
    /// Generates the dynamic variables for this node.
    /// </summary>
    /// <param name="variableGenerator"></param>
    void IDynamicVariablesGenerator.GenerateDynamicVariables(IDynamicVariablesGenerator variableGenerator)
    {
        {
            GenerateSDTVariable();
        }
    }
    #endregion Already dynamic code
    /// <summary>
    /// Adds an SDT variable child only when the definition's SDT variable is assigned and its
    /// visibility clause evaluates to true; otherwise no child is created.
    /// </summary>
    private void GenerateSDTVariable()
    {
        {
            LayoutDefinitionRootNode layoutDefinitionNode = Root.FirstChildOfType<LayoutDefinitionRootNode>();
            LayoutDefinitionVariableNode layoutDefinitionSDTVariableNode = layoutDefinitionNode.GetLayoutDefinitionVariableNode(layoutDefinitionNode.SDTVariableId);
            if (layoutDefinitionSDTVariableNode != null && layoutDefinitionSDTVariableNode.Assigned)
            {
                if (UDOParseHelper.EvaluateVisibilityClause(layoutDefinitionSDTVariableNode.Visible))
                {
                    SDTVariableNode sdtVariable = (SDTVariableNode)UDOHelper.CreateEmptyNode(Model, NodeType.SDTVariable);
                    // The node is attached as a child before its properties are set.
                    AddNewChild(sdtVariable);
                    sdtVariable.BasedOn = new BasedOnReference(Model, layoutDefinitionSDTVariableNode.BasedOn.DataTypeReference);
                    // This re-evaluates the same clause that just returned true in the enclosing
                    // check.
                    sdtVariable.Visible =
                        UDOParseHelper.EvaluateVisibilityClause(layoutDefinitionSDTVariableNode.Visible);
                    sdtVariable.Field = layoutDefinitionSDTVariableNode.Field;
                    // The item id is "SDT" followed by the internal name, e.g. InternalName "Main"
                    // gives "SDTMain".
                    sdtVariable.ItemId = $"SDT{InternalName}";
                }
            }
        }
    }


    #region Already dynamic code
    /// <summary>
    /// Generates the methods for this node.
    /// </summary>
    /// <param name="methodsGenerator"></param>
    void IMethodsGenerator.GenerateMethods(IMethodsGenerator methodsGenerator)
    {
        // Only the nested-layout toggle depends on the slot; the two action-based blocks below run
        // for every slot.
        if (LayoutSlotName != GXLayoutDynamicSlotNames.HeaderRow0)
        {
            GenerateMethodForNestedLayouts();
        }
        {
            // Each action definition is optional, and a null result skips it. A non-null result
            // must be a LayoutDefinitionActionNode, or the cast throws InvalidCastException.
            LayoutDefinitionActionNode customGridLayoutActionDefinition =
                (LayoutDefinitionActionNode)GetActionDefinition(CustomGridUISupportMethods.DefaultAction);
            // The out string from GenerateMethodsFromNode is discarded.
            if (customGridLayoutActionDefinition != null)
                ActionsSupport.GenerateMethodsFromNode(Root, this, AncestorsGridContent, this, customGridLayoutActionDefinition, out string _);
        }

        {
            // The content-filters action is handled in the same way as the default action, after
            // it.
            LayoutDefinitionActionNode customGridLayoutActionDefinition =
                (LayoutDefinitionActionNode)GetActionDefinition(CustomGridUISupportMethods.SetContentFiltersAction);

            if (customGridLayoutActionDefinition != null)
                ActionsSupport.GenerateMethodsFromNode(Root, this, AncestorsGridContent, this, customGridLayoutActionDefinition, out string _);
        }
    }


    private void GenerateMethodForNestedLayouts()
    {
        // Searches the nearest sibling grid first, then Root, and takes the first
        // DynamicLayoutActionNode child whose slot differs from this node's. A missing sibling
        // grid yields null, which the Where skips.
        DynamicLayoutActionNode nestedLayout = (DynamicLayoutActionNode)AncestorsGridContent
            .Where(n => n != null)
            .SelectMany(n => n.ChildNodes.OfType<DynamicLayoutActionNode>())
            .FirstOrDefault(tv => tv.LayoutSlotName != this.LayoutSlotName);

        // With no such action, no toggle call is generated.
        if (nestedLayout != null)
            UDOHelper.GenerateMethodCallCode(this.CandidateInternalName, nestedLayout, "ToggleContentView");
    }

    /// <summary>
    /// A lazy sequence of exactly two items: the last BaseGridNode among the parent's children
    /// (null if there is none), then Root. Parent.ChildNodes is read again on each enumeration, and
    /// the null entry is passed unfiltered to ActionsSupport.
    /// </summary>
    private IEnumerable<BaseGridNode> AncestorsGridContent
    {
        get
        {
            yield return
                (BaseGridNode)Parent.ChildNodes.LastOrDefault(n => (object)n is BaseGridNode);
            yield return Root;
        }
    }

    #endregion Already dynamic code
    #region Variables methods
    /// <summary>
    /// The name is derived from LayoutSlotName alone by IGridExtensions.ViewSelectorVariableName.
    /// </summary>
    public string GetViewVariableName()
    {
        return IGridExtensions.ViewSelectorVariableName(LayoutSlotName);
    }
    #endregion Variables methods

    #region Properties who must not be generated
    /// <summary>
    /// Both private properties always return null.
    /// </summary>
    MethodDefAttribute InitializeShowInfo => null;
    MethodDefAttribute GetShowInfoUDP => null;
    #endregion Properties who must not be generated
}
