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
    /// None is last, so adding items before it changes its underlying number.
    /// </summary>
    public enum ActivityLogDefaultItems
{
    ObjectParameters,
    GridSelectionKey,
    None,
    // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
    Attributes,
    Filters,
    GTL,
    NotSet,
    // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
    Default,
    DoNotInclude,
    Include,
    // Added for part 009 (GarmeLin.GarroTix), whose code uses these values.
    PerspectiveActionExecution
}
}
