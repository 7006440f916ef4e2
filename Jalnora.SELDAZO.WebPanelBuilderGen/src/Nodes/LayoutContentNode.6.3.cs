/*
 * Supplies a layout content node's generated variables: an SDT-typed variable when the node is
 * based on an SDT, then one variable for each auxiliary variable of the referenced dynamic
 * layout's definition.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef( "InvisibleControlsSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.Generated, "{InternalName}_InvisibleControlsSection", true )]
	[VariableDef( "SDTVariable", VariableVisibilityType_Enum.Generated, "{InternalName}_SDT", true )]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ManagesChildrenSet  = true, CaptionProperties = "DynamicLayout")]
	[CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Because this is an iterator, nothing is resolved until the result is enumerated, and the
		/// SDT variable, when present, always comes before the layout's variables.
		/// </summary>
		IEnumerable<FormVariable> IDynamicVariablesGenerator.GetDynamicVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				Variable auxiliarVarDef = new Variable(varPart);
				auxiliarVarDef.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				// The name SDTVariable matches the VariableDef attribute on this class, which
				// links this variable to that generated definition.
				yield return new FormVariable(auxiliarVarDef, "SDTVariable");
			}

			// The direct cast requires the dynamic layout's designer root to be a layout
			// definition root; any other root type throws.
			LayoutDefinitionRootNode defRoot = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
			// Each variable is cloned against varPart and yielded under its own name.
			foreach (Variable v in defRoot.GetAuxiliarVariables())
				yield return new FormVariable(v.Clone(varPart), v.Name);
		}
	}
}
