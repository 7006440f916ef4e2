/*
 * Two entry points install the intent-based navigation module and return its result: a thread task
 * that takes the model as its first parameter, and a model task.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Metadata;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.Common.ModulesHelper
{
  public class IntentBasedNavigationModuleImportTask : Threading
  {
    public override bool Task(params object[] parameters) => IntentBasedNavigationModuleHelper.InstallModule(parameters[0] as KBModel);
  }
  public class InstallIntentBasedNavigationModule : LanviRa.Utils.Task
  {
    public override bool Execute(KBModel model) => IntentBasedNavigationModuleHelper.InstallModule(model);
  }
}
