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
        public Guid Type => Key?.Type ?? (this is Artech.Architecture.Common.Objects.KBObject o ? o.TypeGuid : Guid.Empty);

        /// <summary>Whether the text is a valid entity name: a letter or underscore, then letters, digits or underscores.</summary>
        public static bool MatchesNameRegEx(string name) => name != null && System.Text.RegularExpressions.Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_]*$");
        public int Id => Key?.Id ?? 0;
        public virtual string Name { get; set; }
        public DateTime Timestamp { get; set; }
        public bool Dirty { get; set; } = true;
        public List<Artech.Architecture.Common.Objects.KBCategory> Categories { get; } = new List<Artech.Architecture.Common.Objects.KBCategory>();

        /// <summary>The references this entity holds to others.</summary>
        public virtual IEnumerable<References.EntityReference> GetReferences() => Model.References.Where(r => r.From == Key).ToList();

        public abstract void Save();

        /// <summary>Raised after the entity was saved.</summary>
        public event EventHandler<EntityEventArgs> AfterSave;

        protected internal void OnAfterSave() => AfterSave?.Invoke(this, new EntityEventArgs(this));

        /// <summary>The entity's description (an object's or a part's own).</summary>
        public virtual string Description { get; set; }
    }
}
