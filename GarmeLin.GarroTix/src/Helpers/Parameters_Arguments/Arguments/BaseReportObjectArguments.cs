/*
 * Builds a report object's argument list in a fixed order: the work-with parameters, then the
 * filter's arguments, then &OrderedBy when the orders element needs a choice. A null filter or
 * orders element adds nothing for its part.
 */
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments
{
	public class BaseReportObjectArguments : Jalnora.SELDAZO.Common.Arguments
	{
		public BaseReportObjectArguments(BaseParameters workWithParameters, FilterElement _filterElement, OrdersElement _ordersElement)
		{
			_arguments.AddRange(workWithParameters.getParametersList(false, ""));
			AddFilterRelatedArguments(_filterElement);
			AddOrderRelatedArguments(_ordersElement);
		}
		private void AddOrderRelatedArguments(OrdersElement _ordersElement)
		{
			if (_ordersElement != null && _ordersElement.NeedsChoice)
			{
				ArgumentElement argumentElement = new ArgumentElement();
				argumentElement.Value = "&OrderedBy";
				_arguments.Add(argumentElement);
			}
		}
		/// <summary>
		/// Wraps each string in an ArgumentElement and keeps the input order. An empty input gives
		/// an empty collection.
		/// </summary>
		public static IBaseCollection<IValue> ConvertToArgumentList(IBaseCollection<string> input)
		{
			BaseCollection<IValue> baseCollection = new BaseCollection<IValue>();
			foreach (string current in input)
			{
				ArgumentElement argumentElement = new ArgumentElement();
				argumentElement.Value = current;
				baseCollection.Add(argumentElement);
			}
			return baseCollection;
		}
		private void AddFilterRelatedArguments(FilterElement _filterElement)
		{
			if (_filterElement != null)
			{
				BaseCollection<string> baseCollection = new BaseCollection<string>();
				// The filter first fills a plain string list, which is then converted so it can be
				// appended as IValue arguments.
				_filterElement.AddFilterRelatedArguments(baseCollection, true);
				_arguments.AddRange(BaseReportObjectArguments.ConvertToArgumentList(baseCollection));
			}
		}
	}
}
