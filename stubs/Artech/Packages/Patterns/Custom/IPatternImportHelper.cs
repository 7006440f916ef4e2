// Stand-in for the host IDE SDK: converts instances stored by an older edition of a pattern (an instance file) into
// instances of this one.
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public interface IPatternImportHelper
    {
        KBObjectNameKey GetParentObject(KBModel model, Module baseModule, OldInstanceFile oldInstanceFile);
        void ConvertDocument(OldInstanceFile oldInstanceFile);
        void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile);
        IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile);
    }

    /// <summary>An instance file of the older edition: its XML.</summary>
    public class OldInstanceFile
    {
        public OldInstanceFile(System.Xml.XmlDocument document)
        {
            Document = document;
        }

        public System.Xml.XmlDocument Document { get; }
    }

    /// <summary>The import helper with nothing of the pattern's own: no parent found, nothing converted.</summary>
    public class PatternImportHelper : IPatternImportHelper
    {
        public virtual KBObjectNameKey GetParentObject(KBModel model, Module baseModule, OldInstanceFile oldInstanceFile) => null;
        public virtual void ConvertDocument(OldInstanceFile oldInstanceFile) { }
        public virtual void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile) { }
        public virtual IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile) => new KBObjectNameKey[0];
        /// <summary>The instance format the helper converts to.</summary>
        public virtual System.Version InstanceVersion => new System.Version(1, 0);
    }
}
