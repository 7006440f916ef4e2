/*
 * Declares a bool-valued property with no resolvers or overrides of its own. Its only code is a
 * static constructor that assigns a new object to the Instance member it inherits from
 * Property<bool>.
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
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using WebPanelDesignerSettings = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Class for GenericFilterSaveState property.
    /// </summary>
    public class GenericFilterSaveStateProperty : Property<bool>
    {
        /// <summary>
        /// A static constructor executes at most once per application domain, so this is the only
        /// point that assigns Instance from this class.
        /// </summary>
        static GenericFilterSaveStateProperty() { Instance = new GenericFilterSaveStateProperty(); }
    }
}
