namespace LanviRa.Utils.DesignSystemCfg
{
    /// <summary>
    /// Color property written to the CSS color property.
    /// </summary>
    public class TextColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type => CfgPropertyTypes.TextColor;
        public override string CssPropertyName => "color";

        public TextColorCfgProperty(string defaultColorName) : base(defaultColorName) { }
    }
}
