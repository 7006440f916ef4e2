/*
 * Turns the parameters of the grid's data provider into variable definitions, and derives a second
 * set of filter variables from them. GetDataProviderParameterVariables builds one definition per
 * parameter that NotPredefinedParameters returns, and GetDataProviderFilterVariables clones each
 * of those under a name resolved from a "DP_Filter_" id. Both methods are lazy iterators, so every
 * enumeration rebuilds fresh definitions from the current Model.
 */
using System;
using System.Collections.Generic;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Help = Jalnora.SELDAZO.Common.Help;

using LanviRa.Utils;
using Utils = LanviRa.Utils.Utils;


using Jalnora.Architecture.Language.Parser;
using System.CodeDom;
using Jalnora.Udm.Utils.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{	
	// Each attribute pairs a name template containing {InternalName} with an Id, so the generated
	// names are per grid node while the Id stays fixed for lookups.
	[VariableDef(VariableVisibilityType_Enum.Public, "{InternalName}_SDT", IsSdtVariable = true, Id = "SDTVariable")]
	[VariableDef(VariableVisibilityType_Enum.Public,"LoadRow_{InternalName}", Id = "LoadRow", IsSdtVariable = true)]
	[VariableDef(VariableVisibilityType_Enum.Public, "LoadCount_{InternalName}", Id = "LoadCount", IsSdtVariable = true)]
	[VariableDef(VariableVisibilityType_Enum.Public, "ItemSelected_{InternalName}", Id = "ItemSelected", IsSdtVariable = true)]
	[VariableDef(VariableVisibilityType_Enum.Public, "DP_SDT_ITEM_{InternalName}", Id = "DataProviderSdtItem", IsSdtVariable=true)]
	
	
	[MethodDef(MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "{InternalName}.Load", Id = "Load")]
	[MethodDef(MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateSubroutine, "'U_LoadRowVars{InternalName}'", Id = "SubLoadRowVars")]
	[MethodDef(MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateSubroutine, "'U_PrepareDataProvider({InternalName})'", Id = "PrepareDataProvider", BlockOutput = true)]
	[MethodDef(MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateSubroutine, "'U_GridDefaultAction{InternalName}'", Id = "UserDefaultAction")]
	[MethodDef(MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'", Id = "DefaultAction")]
	[ControlDef(ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "{InternalName}", Id = "Grid")]
	[ControlDef(ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridSummary_{InternalName}", Id = "GridSummary")]
	[ControlDef(ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridFilter_{InternalName}", Id = "GridFilter")]
	
	public abstract partial class BaseGridNode : BaseDesignerNode,
		IMethodsGenerator,
		IVariablesGenerator,
		IDynamicVariablesGenerator,
		ISDLayoutGenerator,
		INodeIsVisibleProperty
	{
		// Nothing runs until enumeration, and every pass re-reads the data provider parameters.
		private IEnumerable<VariableDefinition> GetDataProviderFilterVariables()
		{
			foreach (VariableDefinition varDef in GetDataProviderParameterVariables())
			{
				// The id is "DP_Filter_" plus the parameter's NameNoAmp, so a parameter whose
				// NameNoAmp is CustomerId is resolved through
				// GetVariableNameFromId("DP_Filter_CustomerId").
				yield return (VariableDefinition)varDef.Clone(GetVariableNameFromId("DP_Filter_" + varDef.NameNoAmp));
			}
		}

		// The type source is chosen in order: the attribute itself for attribute parameters, then
		// the variable's based-on attribute, then its based-on domain, and only otherwise the
		// variable's raw type.
		private IEnumerable<VariableDefinition> GetDataProviderParameterVariables()
		{
			foreach (Parameter parameter in Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders.NotPredefinedParameters(DataProvider.GetKBObject(Model) as DataProvider))
			{
				VariableDefinition varDef;
				string name = (string)parameter.Name;

				if (parameter.IsAttribute)
					varDef = new VariableDefinition(name, parameter.Object as Jalnora.Genexus.Common.Objects.Attribute);
				else
				{
					Variable parameterVar = (Variable)parameter.Object;

					if (parameterVar.AttributeBasedOn != null)
						varDef = new VariableDefinition(name, parameterVar.AttributeBasedOn);
					else if (parameterVar.DomainBasedOn != null)
						varDef = new VariableDefinition(name, (Domain)parameterVar.DomainBasedOn);
					else
					{
						// With neither an attribute nor a domain behind the variable, the
						// definition starts untyped and takes the variable's Type as its DbType.
						varDef = new VariableDefinition(name);
						varDef.DbType = parameterVar.Type;
					}
				}

				// This is set after every branch, so each kind of parameter carries its collection
				// flag into the definition.
				varDef.IsCollection = parameter.Object.IsCollection;
				
				yield return varDef;
			}
		}
	}
}
