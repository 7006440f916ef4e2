/*
 * Contributes form variables for the layout content node from its SDT and its dynamic layout.
 * GenerateAuxiliarVariables is an iterator, so nothing is read or created until a caller
 * enumerates it. It yields an SDT-typed variable first, when the node has BasedOnSDT set, then
 * copies of the dynamic layout's auxiliary variables.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.EventBus;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converter;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        CaptionProperties = "DynamicLayout",
        ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType.PROTECTED, "{InternalName}_SDT", true)]
    [ControlDef("InvisibleControlsSection", ControlType.DivControl, ControlVisibilityType.PRIVATE, "{InternalName}_InvisibleControlsSection", true)]
    partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
        INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        #region IGetCommands Members

        void IGetCommands.GetCommands(ICommandSetBuilder commandBuilder)
        {
            commandBuilder.AddCommands(commandBuilder.NewCommandSet("Tools")); //Without any command, the parent's commands are merged.
        }
        #endregion

        private IEnumerable<FormVariable> GenerateAuxiliarVariables(VariablesPart varPart)
        {
            LayoutContentNode lcNode = this;

            if (lcNode.BasedOnSDT != null)
            {
                // The variable is created against the target VariablesPart and is then given the
                // SDT's custom type.
                Variable v = new Variable(varPart);

                SDT def = lcNode.BasedOnSDT.GetKBObject(lcNode.FormDesignerPart.Model) as SDT;
                v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(def, eDBType.UNDEFINED));
                // The key "SDTVariable" matches the VariableDef attribute on this class, which
                // names the variable "{InternalName}_SDT".
                yield return new FormVariable(v, "SDTVariable");
            }

            // The dynamic layout's FormDesignerPart root must be a LayoutDefinitionRootNode, or
            // this cast throws during enumeration.
            LayoutDefinitionRootNode defNode = (LayoutDefinitionRootNode)lcNode.DynamicLayout.GetKBObject(lcNode.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

            foreach (Variable auxVar in defNode.GetAuxiliarVariables())
            {
                // Each auxiliary variable is cloned into varPart so the layout's own variable
                // stays untouched, and its existing name is kept as the key.
                yield return new FormVariable(auxVar.Clone(varPart), auxVar.Name);
            }
        }
    }
}
