// Stand-in for the host IDE SDK: the base of a package: the IDE creates it by its [Guid], then calls Initialize and PostInitialize.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;

namespace Artech.Architecture.Common.Packages
{
    public abstract class AbstractPackage : IGxPackage
    {
        public virtual Guid Id => GetType().GUID;
        public virtual string Name => GetType().FullName;

        public virtual void Initialize() { }

        public virtual void PostInitialize() { }

        /// <summary>Adds property definitions for a kind of bag (e.g. the key of KBModel); later models show them.</summary>
        public void AddPropertiesDefinition(string key, PropertiesDefinition definition) => PropertiesDefinition.Register(key, definition);
    }
}
