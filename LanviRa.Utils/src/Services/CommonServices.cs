/*
 * Holds two process-wide service references that are assigned once and then read. Reading the
 * design system configuration service while it is unset logs an installation error and returns
 * null. The IDE UI service instead falls back to a do-nothing implementation, so callers never get
 * null from it. Both setters are private, so assignment happens only through the Set methods,
 * which throw if a service is already present.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using System;
using System.Windows.Forms;

namespace LanviRa.Utils.Services
{
    public static class CommonServices
    {
        #region Design Sytem Configuration Service

        /// <summary>
        /// Stays null until SetDSCService stores a non-null service.
        /// </summary>
        private static IDesignSystemConfigurationService m_DSCService;

        public static IDesignSystemConfigurationService DSCService
        {
            get {
                // The error line is written on every read while unset; the getter still returns
                // null afterwards.
                if (m_DSCService==null)
                {
                    Artech.Architecture.Common.Services.CommonServices.Output.AddErrorLine("Design system configuration service not loaded. This is likely an installation issue. Check the installation procedure and run Genexus.exe /install. If the problem persists, contact support");
                }
                return m_DSCService; }
            private set { m_DSCService = value; }
        }

        /// <summary>
        /// Set-once rule: a second call throws. A null argument leaves the field unset, so a later
        /// call can still succeed.
        /// </summary>
        public static void SetDSCService(IDesignSystemConfigurationService value)
        {
            if (m_DSCService!=null)
            {
                throw new Exception("DSCService is already set");
            }
            DSCService = value;
        }
        #endregion

        #region IDE UI Service

        private static IIDEUIService m_UIService;

        public static IIDEUIService IDEUIService
        {
            // Checked on each read, so a service set later replaces the fallback for all
            // subsequent readers.
            get { return m_UIService == null ? IDEUIServiceEmptyImplementation.Instance : m_UIService; }
            private set { m_UIService = value; }
        }

        /// <summary>
        /// Same set-once rule as SetDSCService, including that a null argument leaves the slot
        /// open.
        /// </summary>
        public static void SetIDEUIService(IIDEUIService value)
        {
            if (m_UIService != null)
            {
                throw new Exception("IDE UI service is already set");
            }
            IDEUIService = value;
        }

        #endregion
    }

    /// <summary>
    /// Fallback that reports no build running or available and no command timing. RunBuild does
    /// nothing, StartFeedbackDialog returns Guid.Empty, and EndFeedbackDialog reports true for any
    /// key.
    /// </summary>
    internal class IDEUIServiceEmptyImplementation : IIDEUIService
    {
        internal static readonly IIDEUIService Instance = new IDEUIServiceEmptyImplementation();
        /// <summary>
        /// Protected, so outside subclasses the only instance is the static Instance.
        /// </summary>
        protected IDEUIServiceEmptyImplementation()
        {
        }

        public bool EndFeedbackDialog(Guid feedbackDialogKey) => true;

        public Guid StartFeedbackDialog(string feedbackDialogText) => Guid.Empty;

        public void RunBuild(EntityKey objectKey)
        {
        }

        public bool IsGXBuilding
        {
            get { return false; }
        }
        #region IIDEUIService new methods since GX18U8
        public bool IsBuildAvailable => false;

        public bool ShouldMeasureCommandTime => false;
        #endregion
    }
}
