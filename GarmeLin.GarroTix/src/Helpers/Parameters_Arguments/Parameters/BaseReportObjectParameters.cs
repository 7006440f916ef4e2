// Called by ReportObject and BaseReportObject; it matches BaseReportObjectArguments, whose
// argument list it receives: a report-like procedure takes the parameters of its grid object, then the filter values
// (multiple-value filters as their JSON variable), then &OrderedBy when the user chooses the order.
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using LanviRa.Utils;
using ValueDataType = GarmeLin.SELDAZO.Common.Helpers.Arg_Par.ValueDataType;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
	public class BaseReportObjectParameters : BaseParameters
	{
		private readonly FilterElement _filterElement;
		private readonly OrdersElement _ordersElement;

		public BaseReportObjectParameters(BaseParameters gridObjectParameters, FilterElement filterElement, OrdersElement ordersElement)
		{
			GridObjectParameters = gridObjectParameters;
			_filterElement = filterElement;
			_ordersElement = ordersElement;
		}

		public BaseParameters GridObjectParameters { get; }

		public override IBaseCollection<string> Attributes => GridObjectParameters.Attributes;

		public override bool containParamenter(string paramenter) => GridObjectParameters.containParamenter(paramenter);

		public override void DefineVariables(IDictionary<string, string> varDefinitions, KBModel model) => GridObjectParameters.DefineVariables(varDefinitions, model);

		public override void DefineVariables(IList<VariableDefinition> varDefinition, KBModel model) => GridObjectParameters.DefineVariables(varDefinition, model);

		public override void defineParametersConditionForWhere(IBaseCollection<string> conditions) => GridObjectParameters.defineParametersConditionForWhere(conditions);

		public override void defineParametersCondition(IBaseCollection<string> conditions) => GridObjectParameters.defineParametersCondition(conditions);

		public override IBaseCollection<IValue> getParametersList(bool onlyVariables, string prefix)
		{
			IBaseCollection<IValue> result = GridObjectParameters.getParametersList(onlyVariables, prefix);
			var names = new BaseCollection<string>();
			_filterElement?.AddFilterRelatedParameters(string.Empty, names, true);
			if (_ordersElement != null && _ordersElement.NeedsChoice)
				names.Add("&OrderedBy");
			foreach (string name in names)
			{
				var value = new ValueDataType();
				value.SetValue(prefix + name.Trim());
				result.Add(value);
			}
			return result;
		}
	}
}
