/*
 * Declares an abstract property type whose value is a String, adding nothing of its own to the
 * LanviRa.Utils.Property base.
 */
using System;

using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class SearchFieldInviteMessageProperty : LanviRa.Utils.Property<String>
    {
    }
}
