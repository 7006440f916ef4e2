/*
 * Supplies the variables that a layout content node adds at runtime to a panel's variables part.
 * When the node is based on an SDT, it first yields one variable typed by that SDT, under the
 * "SDTVariable" key that the class's VariableDef attribute declares. It then yields a copy of each
 * auxiliary variable from the root of the dynamic layout's form designer part.
 */
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Structure.Collections.Specialized;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Code;
using Jalnora.SELDAZO.ObjectDesigner.Code.CodeElementMap.Elements;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PanelNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Serialization;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Project;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.TypeDescriptor;
using System.Collections.Generic;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Code.CodeElementMap;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "DynamicLayout",
		ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.NoVisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.NoVisible, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator,
		IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty,
		IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Nothing here runs until the caller enumerates the result, so the model lookups happen on
		/// each enumeration.
		/// </summary>
		public IEnumerable<FormVariable> GetDynamicVariables(VariablesPart varPart)
		{
			if (BasedOnSDT != null)
			{
				Variable sdtVariable = new Variable(varPart);
				SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				// The SDT is looked up through the designer part's model and set as the variable's
				// custom type with the GX_SDT database type.
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}

			// The cast requires the dynamic layout's form designer root to be a layout definition
			// root; any other root type throws.
			LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model)
				.Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable var in layoutDefinition.GetAuxiliarVariables())
			{
				// Each auxiliary variable is cloned into varPart and keyed by its own name.
				yield return new FormVariable(var.Clone(varPart), var.Name);
			}
		}
	}
}
