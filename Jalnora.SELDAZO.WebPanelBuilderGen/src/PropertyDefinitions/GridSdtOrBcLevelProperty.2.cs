/*
 * Declares a string-valued property on Property<string> with no resolvers; its one piece of logic
 * stores a new object in the inherited Instance member.
 */
using System.Runtime.ConstrainedExecution;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Common.Resources;
using Jalnora.Elderen.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Class for GridSdtOrBcLevel property.
    /// </summary>
    public class GridSdtOrBcLevelProperty : Property<string>
    {
        /// <summary>
        /// Static constructors run at most once, so this assignment happens a single time.
        /// </summary>
        static GridSdtOrBcLevelProperty() { Instance = new GridSdtOrBcLevelProperty(); }
    }
}
