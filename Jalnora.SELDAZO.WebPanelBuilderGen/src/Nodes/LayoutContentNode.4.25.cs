/*
 * Supplies this layout-content designer node's command list and the extra form variables it
 * contributes. When the node is based on an SDT, an SDT-typed variable comes first, followed by
 * clones of the auxiliary variables declared by the root of the referenced dynamic layout's form
 * designer part.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;
using Artech.Architecture.UI.Framework.Services;
using Artech.GXplorer.Common;
using Artech.Architecture.Common.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible=false, CaptionProperties="DynamicLayout", ManagesChildrenSet=true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Form, ControlVisibilityType_Enum.Public, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Public,"{InternalName}_SDT", true)]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
		INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		public IEnumerable<Type> Commands
		{
			get
			{
				yield return typeof(EditLayoutCommand);
				yield return typeof(CommandSeparator);
				yield return CommandCatalog.DeleteSelectedObjectCommand;
			}
		}
		/// <summary>
		/// This is a lazy iterator, so nothing is resolved until enumeration. The SDT variable is
		/// tagged "SDTVariable", matching the VariableDef attribute declared on the class.
		/// </summary>
		public IEnumerable<FormVariable> GetExtraVariables(VariablesPart varPart)
		{
			if (BasedOnSDT != null)
			{
				Variable v = new Variable(varPart);
				SDT sdt = BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(v, "SDTVariable");
			}
			// DynamicLayout is used without a null check, unlike BasedOnSDT. The cast throws
			// InvalidCastException if the layout's root element is not a LayoutDefinitionRootNode.
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			// Each auxiliary variable is cloned into varPart and tagged with its own name.
			foreach (Variable variable in layout.GetAuxiliarVariables())
				yield return new FormVariable(variable.Clone(varPart), variable.Name);
		}
	}
}
