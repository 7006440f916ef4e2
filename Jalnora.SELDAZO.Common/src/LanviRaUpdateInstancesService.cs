/*
 * Reapplies every instance of the known LanviRa patterns in a model and reports progress in an
 * output section. Each pattern GUID is resolved to its definition, and all instances of those
 * definitions in the model are visited. With applyNow the pattern is applied at once with forced
 * apply and save. Otherwise the instance is marked dirty and saved so the next build picks it up.
 * The result is false when any error was caught.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using System.Linq;

namespace Jalnora.SELDAZO.Common
{
    public static class LanviRaUpdateInstancesService
    {
        /// <summary>
        /// Process all GeneXus SELDAZO Tools instances of a given model
        /// </summary>
        /// <param name="model">Model containing LanviRa instances</param>
        /// <param name="applyNow">If apply now, the object will be updated now, otherwise change the model's pending objects to be updated in the next build</param>
        public static bool ApplyLanviRaInstances(KBModel model, bool applyNow)
        {
            bool processResult = true;
            try
            {
                CommonServices.Output.StartSection(Messages.ReapplyLanviRaInstancesSectionName);
                PatternDefinition[] xForgeElementsPatternDefs = LanviRaPatternsConstants.PatternsGuids.LanviRaPatternsGuids.Select(patternGuid => PatternEngine.GetPatternDefinition(patternGuid)).ToArray();

                foreach (PatternInstance instance in xForgeElementsPatternDefs.SelectMany(pd => PatternInstance.GetInstances(model, pd)))
                {
                    if (applyNow)
                    {
                        var settings = new ApplySettings();
                        settings.ForceApply = true;
                        settings.ForceSave = true;
                        // Exceptions from applying are not caught per instance: they jump to the
                        // outer handler, skipping the remaining instances and EndSection.
                        PatternEngine.ApplyPattern(instance, settings);
                    }
                    else
                    {
                        try
                        {
                            // Both the pattern part and the instance are flagged dirty before
                            // saving.
                            instance.PatternPart.Dirty = true;
                            instance.Dirty = true;
                            instance.Save();
                        }
                        catch (System.Exception e)
                        {
                            // A failure here is logged and the loop goes on with the next
                            // instance.
                            processResult = false;
                            CommonServices.Output.AddErrorLine(string.Format("Error applying instance {0}", instance.QualifiedName));
                            CommonServices.Output.AddErrorLine(e);
                        }
                    }
                    CommonServices.Output.AddLine(string.Format(Messages.LanviRaInstanceWillBeAppliedInNextBuild, instance.Name));
                }

                CommonServices.Output.EndSection(Messages.ReapplyLanviRaInstancesSectionName, true);
            }
            catch (System.Exception ex)
            {
                // Any exception reaching this point ends the whole run and makes the method return
                // false.
                processResult = false;
                CommonServices.Output.AddErrorLine(ex);
            }

            return processResult;
        }
    }
}
