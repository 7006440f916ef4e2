/*
 * An ObjectHeader fixed to the WebPanel type GUID, built from just a name and a description.
 */
using Artech.Genexus.Common.Objects;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class WebPanelItem : ObjectHeader
    {

        public WebPanelItem(string name, string description)
            : base(typeof(WebPanel).GUID, name, description)
        { }

    }
}
