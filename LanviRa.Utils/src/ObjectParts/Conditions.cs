/*
 * Declares an empty text part that adds nothing to TextPart beyond its constructor.
 */
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace LanviRa.Utils.ObjectParts
{
    public class Conditions : TextPart
    {
        public Conditions() : base () { }
    }
}
