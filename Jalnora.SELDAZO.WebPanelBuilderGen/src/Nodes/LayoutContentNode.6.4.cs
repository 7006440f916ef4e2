/*
 * Builds the design-time variables for a layout-content node and picks which of its child layout
 * variables still need placing on the web form. Dynamic variables come from an optional SDT
 * binding plus copies of the auxiliary variables of the referenced dynamic layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.HiddenField, ControlVisibilityType_Enum.InvisibleControl, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.VariableUsedInBusinessLogic, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IContentPageProperties, ILayoutContent, INodeIsVisibleProperty, ICanDeleteChildNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		/// <summary>
		/// Lazy iterator: nothing runs until enumerated, and the SDT variable, when present, always
		/// comes before the auxiliary ones.
		/// </summary>
		private IEnumerable<FormVariable> GetDynamicVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				Variable variable = new Variable(varPart);
				// The "as" cast gives null when the referenced object is not an SDT.
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				// The key "SDTVariable" matches the VariableDef attribute on this class.
				yield return new FormVariable(variable, "SDTVariable"); 
			}

			// This runs even without an SDT binding, and the hard cast throws InvalidCastException
			// if the layout's root element is another node type.
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			foreach (Variable auxVariable in layoutRoot.GetAuxiliarVariables())  
			{
				// Cloned against varPart, and keyed by the source variable's own name.
				Variable auxConv = (Variable)auxVariable.Clone(varPart);
				yield return new FormVariable(auxConv, auxVariable.Name); 
			}
		}

		IEnumerable<Type> INodeIsVisibleProperty.GetPropertiesToView()
		{ 
			yield return typeof(LayoutVariableNode);
		}

		IEnumerable<LayoutVariableNode> GetLayoutContentVariables(IEnumerable<string> slotsInWebForm)
		{
			// A child stays when it has no slot name or its slot is not in the web form; with
			// slots {"A"}, children in "A", "B" and "" leave "B" and "".
			return this.Children.GetNodesByType<LayoutVariableNode>()
				.Where(lv => string.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName));
		}

		private IEnumerable<string> GetLayoutContentTitles(IEnumerable<string> slotsInWebForm)
		{
			// Same filter as GetLayoutContentVariables, so titles line up one-to-one with those
			// nodes.
			return this.Children.GetNodesByType<LayoutVariableNode>()
				.Where(lv => string.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName))
				.Select(lv =>
				{
					object web = lv.Attribute;
					// Yields null rather than skipping, so the alignment holds.
					if (web == null)
					{
						return null;
					} 

					return (string) ((KBObjectReference) web).GetName(this.FormDesignerPart.Model);
				});
		}
	}
}
