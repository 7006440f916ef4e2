// Stand-in for the host IDE SDK: what an SDT item is based on (an attribute or a domain), by its key.
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace Artech.Genexus.Common.Parts.SDT
{
    public class BasedOnReference
    {
        private readonly EntityKey m_key;

        public BasedOnReference(KBObject basedOn)
        {
            Object = basedOn;
        }

        /// <summary>A reference by key alone (its object is found when an item takes it, in the item's model).</summary>
        public BasedOnReference(EntityKey key)
        {
            m_key = key;
        }

        public KBObject Object { get; }
        public EntityKey Key => Object?.Key ?? m_key;

        /// <summary>What kind of object the item is based on (nested: the project has a BasedOnType of its own).</summary>
        public enum BasedOnType
        {
            None,
            TableAttribute,
            Domain,
        }

        /// <summary>An attribute gives TableAttribute, a domain Domain, anything else None.</summary>
        public BasedOnType BasedOn => Object is Artech.Genexus.Common.Objects.Attribute ? BasedOnType.TableAttribute : Object is Artech.Genexus.Common.Objects.Domain ? BasedOnType.Domain : BasedOnType.None;
    }
}
