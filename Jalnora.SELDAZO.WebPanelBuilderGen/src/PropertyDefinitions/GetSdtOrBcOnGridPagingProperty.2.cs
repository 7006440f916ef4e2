/*
 * Declares a bool-valued property that adds nothing to Property<bool> except creating its own
 * object for the inherited Instance member.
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
    /// Class for GetSdtOrBcOnGridPaging property.
    /// </summary>
    public class GetSdtOrBcOnGridPagingProperty : Property<bool>
    {
        /// <summary>
        /// Runs a single time, so the object stored in Instance from here is never replaced by this
        /// class.
        /// </summary>
        static GetSdtOrBcOnGridPagingProperty() { Instance = new GetSdtOrBcOnGridPagingProperty(); }
    }
}
