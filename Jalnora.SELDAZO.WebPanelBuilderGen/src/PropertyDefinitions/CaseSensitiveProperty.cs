using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Case sensitivity option for a control; context questions go to the shared control-info
    /// proxy.
    /// </summary>
    public class CaseSensitiveProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CaseSensitiveProperty
    {
        public static CaseSensitiveProperty Instance { get; } = new CaseSensitiveProperty();

        protected CaseSensitiveProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
