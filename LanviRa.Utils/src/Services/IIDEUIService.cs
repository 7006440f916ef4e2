/*
 * Contract for IDE interaction: feedback dialogs keyed by the Guid that StartFeedbackDialog
 * returns and EndFeedbackDialog takes, build-state checks, and building one object by its key.
 */
using Artech.Udm.Framework;
using System;

namespace LanviRa.Utils.Services
{
    public interface IIDEUIService
    {
        Guid StartFeedbackDialog(string feedbackDialogText);
        bool EndFeedbackDialog(Guid feedbackDialogKey);

        bool IsBuildAvailable { get; }
        bool IsGXBuilding { get; }

        bool ShouldMeasureCommandTime { get; }

        void RunBuild(EntityKey objectKey);
    }
}
