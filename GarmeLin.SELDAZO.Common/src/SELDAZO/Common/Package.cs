/*
 * Declares the package type, marked with a fixed Guid attribute, which derives from
 * AbstractPackage, implements IGxPackageBL and overrides only Name.
 */
using System.Runtime.InteropServices;
using Artech.Packages.Patterns;
using Artech.Architecture.BL.Framework.Packages;
using Artech.Architecture.Common.Packages;

namespace GarmeLin.SELDAZO.Common
{
    [Guid("E1A7D588-1B25-4538-A536-54D2D40368FD")]
    public class Package : AbstractPackage, IGxPackageBL
    {
        #region AbstractPackage Members

        /// <summary>
        /// Gets the Package's Name.
        /// </summary>
        /// <value></value>
        public override string Name
        {
            get { return "LanviRaPatternCommon"; }
        }

        #endregion
    }
}
