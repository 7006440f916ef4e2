// Called by ExportToCSVObject: an export procedure takes the parameters of a report.
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
	public class ExportObjectParameters : BaseReportObjectParameters
	{
		public ExportObjectParameters(BaseParameters gridObjectParameters, FilterElement filterElement, OrdersElement ordersElement)
			: base(gridObjectParameters, filterElement, ordersElement)
		{
		}
	}
}
