namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// Members have no explicit values, so reordering or inserting one changes the numbers of those
    /// that follow.
    /// </summary>
    public enum DesignSystemFamily
    {
        SELDAZOModern,
        SELDAZOFlat,
        SELDAZOOrion,
        SELDAZOAries,
        Legacy,
        Bootstrap,
        Modern3_2_0,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        Gamified,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        Classic,
        None,
        PCSmartDevices,
        Reef,
        Windows,
        SmoothUX,
        // Added for part 009 (GarmeLin.GarroTix), whose resolvers use these values.
        Bootstrap3,
        NextGeneration,
        Deprecated,
        GeneXusClassic,
        GeneXusPlusClassicAndGridMigration,
        GeneXusWorks,
        Dotnet,
        Old,
        GenexusStandard,
        LanviRa,
        OutSystems,
        LegacyCore,
        OAF,
        ResponsiveDesign,
        // Added for part 011 (GarmeLin.RaltaVio), whose code uses these values.
        EvoSentillo,
        Unanimo,
        EvoTravolta,
        Responsive
    }
}
