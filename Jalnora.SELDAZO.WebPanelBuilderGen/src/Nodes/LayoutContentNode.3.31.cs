/*
 * Lazily produces the form variables a layout content node needs: first an SDT-typed variable when
 * the node is based on an SDT, then one entry for each auxiliary variable of the dynamic layout's
 * root node.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.UI.Framework.CommandSystem;
using Jalnora.SELDAZO.WebPanelBuilderGenUI;
using Jalnora.SELDAZO.ObjectDesigner.Commands.MenuHandlers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Specific;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Instance, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Instance, "{InternalName}_InvisibleControlsSection", true)]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Being an iterator, the body runs only when the result is enumerated, and it runs again
		/// on each new enumeration.
		/// </summary>
		public IEnumerable<FormVariable> GetEnumerator(VariablesPart varPart)
		{
			LayoutContentNode lc = this;
			// The SDT variable is produced only when BasedOnSDT is set; otherwise enumeration
			// starts with the auxiliary variables.
			if (lc.BasedOnSDT != null)
			{
				Variable specificCollection = new Variable(varPart);
				SDT sdt = lc.BasedOnSDT.GetKBObject(lc.FormDesignerPart.Model) as SDT;
				specificCollection.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				// "SDTVariable" matches the VariableDef attribute on this class, whose name
				// pattern is "{InternalName}_SDT".
				yield return new FormVariable(specificCollection, "SDTVariable");
			}

			// The explicit cast throws InvalidCastException if the layout's root element is not a
			// LayoutDefinitionRootNode.
			LayoutDefinitionRootNode dynLayout = (LayoutDefinitionRootNode)lc.DynamicLayout.GetKBObject(lc.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			// Each auxiliary variable is passed through Clone with varPart and keeps its own name
			// as the key.
			foreach (Variable auxVar in dynLayout.GetAuxiliarVariables())
				yield return new FormVariable(auxVar.Clone(varPart), auxVar.Name);
		}
	}
}
