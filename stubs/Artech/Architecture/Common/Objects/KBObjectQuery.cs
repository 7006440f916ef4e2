// Stand-in for the host IDE SDK: the objects of a model of one type, to be filtered.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Objects
{
    public class KBObjectQuery<T> : IEnumerable<T> where T : KBObject
    {
        private readonly KBModel m_model;

        public KBObjectQuery(KBModel model)
        {
            m_model = model;
        }

        /// <summary>The objects whose property of that name holds the value (a value read back as text counts by its text).</summary>
        public IEnumerable<T> GetByPropertyValue(string name, object value) => this.Where(o => SameValue(o.GetPropertyValue(name), value)).ToList();

        private static bool SameValue(object a, object b) => Equals(a, b) || (a != null && b != null &&
            string.Equals(System.Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToString(b, System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.OrdinalIgnoreCase));

        public IEnumerator<T> GetEnumerator() => m_model.Objects.OfType<T>().ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
