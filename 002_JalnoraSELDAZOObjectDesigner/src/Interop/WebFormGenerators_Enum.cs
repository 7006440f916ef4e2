namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// Selects which web form generation style to use.
    /// </summary>
    public enum WebFormGenerators_Enum
    {
        Responsive,
        PreviousVersionsCompatible,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        Abstract,
        acWWizardFlow,
        Adaptive,
        AF,
        AngularJs,
        Bootstrap,
        BootstrapX,
        ClassesNotUsed,
        ClassicReverseWeb,
        Combo,
        Evo1,
        GAM,
        GeneXus,
        GeneXusNET,
        GX_EV2_Upgrade,
        GXUITv1,
        GXulSmartClient,
        GxWebComponent,
        HTMLLayout,
        HTMLResp,
        K2BooststrapForm,
        KBControls,
        LayoutGenerator,
        Legacy,
        LiterallyTranslated,
        Mobile,
        NativeResponsive,
        Original,
        React,
        RichWeb,
        SD,
        Server,
        Smartphone,
        SmoothUI,
        SmoothUX,
        Standard,
        StandardWebForm,
        User,
        Web,
        WebDesign,
        WebFactory,
        WebForm,
        WebPanel,
        WebPanelGenerator,
        WorkWith,
        WWPBA,
        // Added for part 009 (GarmeLin.GarroTix), whose editor commands use these values.
        Cells,
        Table,
        BootstrapStructure
    }
}
