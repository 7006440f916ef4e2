/*
 * Abstract boolean base for the security flags, declared in parts.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Common.Properties.Resolvers;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Providers;
using Artech.Genexus.Common.Objects.Commands;
using Jalnora.SELDAZO.Common.Clients;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class SecurityPropertyBase : Property<bool>
    {
        /// <summary>
        /// Supplies the default @"item\Security" category path to the constructor that takes a
        /// path.
        /// </summary>
        protected SecurityPropertyBase() : this(@"item\Security")
        {
        }
    }
}
