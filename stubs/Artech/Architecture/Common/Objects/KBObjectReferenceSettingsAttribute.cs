// Stand-in for the host IDE SDK: settings of a property holding an object reference.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    [AttributeUsage(AttributeTargets.All)]
    public class KBObjectReferenceSettingsAttribute : Attribute
    {
        public KBObjectReferenceSettingsAttribute() : this(new Guid[0]) { }

        /// <summary>References to objects of one type (the class's [Guid]).</summary>
        public KBObjectReferenceSettingsAttribute(Type objectType) : this(objectType.GUID) { }

        /// <summary>References to objects of any of the types given (each class's [Guid]).</summary>
        public KBObjectReferenceSettingsAttribute(params Type[] objectTypes) : this((objectTypes ?? new Type[0]).Select(t => t.GUID).ToArray()) { }

        public KBObjectReferenceSettingsAttribute(params Guid[] objectTypes)
        {
            ObjectTypes = objectTypes ?? new Guid[0];
        }

        public Guid[] ObjectTypes { get; }
        public ReferenceType DeclareReferences { get; set; } = ReferenceType.Hard;
        public bool AllowNone { get; set; } = true;
        public bool AllowMissingObject { get; set; }
        public bool ShowOnlyRootModule { get; set; }
        public bool SelfExclude { get; set; }
        public ReferenceType ReferenceType { get; set; } = ReferenceType.Hard;
        public bool AllowNew { get; set; }
        public bool AllowEdit { get; set; }
    }
}
