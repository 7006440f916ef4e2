// Stand-in for ScintillaNET: the editor's line markers, by number.
namespace ScintillaNET
{
    public class MarkerCollection
    {
        readonly Marker[] m_markers = new Marker[32];

        public Marker this[int index] => m_markers[index] ?? (m_markers[index] = new Marker());
    }
}
