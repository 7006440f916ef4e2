// Stand-in for the host IDE SDK: an entity of a model: a keyed property bag.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;

namespace Artech.Udm.Framework
{
    public abstract class Entity : PropertiesObject
    {
        public virtual EntityKey Key { get; protected internal set; }
        public Artech.Architecture.Common.Objects.KBModel Model { get; protected internal set; }
        public int VersionId { get; set; } = 1;
        public Guid Type => Key?.Type ?? Guid.Empty;

        /// <summary>Whether the text is a valid entity name: a letter or underscore, then letters, digits or underscores.</summary>
        public static bool MatchesNameRegEx(string name) => name != null && System.Text.RegularExpressions.Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_]*$");
        public int Id => Key?.Id ?? 0;
    }
}
