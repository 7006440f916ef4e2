using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils
{
    /// <summary>
    /// Set the Genexus context (so the Genexus API can work, for example when we need to generate wrappers)
    /// </summary>
    public class SetLanviRaContext : Task
    {
        /// <summary>
        /// Returning true lets a build run this task just to set the model context, with no other
        /// work.
        /// </summary>
        public override bool Execute(KBModel model)
        {
            //Nothing to do. The context is setted in the Task class (because we need to set KB in
            //case we want to execute a task in a KB)
            //Some simple SELDAZO tasks cannot run if there is no model set! (for example set wrapper permisions)
            return true;
        }
    }
}
