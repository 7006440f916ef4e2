// Stand-in for the host IDE SDK: a part of an object (its form, variables, rules, source …).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    public abstract class KBObjectPart : Entity
    {
        private readonly Guid? m_type;

        protected KBObjectPart(KBObject obj)
        {
            KBObject = obj;
            Model = obj?.Model;
            Dirty = false;
            obj?.Parts.Add(this);
            Default = new KBObjectPartDefault(this);
        }

        protected KBObjectPart(Guid type, KBObject obj) : this(obj)
        {
            m_type = type;
        }

        public KBObject KBObject { get; }

        /// <summary>The .NET type's [Guid] is the part type.</summary>
        public new virtual Guid Type => m_type ?? GetType().GUID;
        public Guid Guid => Type;
        /// <summary>The part's name (its type's name unless set).</summary>
        public override string Name { get => base.Name ?? GetType().Name; set => base.Name = value; }
        public override string Description => Name;
        private bool m_isDefault;

        /// <summary>Whether the part holds its default (generated) content; made default, it takes that content again.</summary>
        public bool IsDefault { get => m_isDefault; set { if (value && Default.Content != null) SerializedContent = Default.Content; m_isDefault = value; } }
        public KBObjectPartDefault Default { get; }

        /// <summary>A copy of the part as it stands (for the stored revision of its object).</summary>
        internal KBObjectPart StoredCopy() => (KBObjectPart)MemberwiseClone();
        public KBObjectPartDescriptor TypeDescriptor => new KBObjectPartDescriptor(Type, Name);

        /// <summary>Checks the part before it is saved; the base part has nothing to check.</summary>
        public virtual bool ValidateData(Artech.Common.Diagnostics.OutputMessages output) => true;

        public bool Validate(Artech.Common.Diagnostics.OutputMessages output) => ValidateData(output);

        /// <summary>The editing state of the part.</summary>
        public Artech.Common.Mode Mode { get; set; }

        /// <summary>Names of the properties changed since the object was last saved.</summary>
        public HashSet<string> DirtyProperties { get; } = new HashSet<string>();

        protected override void OnPropertyValueChanged(PropertyValueChangedArgs e)
        {
            DirtyProperties.Add(e.Name);
            base.OnPropertyValueChanged(e);
        }

        /// <summary>Records a change to the part's content: the part is marked changed.</summary>
        public void SetModeModified(Artech.Common.Modification modification, object value) => Dirty = true;

        /// <summary>Reads the part's stored data if it is still pending; the stand-in reads it on load, so none is.</summary>
        public void EnsureDeserialization() { }

        /// <summary>The part's content changed behind it: it is marked changed.</summary>
        public virtual void OnInvalidate() => Dirty = true;

        public virtual IEnumerable<EntityReference> GetPartReferences() => Enumerable.Empty<EntityReference>();

        /// <summary>The part's stored content as bytes (null: the part keeps none).</summary>
        protected virtual byte[] SerializeData() => null;

        protected virtual void DeserializeData(byte[] data) { }

        /// <summary>A part is saved with its object.</summary>
        public override void Save() => KBObject?.Save();

        public string GetFullName() => KBObject?.QualifiedNameString + "." + Name;

        /// <summary>The part's content as XML text, and read back from it (the stand-in's part XML is its content text).</summary>
        public string SerializeToXml() => SerializedContent;

        public void DeserializeFromXml(string xml) => SerializedContent = xml;

        public void Serialize(System.IO.TextWriter writer) => writer.Write(SerializedContent);

        /// <summary>The part's content as text, for export files (null: the part has none to write).</summary>
        public virtual string SerializedContent { get { byte[] data = SerializeData(); return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } set => DeserializeData(value == null ? null : System.Text.Encoding.UTF8.GetBytes(value)); }
    }
}
