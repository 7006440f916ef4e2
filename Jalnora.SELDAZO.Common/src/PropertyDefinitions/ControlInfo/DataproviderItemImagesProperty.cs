/*
 * Declares an abstract string-valued property type with no members of its own. It has no static
 * constructor, so no PropertyName is assigned here, and all behavior comes from the base.
 */
using System;

using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Artech.Architecture.Common.Events;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Collections;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DataproviderItemImagesProperty : LanviRa.Utils.Property<String>
    {
    }
}
