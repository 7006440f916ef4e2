// Stand-in for the host IDE SDK: a message position that links to a web page.
namespace Artech.Common.Location
{
    public class UrlPosition : IPosition
    {
        public UrlPosition(string url, string description)
        {
            Url = url;
            Description = description;
        }

        public string Url { get; }
        public string Description { get; }

        public override string ToString() => Description;
    }
}
