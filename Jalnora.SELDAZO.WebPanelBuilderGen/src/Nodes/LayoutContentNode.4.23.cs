/*
 * Supplies the variables that a layout content node adds to a form's variables part. It first
 * yields an SDT-typed variable when BasedOnSDT is set, then the auxiliary variables declared by
 * the root node of the referenced dynamic layout. Because the method is an iterator, none of this
 * runs until the caller enumerates the result.
 */
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Variable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Visible, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		IEnumerable<FormVariable> IVariablesGenerator.GetFormVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				Variable var = new Variable(varPart);
				SDT sdt = this.BasedOnSDT.GetKBObject(base.FormDesignerPart.Model) as SDT;
				// Sets the new variable's custom type from the resolved SDT object.
				var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				// The key "SDTVariable" matches the VariableDef attribute declared on this class.
				yield return new FormVariable(var, "SDTVariable");
			}
			// The direct cast throws InvalidCastException if the layout's root element is of
			// another type.
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode) this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable auxiliarVariable in rootNode.GetAuxiliarVariables())
			{
				string varName = auxiliarVariable.Name;
				// Each auxiliary variable is cloned with varPart and keyed by its own name.
				yield return new FormVariable(auxiliarVariable.Clone(varPart), varName);
			}
		}
	}
}
