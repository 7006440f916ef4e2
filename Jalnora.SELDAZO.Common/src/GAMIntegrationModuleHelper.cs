/*
 * Lists the six integration procedures from the LanviRa.IntegrationProcedures folder that are
 * imported into the KB for the GAM integration module.
 */
using Artech.Genexus.Common;
using static LanviRa.Utils.ImportExport;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Holds only the read-only list, with no install or version checks; every entry is a plain
    /// ImportItem, none an IntegrationModuleItem.
    /// </summary>
    public static class GAMIntegrationModuleHelper
    {
        #region  Objects implemented by the module

        /// <summary>
        /// The items to be imported to the KB when installing the module
        /// </summary>
        public static readonly ImportItem[] ObjectsImplementedByModule = new ImportItem[]
        {
            // Integration procedures
            new ImportItem(ObjClass.Procedure, "LanviRa.IntegrationProcedures.CheckEntityAccessForUser"),
            new ImportItem(ObjClass.Procedure, "LanviRa.IntegrationProcedures.CheckPermissionForUser"),
            new ImportItem(ObjClass.Procedure, "LanviRa.IntegrationProcedures.GetCommentsCandidateUsers"),
            new ImportItem(ObjClass.Procedure, "LanviRa.IntegrationProcedures.GetUserDataFromCode"),
            new ImportItem(ObjClass.Procedure, "LanviRa.IntegrationProcedures.GetUsersData"),
            new ImportItem(ObjClass.Procedure, "LanviRa.IntegrationProcedures.UserExists"),
        };

        #endregion
    }
}
