/*
 * Supplies the extra form variables for this layout content node. It declares that layout variable
 * nodes can be generated, then builds variables in two steps: one typed on the optional base SDT,
 * then one for each auxiliary variable of the dynamic layout object's designer root.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.DataView, ControlVisibilityType_Enum.Load, "{InternalName}_InvisibleControlsSection", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		IEnumerable<Type> IVariablesGenerator.VariablesCanBeGenerated
		{
			get
			{
				yield return typeof(LayoutVariableNode);
			}
		}

		IEnumerable<FormVariable> IVariablesGenerator.GetAdditionalVariables(VariablesPart varPart)
		{
			// The SDT variable is added only when BasedOnSDT is set, keyed "SDTVariable" to match
			// the VariableDef on the class.
			if (this.BasedOnSDT != null)
			{
				Variable v = new Variable(varPart);
				// The `as` cast gives null if the referenced object is not an SDT.
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(v, "SDTVariable");
			}

			// DynamicLayout is used without a null check, and the cast needs the layout's designer
			// root to be a LayoutDefinitionRootNode.
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable aux in layout.GetAuxiliarVariables())
			{
				// Each auxiliary variable is cloned against varPart and keyed by its own name.
				yield return new FormVariable(aux.Clone(varPart), aux.Name);
			}
		}
	}
}
