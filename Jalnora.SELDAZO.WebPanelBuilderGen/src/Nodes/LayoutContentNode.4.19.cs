/*
 * Builds the form variables a layout content node contributes to a web panel, plus helpers for
 * slot placement and allowed child types. GenerateVariablesEnumerable yields lazily: first an
 * optional variable typed by the node's SDT, then copies of the auxiliary variables declared by
 * the layout definition that DynamicLayout points to. Both lookups resolve knowledge base objects
 * through the model of the node's FormDesignerPart.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Verification;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ImportExport.Art3.Element;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System;
using Jalnora.SELDAZO.WebPanelBuilderGen.Definitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("InvisibleControlsSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Web, "{InternalName}_InvisibleControlsSection", true)]
    internal partial class LayoutContentNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ILayoutContent, Jalnora.SELDAZO.ObjectDesigner.Interop.ICanDeleteChildNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, IContentPageProperties
    {

        /// <summary>
        /// True when the variable has no slot name or its slot is not among slotsInWebForm; for
        /// example, slot "Header" checked against {"Body"} gives true. Contains re-enumerates
        /// slotsInWebForm on each call.
        /// </summary>
        private bool IsSlotOutsideWebForm(LayoutVariableNode lv, IEnumerable<string> slotsInWebForm)
        {
            return (string.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName));
        }
        private string GetVariableSlot(LayoutVariableNode lv)
        {
            // A variable with no attribute yields null instead of failing on the name lookup.
            if (lv.Attribute == null) return null;
            // The name is resolved against the same model the designer part uses, so it matches
            // names in that knowledge base.
            string attName = lv.Attribute.GetName(FormDesignerPart.Model);
        
            return attName;
        }

        /// <summary>
        /// Yields exactly one type, so LayoutVariableNode is the only child type this list permits.
        /// </summary>
        private IEnumerable<System.Type> TypesAllowed()
        {
            yield return typeof(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutVariableNode);
        }

        public IEnumerable<FormVariable> GenerateVariablesEnumerable(VariablesPart varPart)
        {
            LayoutContentNode lnode = this;
            Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode layoutDefNode;
            // The SDT-typed variable exists only when BasedOnSDT is set.
            if (lnode.BasedOnSDT != null)
            {
                // The "as" cast leaves sdt null when the resolved object is not an SDT.
                Jalnora.Genexus.Common.Objects.SDT sdt = lnode.BasedOnSDT.GetKBObject(lnode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

                Jalnora.Genexus.Common.Variable sdtVariable = new Jalnora.Genexus.Common.Variable(varPart);
                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                // "SDTVariable" is the key declared by this class's VariableDef attribute, whose
                // name pattern is "{InternalName}_SDT".
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }
            // This step always runs, so DynamicLayout must be set and must resolve to an object
            // whose FormDesignerPart root is a LayoutDefinitionRootNode; otherwise the cast or
            // lookup throws.
            layoutDefNode = (LayoutDefinitionRootNode) lnode.DynamicLayout.GetKBObject(lnode.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            foreach (Jalnora.Genexus.Common.Variable auxVariable in layoutDefNode.GetAuxiliarVariables()) {
                // Each auxiliary variable is cloned into varPart, and its own name is kept as the
                // definition key.
                yield return new FormVariable(auxVariable.Clone(varPart), auxVariable.Name);
            }
        }
    }
}
