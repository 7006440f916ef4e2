/*
 * Pairs an XPath string with replacement XML text, both stored as given and reassignable.
 */
namespace LanviRa.Utils.Preview
{
    public class PreviewTransformation
    {
        public string Xpath { get; set; }
        public string ReplaceXml { get; set; }

        public PreviewTransformation(string xPath, string replaceXml)
        {
            Xpath = xPath;
            ReplaceXml = replaceXml;
        }
    }
}
