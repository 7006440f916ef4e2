// Stand-in for the host IDE SDK: the writer of an export file.
namespace Artech.Common.Helpers.Kmw
{
    public interface IKmwWriter
    {
        void WriteStartElement(string name);
        void WriteValue(KmwElementType type, string name, string value);
        void WriteEndElement();
    }
}
