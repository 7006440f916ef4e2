/*
 * Supplies part of a layout-content designer node: the child node types it accepts and the form
 * variables it generates. GetFormVariables is an iterator, so its body runs only as the caller
 * enumerates it. It first yields an SDT-typed variable when the node is based on an SDT, then
 * copies of the auxiliary variables declared by the referenced dynamic layout.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Always, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Always, "{InternalName}_SDT", true)]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
        INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        /// <summary>
        /// Only LayoutVariableNode is offered as a child type, so the sequence has exactly one
        /// entry.
        /// </summary>
        internal static IEnumerable<Type> GetChildNodeTypes()
        {
            yield return typeof(LayoutVariableNode);
        }

        private IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetFormVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            if (BasedOnSDT != null)
            {
                // The variable is created in the caller's variables part and typed as the SDT. It
                // is paired with "SDTVariable", the name used in the class's VariableDef
                // attribute.
                Jalnora.Genexus.Common.Variable sdtVariable = new Jalnora.Genexus.Common.Variable(varPart);
                Jalnora.Genexus.Common.Objects.SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(sdtVariable, "SDTVariable");
            }

            // The direct cast throws InvalidCastException if the layout's root element is another
            // node type.
            LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            foreach (Jalnora.Genexus.Common.Variable auxiliarVariable in layoutRoot.GetAuxiliarVariables())
            {
                // Each auxiliary variable is cloned into varPart and keyed by its own name rather
                // than by a VariableDef name.
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(auxiliarVariable.Clone(varPart), auxiliarVariable.Name);
            }
        }
    }
}
