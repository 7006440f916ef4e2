/*
 * Maps a web panel's USE_ENCRYPTION property to an encryption setting name: SESSION and SITE pass
 * through, NO becomes NONE, and any other value, null included, becomes an empty string.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils.Helpers
{
    public static class WebObjectHelper
    {
        public static string GetEncryptUrlParametersValueForObject(WebPanel em)
        {
            switch (em.GetPropertyValue<string>("USE_ENCRYPTION"))
            {
                case "SESSION":
                    return "SESSION";
                case "SITE":
                    return "SITE";
                case "NO":
                    return "NONE";
                default:
                    return string.Empty;
            }
        }
    }
}
