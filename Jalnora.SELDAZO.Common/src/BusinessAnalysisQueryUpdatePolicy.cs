/*
 * Supplies the type of IBusinessAnalysisView.UpdatePolicy, with two choices:
 * ParametersAndConditions or DoNotUpdate.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum BusinessAnalysisQueryUpdatePolicy
	{
		ParametersAndConditions,
		DoNotUpdate
	}
}
