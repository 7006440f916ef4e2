/*
 * Design system families with implicit values counting from 0 in declaration order. SELDAZOModern
 * is 0 and therefore default(DesignSystemFamily), while None is 9 and is not the default.
 * Inserting or reordering a member renumbers every member after it, so new names belong at the
 * end.
 */
namespace LanviRa.Utils.PropertiesDefinition
{
    public enum DesignSystemFamily
    {
        SELDAZOModern,
        SELDAZOFlat,
        SELDAZOOrion,
        SELDAZOAries,
        Legacy,
        Bootstrap,
        Modern3_2_0,
        Gamified,
        Classic,
        None,
        PCSmartDevices,
        Reef,
        Windows,
        SmoothUX,
        // Bootstrap3 to ResponsiveDesign: used by the resolvers of part 009 (GarmeLin.GarroTix).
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
        EvoSentillo,
        Unanimo,
        EvoTravolta,
        Responsive
    }
}
