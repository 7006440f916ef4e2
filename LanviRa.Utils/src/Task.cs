using Artech.Architecture.Common.Objects;
using Artech.MsBuild.Common;
using LanviRa.Utils.Services;

namespace LanviRa.Utils
{
    /// <summary>
    /// LanviRa main task class, establish KB connection and set Seldazo context.
    /// </summary>
    public abstract class Task : ArtechTask
    {
        /// <summary>
        /// Proccess the task in the oppened KB.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public abstract bool Execute(KBModel model);

        
        /// <summary>
        /// Set the context based on MSBuild parameters
        /// and proccess the task when executed.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Output stays subscribed for the whole run, including the wait for background jobs
            // below.
            OutputSubscribe();
            // Establish KB connection with overrided environment
            if (KB != null)
            {
                // The design model must be current before the derived task runs, so that SDK calls
                // made inside it resolve against this knowledge base.
                Context.ChangeCurrentModel(KB.DesignModel);
                SELDAZOOutput.Message($"Working on Knowledge base \"{KB.ConnectionInfo.Directory}\"");
            }
            else
                SELDAZOOutput.Message($"No Knowledge base open for this task");

            // The derived task runs even without a knowledge base and then receives a null model.
            var ret = Execute(KB?.DesignModel);

            // Wait until all the working threads has ended so we can return Else LanviRa will
            // detect there is no working threads and will cancel all the pending 
            // processes of the queue.
            while (Threading.IsWorking)
                System.Threading.Thread.Sleep(1000);

            // Unsubscribing only after the wait lets messages from jobs that finish late still be
            // captured.
            OutputUnsubscribe();
            return ret;
        } // Execute()
    } // Class Task
} // Namespace LanviRa.Utils
