/*
 * Declares, through attributes, the controls, variables, events and subroutines a grid node adds
 * to a generated panel, each under a key with a name pattern built on {InternalName}. It also
 * produces the form variables the grid needs. GetFormVariables reads the grid type, the data
 * provider's output SDT and the layout. It yields new variables tagged with the VariableDef keys.
 * Being an iterator, it does this work only as the caller enumerates.
 */
using System.Collections.Generic;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The first argument of each attribute is the key code uses to refer to the member, such as
	// the FormVariable keys in GetFormVariables. Because every pattern includes {InternalName},
	// two grids on one panel get distinct names.
	[ControlDef("GridSummary", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.Load", false)]
	[ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}", false)]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserDefined, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserDefined, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[MethodDef("PrepareDataProvider", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserDefined, "'U_PrepareDataProvider({InternalName})'", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
	{
		// The order of yields follows the checks below. A data provider grid passes both of the
		// first two checks, so its SDT item and parameter variables come before LoadCount and
		// LoadRow.
		public virtual IEnumerable<FormVariable> GetFormVariables(VariablesPart varPart)
		{
			GridType_Enum gridType = GridType;
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = (KBModel)FormDesignerPart.Model;
				DataProvider dataProvider = (DataProvider)DataProvider.GetKBObject(model);
				// When OutputCollection is true, the variable takes the whole output SDT.
				// Otherwise it is typed on the SDT level named by the root's CollectionItemName.
				SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool flag = dataProvider.GetPropertyValue<bool>("OutputCollection");
				Variable variable4 = new Variable(varPart);
				if (flag)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(variable4, sdt);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(variable4, sdt, (string)sdt.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(variable4, "DataProviderSdtItem");
				// These parameter variables get empty descriptions and no key, unlike every other
				// variable yielded here.
				foreach (VariableDefinition current in GetDataProviderCustomizableParameterVariables())
				{
					Variable variable6 = (Variable)Variables.NewVariableWithEmptyDescription(varPart);
					current.ToVariable(variable6);
					yield return new FormVariable(variable6);
				}
			}
			// Both business component and data provider grids get a numeric LoadCount and a
			// boolean LoadRow.
			if (gridType == GridType_Enum.BusinessComponentGrid || gridType == GridType_Enum.DataProviderGrid)
			{
				Variable variable5 = new Variable(varPart);
				variable5.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable5, "LoadCount");
				Variable variable2 = new Variable(varPart);
				variable2.Type = eDBType.Boolean;
				yield return new FormVariable(variable2, "LoadRow");
			}
			// Typed on the grid's own SDT, read from the GridSDT reference, rather than on the
			// data provider's output.
			if (GridDefinesSDT())
			{
				Variable variable = new Variable(varPart);
				SDT gridSdt = GridSDT.GetKBObject((KBModel)FormDesignerPart.Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(variable, gridSdt);
				yield return new FormVariable(variable, "SDTVariable");
			}
			// ItemSelected is emitted only when the layout contains a selection variable.
			if (ContainsSelectionVariableInLayout())
			{
				Variable variable3 = new Variable(varPart);
				variable3.Type = eDBType.Boolean;
				yield return new FormVariable(variable3, "ItemSelected");
			}
		}
	}
}
