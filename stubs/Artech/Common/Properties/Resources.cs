// Stand-in for the host IDE SDK: the texts of the property framework.
namespace Artech.Common.Properties
{
    public static class Resources
    {
        public static class Messages
        {
            public static string FormatPropertyInvalidValue(object value, string propertyName) => string.Format("Invalid value '{0}' for property '{1}'.", value, propertyName);
        }
    }
}
