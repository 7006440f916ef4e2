/*
 * Supplies the generated web panel with variables, methods and designer commands for the layout
 * variables and layout definition actions under this content node. IsVariableUsed is the shared
 * filter: a layout variable bound to an attribute or sourced from an existing variable is left
 * alone, while each other one gets its own generated variable, named from its id with "Variable",
 * plus initialization code where the generator asks for it. GetVariables returns those
 * definitions, and GetDynamicMethods hands the initializers to load and start events. GetMethods
 * builds per-slot methods for layout actions and then repeats the same initializers.
 */
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        /// <summary>
        /// Yields one type, the layout variable node class.
        /// </summary>
        public static IEnumerable<Type> LayoutVariableNode
        {
            get
            {
                yield return typeof(LayoutVariableNode);
            }
        }

        /// <summary>
        /// True when the layout variable is bound to an attribute or its source is an existing
        /// variable. Such variables need no generated backing variable or initializer, so
        /// ManagedVariables, ManagedMethods and GetMethods all skip them. A variable with no
        /// attribute falls through to the source check.
        /// </summary>
        protected bool IsVariableUsed(LayoutVariableNode lv)
        {
            if (lv.Attribute?.EntityKey?.Type == ObjClass.Attribute)
                return true;

            return lv.Source == DynamicLayoutVariableSourceEnum.Variable;
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Change-layout is withheld when the parent is a grid node, while open-layout is
            // offered in every case.
            if (!(this.Parent is BaseGridNode))
            {
                yield return new CommandChangeLayout();
            }
            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// One definition per layout variable that IsVariableUsed rejects. For example, a layout
        /// with three variables, one of them attribute-bound, yields two definitions. The sequence
        /// is lazy and is re-evaluated on each enumeration.
        /// </summary>
        private IEnumerable<VariableDefinition> ManagedVariables
        {
            get
            {
                foreach (LayoutVariableNode var in this.GetLayoutVariables())
                {
                    if (!IsVariableUsed(var))
                    {
                        yield return VariableArrayGenerator.CreateVariableDef(var, var.GetVariableNameFromId("Variable"));
                    }
                }
            }
        }



        public IEnumerable<VariableDefinition> GetVariables(GenerationLanguage language)
        {
            return ManagedVariables;
        }

        /// <summary>
        /// Uses the same filter and the same "Variable" id name as ManagedVariables, so each
        /// initializer refers to a variable that ManagedVariables declares.
        /// </summary>
        private IEnumerable<MethodDefinition> ManagedMethods
        {
            get
            {
                foreach (LayoutVariableNode var in this.GetLayoutVariables())
                {
                    if (!IsVariableUsed(var))
                    {
                        string name = VariableArrayGenerator.GetArrayVariableName(var, var.GetVariableNameFromId("Variable"));
                        MethodDefinition method = null;
                        // Initialization code is built only when the generator reports that this
                        // variable needs it.
                        if (VariableArrayGenerator.NeedsInitialization(var))
                        {
                            method = VariableArrayGenerator.InitializeVariable(var, name);
                        }
                        yield return method;
                    }
                }
            }
        }

        public IEnumerable<MethodDefinition> GetDynamicMethods(GenerationLanguage language, string methodName, MethodType_Enum? methodType)
        {
            // Initializers go only into Load, Start and any method whose name contains LoadEvent.
            // Every other method gets an empty list.
            if (methodName == "Load" || methodName == "Start" || methodName.Contains("LoadEvent"))
            {
                return ManagedMethods;
            }
            return new List<MethodDefinition>();
        }

        public IEnumerable<MethodDefinition> GetMethods(GenerationLanguage language)
        {
            // An action of the layout definition is processed only when this node has a child
            // template for its slot and that child's internal name equals the action's. Otherwise
            // the action is skipped.
            foreach (LayoutNodes.LayoutDefinitionActionNode action in GetLayout().GetDefinitionActions())
            {
                LayoutActionTemplateDefinition actionDefinition = (this as IDynamicLayoutContentNode).GetChildByLayoutSlotName(action.InternalName);
                if (actionDefinition != null)
                {
                    if (action.InternalName != actionDefinition.InternalName)
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }
                // The targets are the dynamic actions in the same slot, leaving out the template
                // child itself, which is matched by internal name or by Name. The next line also
                // adds this node when it is itself a DynamicLayoutActionNode, because OfType drops
                // it otherwise.
                IEnumerable<DynamicLayoutActionNode> actions = this.GetLayoutActions().Where((v) => (v.LayoutSlotName == action.LayoutSlotName) && (v.InternalName != actionDefinition.InternalName && v.InternalName != actionDefinition.Name));
                actions = actions.Concat(new[] { this }.OfType<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>().OfType<DynamicLayoutActionNode>().Where((v) => (v.LayoutSlotName == action.LayoutSlotName) && (v.InternalName != actionDefinition.InternalName && v.InternalName != actionDefinition.Name)));

                // Only variable and textblock members produce methods, and other member kinds are
                // ignored.
                foreach (LayoutDefinitionNode.Member member in action.Members)
                {
                    if (member is LayoutNodes.LayoutDefinitionVariableNode)
                    {
                        LayoutNodes.LayoutDefinitionVariableNode var = member as LayoutNodes.LayoutDefinitionVariableNode;
                        foreach (DynamicLayoutActionNode myAction in actions)
                        {
                            LayoutVariableNode lv = myAction.GetChildByLayoutSlotName(var.LayoutSlotName);
                            // Target actions that leave this slot empty get no method.
                            if (lv == null)
                            {
                                continue;
                            }
                            // Variables bound to an attribute or to an existing variable are
                            // handled elsewhere and need no method here.
                            if (IsVariableUsed(lv))
                            {
                                continue;
                            }

                            string varSataName = lv.GetVariableNameFromId("Variable");
                            if (!string.IsNullOrEmpty(varSataName))
                            {
                                // One method per target action and variable member, so two actions
                                // in the slot with one variable member give two methods.
                                yield return VariableArrayGenerator.AddMethodFromBC(var, varSataName);
                            }

                        }
                    }
                    else if (member is LayoutNodes.LayoutDefinitionTextblockNode)
                    {
                        LayoutNodes.LayoutDefinitionTextblockNode txt = member as LayoutNodes.LayoutDefinitionTextblockNode;
                        foreach (DynamicLayoutActionNode myAction in actions)
                        {

                            TextBlockNode textBlock = myAction.GetChildByLayoutSlotName(txt.LayoutSlotName);
                            if (textBlock == null)
                            {
                                continue;
                            }

                            // Textblocks are not run through IsVariableUsed, so any textblock with
                            // a non-empty variable name gets a method.
                            string varSataName = textBlock.GetVariableNameFromId("Variable");
                            if (!string.IsNullOrEmpty(varSataName))
                            {
                                yield return TextpartializerDesignTime.AddMethodFromBC(txt, varSataName);
                            }

                        }
                    }
                }
            }

            // The initializers that GetDynamicMethods offers to load events are appended here as
            // well.
            foreach (MethodDefinition method in ManagedMethods)
            {
                yield return method;
            }
        }

    }
}
