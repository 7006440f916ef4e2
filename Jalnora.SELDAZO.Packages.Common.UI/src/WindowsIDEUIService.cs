/*
 * Implements IIDEUIService by forwarding to the IDE services: feedback dialogs go to
 * UIServices.Environment, and build calls go to GenexusUIServices. The build service is cached on
 * first use, and command timing comes from CommandManager's static flag.
 */
using System;

using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Services;

using LanviRa.Resources;
using LanviRa.Utils.Services;

using Artech.FrameworkDE.Commands;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
    class WindowsIDEUIService : IIDEUIService
    {
        /// <summary>
        /// Stays null until a read of IsGXBuilding finds the build service available; after that it
        /// is never cleared.
        /// </summary>
        private IBuildService m_BuildService = null;

        public bool EndFeedbackDialog(Guid feedbackDialogKey)
        {
            return UIServices.Environment.EndFeedbackDialog(feedbackDialogKey);
        }

        public Guid StartFeedbackDialog(string feedbackDialogText)
        {
            return UIServices.Environment.StartFeedbackDialog(feedbackDialogText);   
        }

        public void RunBuild(EntityKey objectKey)
        {
            // Unlike IsGXBuilding, this does not check IsBuildAvailable first.
            GenexusUIServices.Build.Run(objectKey);
        }

        public bool IsGXBuilding
        {
            get
            {

                // Example: if the build service is unavailable on the first read, the result is
                // false and nothing is cached; a later read after it becomes available caches it
                // and returns its IsBuilding.
                if (m_BuildService == null && GenexusUIServices.IsBuildAvailable)
                {
                    m_BuildService = GenexusUIServices.Build;
                }

                if (m_BuildService == null)
                {
                    return false;
                }

                return m_BuildService.IsBuilding;
            } 
        }

        public bool IsBuildAvailable
        {
            get
            {

            	return GenexusUIServices.IsBuildAvailable;
            }  
        }

        public bool ShouldMeasureCommandTime
        {
            get
            {
                return Artech.FrameworkDE.Commands.CommandManager.MeasureTime;
            }
        }
    }
}
