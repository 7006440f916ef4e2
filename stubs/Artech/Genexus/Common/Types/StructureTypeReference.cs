// Stand-in for the host IDE SDK: the reference to the structure (SDT or business component) a custom type names, read back from AttCustomType.Guid.
using Artech.Udm.Framework;

namespace Artech.Genexus.Common.Types
{
    public class StructureTypeReference
    {
        public StructureTypeReference(EntityKey key) { Key = key; }

        public EntityKey Key { get; }

        /// <summary>The reference written by AttCustomType.Guid; null when the text holds none.</summary>
        public static StructureTypeReference DeserializeFromString(string text) =>
            EntityKey.TryParse(text, out EntityKey key) ? new StructureTypeReference(key) : null;
    }
}
