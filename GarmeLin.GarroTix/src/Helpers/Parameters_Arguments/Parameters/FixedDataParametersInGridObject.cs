// Called by BaseReportObject's For Each over the related fixed data: the fixed data's
// parameters restricted to those the grid object receives, so the For Each is constrained by the values at hand.
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using LanviRa.Utils;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
	public class FixedDataParametersInGridObject : BaseParameters
	{
		private readonly GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters _fixedDataParameters;
		private readonly BaseParameters _gridObjectParameters;

		public FixedDataParametersInGridObject(GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters fixedDataParameters, BaseParameters gridObjectParameters)
		{
			_fixedDataParameters = fixedDataParameters;
			_gridObjectParameters = gridObjectParameters;
		}

		public override bool containParamenter(string paramenter) => _fixedDataParameters.containParamenter(paramenter) && _gridObjectParameters.containParamenter(paramenter);

		public override void DefineVariables(IDictionary<string, string> varDefinitions, KBModel model) => _fixedDataParameters.DefineVariables(varDefinitions, model);

		public override void DefineVariables(IList<VariableDefinition> varDefinition, KBModel model) => _fixedDataParameters.DefineVariables(varDefinition, model);

		public override void defineParametersConditionForWhere(IBaseCollection<string> conditions) => AddConditions(conditions, false);

		public override void defineParametersCondition(IBaseCollection<string> conditions) => AddConditions(conditions, true);

		public override IBaseCollection<IValue> getParametersList(bool onlyVariables, string prefix) => _fixedDataParameters.getParametersList(onlyVariables, prefix);

		private void AddConditions(IBaseCollection<string> conditions, bool addSemicolon)
		{
			foreach (var parameter in _fixedDataParameters.ParametersToCondition())
			{
				if (parameter.IsAttribute && _gridObjectParameters.containParamenter(parameter.GetName()))
					conditions.Add(parameter.GetParameterCondition1() + (addSemicolon ? ";" : string.Empty));
			}
		}
	}
}
