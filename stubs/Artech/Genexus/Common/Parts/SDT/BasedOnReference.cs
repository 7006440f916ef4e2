// Stand-in for the host IDE SDK: what an SDT item is based on (an attribute or a domain), by its key.
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace Artech.Genexus.Common.Parts.SDT
{
    public class BasedOnReference
    {
        public BasedOnReference(KBObject basedOn)
        {
            Object = basedOn;
        }

        public KBObject Object { get; }
        public EntityKey Key => Object.Key;
    }
}
