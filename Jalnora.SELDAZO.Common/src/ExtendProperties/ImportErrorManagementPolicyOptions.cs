/*
 * Choices for whether an import keeps going or halts after an error.
 */
using Artech.Common.Diagnostics;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	#region enum ImportErrorManagementPolicyOptions

	public enum ImportErrorManagementPolicyOptions
	{
		ContinueOnError,
		StopOnError
	}
	#endregion
}
