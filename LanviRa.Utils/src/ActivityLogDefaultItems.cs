/*
 * Declares an eleven-member enum with no explicit values, so each member's underlying integer
 * follows declaration order starting at zero.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Helpers;
using static LanviRa.Utils.ActivityLogDefaultItems;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Common.Helpers.Structure;

namespace LanviRa.Utils
{
    /// <summary>
    /// Reordering or inserting members shifts the integer of every later member, which changes any
    /// value stored as a number.
    /// </summary>
    public enum ActivityLogDefaultItems
{
    ObjectParameters,
    GridSelectionKey,
    None,
    Attributes,
    Filters,
    GTL,
    NotSet,
    Default,
    DoNotInclude,
    Include,
    PerspectiveActionExecution
}
}
