/*
 * Validates a FendaVio pattern instance in a fixed order: base pattern checks, then a license
 * check that runs only inside GeneXus, then loading the instance, then checking the KB resources,
 * unique submenu codes and included submenus. Validate stops at the first failing step, adds an
 * error and returns false. The license check first asks the shared StoreHandler singleton. If that
 * fails, it opens a protection batch for the web license code. Only when both fail does CheckAuth
 * decide, allowing one instance with at most twenty web panels under a free-version license.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.IO;
using System.IO;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using LanviRa.Utils;
namespace SELDAZO.Patterns.FendaVio
{
    class FendaVioMakerValidator : PatternInstanceValidator
    {
        /// <summary>
        /// Limit used by ShowNotAuthorizedToUseLanviRa; CheckAuth compares against a literal 1
        /// instead, so both must change together.
        /// </summary>
        const int MAX_FREE_INSTANCES = 1;
        const int FREE_VERSION_CODE = 228;
        const byte WEB_LICENSE_CODE = 222;

        /// <summary>
        /// Writes the errors for a failed license check. A general error always goes to
        /// CommonServices.Output, then exactly one specific error goes to output. Examples: 3
        /// instances with a free license gives TooManyMenuInstances; 1 instance with a free license
        /// gives TooManyPanelsInMenu; 1 instance without one gives NotAuthorized; 3 instances
        /// without one falls through to errorCode.
        /// </summary>
        public void ShowNotAuthorizedToUseLanviRa(int instanceQuantity, int errorCode, string errorMessage, Artech.Common.Diagnostics.OutputMessages output)
        {
            // Full path of the license manager executable under the packages folder, attached to
            // the general error as a clickable position.
            string gxLmgrPath = System.IO.Path.GetFullPath(PathHelper.PackagesPath + "\\LanviRa\\GxLMgr.exe");
            // When an earlier version's license is found, the update-needed error replaces the
            // general license error.
            if (VersionUpdateHelper.HasLicenseOfPreviosVersion(WEB_LICENSE_CODE))
            {
                CommonServices.Output.Add(VersionUpdateHelper.LanviRaWebNeedsToBeUpdatedError());
            }
            else
            {
                Artech.Common.Diagnostics.OutputError logError = new Artech.Common.Diagnostics.OutputError(
                        LanviRa.Resources.Messages.ProblemFoundInLicenseValidation,
                        new Artech.Common.Location.UrlPosition(gxLmgrPath, LanviRa.Resources.Messages.OpenLicenseManager),
                        new Artech.Common.Location.UrlPosition("http://docs.example/license", LanviRa.Resources.Messages.LanviRaLicenseDocumentationLink));
                CommonServices.Output.Add(logError);
            }
            // CheckFreeVersionLicence opens and closes a protection batch on each call, so it can
            // run twice in this chain.
            if (instanceQuantity > MAX_FREE_INSTANCES && CheckFreeVersionLicence())
                output.Add(new Artech.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LicenseErrorTooManyMenuInstances, MAX_FREE_INSTANCES, instanceQuantity)));
            else if (CheckFreeVersionLicence())
                output.Add(new Artech.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.LicenseErrorTooManyPanelsInMenu));
            else if (instanceQuantity <= MAX_FREE_INSTANCES)
                output.Add(new Artech.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.LicenseErrorNotAuthorizedToUseLanviRa));
            else
            {
                // Reached only with more than MAX_FREE_INSTANCES instances and no free license;
                // codes 0 and 31 get fixed texts, any other code is shown with its message.
                if (errorCode == 31)
                    output.Add(new Artech.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.LicenseErrorNotEnoughCopiesLanviRa));
                else
                    if (errorCode == 0)
                    output.Add(new Artech.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.LicenseErrorDoNotHaveLicenses));
                else
                    output.Add(new Artech.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LicenseErrorDoNotHaveLicensesWithCode, errorCode, errorMessage)));
            }


        }
        /// <summary>
        /// The XPath starts with //, so webObject elements at any depth of the instance part are
        /// counted.
        /// </summary>
        public int GetWebPanels(PatternInstance instance)
        {
            var webObjects = instance.PatternPart.SelectElements("//webObject");
            return webObjects.Count;
        }

        public bool CheckAuth(PatternInstance instance, Artech.Common.Diagnostics.OutputMessages output)
        {
            bool ok = false;
            int patternInstanceQuantity = Jalnora.SELDAZO.Common.Helpers.Helpers.GetPatternInstanceQuantity(FendaVioMakerPattern.Id, instance.Model, instance);
            // Passes only with at most one instance of this pattern in the model, at most 20 web
            // panels and a free-version license.
            if (patternInstanceQuantity <= 1 && GetWebPanels(instance) <= 20 && CheckFreeVersionLicence())
                ok = true;
            if (!ok)
            {
                // Always passes errorCode 0, so with more than one instance
                // LicenseErrorDoNotHaveLicenses is chosen.
                ShowNotAuthorizedToUseLanviRa(patternInstanceQuantity, 0, string.Empty, output);

            }
            return ok;

        }
        public bool CheckFreeVersionLicence()
        {
            byte handle;
            // A nonzero result means the batch started; the handle is closed in either case.
            int result = Jalnora.SELDAZO.Common.HelperPol.StartProtBatch(FREE_VERSION_CODE, 10, 1, out handle);
            bool returnCode = false;
            if (result != 0)
                returnCode = true;
            Jalnora.SELDAZO.Common.HelperPol.CloseProtBatch(handle);
            return returnCode;

        }
        
        /// <summary>
        /// False when the model has no K2BIsAuthorizedActivityList procedure; Validate reports that
        /// as missing resources.
        /// </summary>
        public bool CheckResources(KBModel model)
        {
            if (Procedure.Get(model, new QualifiedName("K2BIsAuthorizedActivityList")) == null)
                return false;
            return true;
        }

        public override bool Validate(PatternInstance instance, Artech.Common.Diagnostics.OutputMessages output)
        {
            bool result;
            // If base validation fails, none of the license or content checks run.
            result = base.Validate(instance, output);

                        
            if (!result)
            {
                return false;
            }
            // Outside GeneXus the license step is skipped and result keeps the base result.
            if (LanviRa.Utils.Context.IsRunningInGeneXus)
            {

                if (StoreHandler.GetInstance().IsAuthorizedWeb())
                {
                    result = true;
                }
                else
                {
                    Jalnora.SELDAZO.Common.HelperPol.InicializeHelperPol();
                    byte lanviraWebLicense = 0;
                    // Unlike CheckFreeVersionLicence, no CloseProtBatch follows; on success the
                    // handle is kept on StoreHandler.
                    int ret = Jalnora.SELDAZO.Common.HelperPol.StartProtBatch(WEB_LICENSE_CODE, 24, 1, out lanviraWebLicense);
                    if (ret != 0)
                    {
                        StoreHandler.GetInstance().SecurityHandlerWeb = lanviraWebLicense;
                        result = true;
                    }
                    else
                    {
                        // Without a web license, CheckAuth applies the free-version limits and
                        // writes its own errors.
                        result = CheckAuth(instance, output);
                    }
                }

            }

            if (!result)
            {
                return false;
            }

            FendaVioInstance degInstance = null;
            try
            {
                degInstance = FendaVioInstance.Load(instance);
            }
            catch (PatternApplicationException exception)
            {
                output.Add(new Artech.Common.Diagnostics.OutputError(exception.Message));
                return false;
            }


            string subMenu;
            string elementPath;
            // This error goes to CommonServices.Output rather than output.
            if (!CheckResources(instance.Model))
            {
                CommonServices.Output.Add
                (new Artech.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.FendaVioResourcesNotFoundInKB,
                Artech.Common.Diagnostics.MessageLevel.Error,
                new Artech.Common.Location.UrlPosition("http://docs.example/permissions", LanviRa.Resources.Messages.MoreInformation)));
                return false;

            }
            // ValidateCode returns the repeated code and an XPath to it; the error is placed on
            // the first match, and with no match no message is added but validation still fails.
            if (!degInstance.ValidateCode(out subMenu, out elementPath))
            {
                var items = instance.PatternPart.SelectElements(elementPath);
                string message = string.Format(LanviRa.Resources.Messages.SubmenuCodeMustBeUnique, subMenu);
                // Show output error message in the items.
                if (items != null && items.Count > 0)
                    output.Add(new Artech.Common.Diagnostics.OutputError(message, new PatternElementPosition(items[0])));
                return false;
            }

            if (!degInstance.ValidateIncludedSubMenus(out IncludedMenuElement include, out var errorMessage))
            {
                output.Add(new Artech.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.ErrorInIncludedMenu, errorMessage),
                    new PatternElementPosition(instance.PatternPart.SelectSingleElement(include.InternalPath))));
                return false;
            }
            return true;
        }
    }
}
