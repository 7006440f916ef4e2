// The prompt pattern's instance validator, which RaltaVioPattern.GetInstanceValidator creates.
// It works as its siblings (009's K2BESInstanceValidator, 012's ValriRexInstanceValidator): the base
// checks, then the licence check inside the IDE (the protection batch, else the free tier's instance limit), then the
// instance is loaded, a malformed one or one whose parent is not a transaction reported.
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;

namespace GarmeLin.RaltaVio
{
	internal class RaltaVioInstancerValidator : PatternInstanceValidator
	{
		private const int MAX_FREE_INSTANCES = 20;
		private const int FREE_VERSION_CODE = 228; //HelpPol code

		/// <summary>
		/// Base validation and the licence come first and return early; a loadable instance of a
		/// transaction is valid.
		/// </summary>
		public override bool Validate(PatternInstance instance, OutputMessages output)
		{
			if (!base.Validate(instance, output))
				return false;

			// The licence is checked only inside GeneXus; a granted batch is kept for the session.
			if (LanviRa.Utils.Context.IsRunningInGeneXus && !StoreHandler.GetInstance().IsAuthorizedWeb())
			{
				HelperPol.InicializeHelperPol();
				byte securityHandlerWEB;
				if (HelperPol.StartProtBatch(222, 24, 1, out securityHandlerWEB) != 0)
					StoreHandler.GetInstance().SecurityHandlerWeb = securityHandlerWEB;
				else if (!CheckAuth(instance, output))
					return false;
			}

			if (!(instance.Parent is Transaction))
			{
				output.Add(new OutputError(Messages.ParentMustBeATransaction));
				return false;
			}

			try
			{
				RaltaVioInstance.FastLoad(instance);
			}
			catch (PatternApplicationException ex)
			{
				output.Add(new OutputError(ex.Message));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The free tier allows at most MAX_FREE_INSTANCES prompts in the model; anything else is
		/// reported as not authorized.
		/// </summary>
		public bool CheckAuth(PatternInstance instance, OutputMessages output)
		{
			int instanceQuantity = Jalnora.SELDAZO.Common.Helpers.Helpers.GetPatternInstanceQuantity(RaltaVioPattern.Id, instance.Model, instance);
			if (instanceQuantity <= MAX_FREE_INSTANCES && CheckFreeVersionLicence())
				return true;

			CommonServices.Output.Add(new OutputError(Messages.ProblemFoundInLicenseValidation));
			if (instanceQuantity > MAX_FREE_INSTANCES && CheckFreeVersionLicence())
				output.Add(new OutputError(string.Format(Messages.LicenseErrorTooManyPromptInstances, MAX_FREE_INSTANCES, instanceQuantity)));
			else
				output.Add(new OutputError(Messages.LicenseErrorNotAuthorizedToUseLanviRa));
			return false;
		}

		public bool CheckFreeVersionLicence()
		{
			byte handler;
			bool ret = HelperPol.StartProtBatch(FREE_VERSION_CODE, 10, 1, out handler) != 0;
			HelperPol.CloseProtBatch(handler);
			return ret;
		}
	}
}
