/*
 * Declares the designer's enumerations across three namespaces: a unique-key kind in Interop,
 * visibility and control kinds in Generator, and data source and date filter kinds in the root
 * namespace. No member has an explicit value, so members are numbered from 0 in declaration order.
 * Inserting a member therefore renumbers every later one.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// NoKey is 0, so an unset field of this type reads as NoKey.
    /// </summary>
    public enum UniqueKeyTypeEnum
    {
        NoKey,
        Global,
        SameTypeElements,
        SiblingElements
    };
}

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    #region Enums
    /// <summary>
    /// Internal is 0 and the default; InternalUse is a separate member, not an alias of it.
    /// </summary>
    public enum ControlVisibilityType_Enum
    {
        Internal,
        User,
        Editor,
        NoVisible,
        Always,
        BuiltIn,
        DependsOnGenerationLevel,
        DesignAndRenderAndRuntime,
        GenerateAndClean,
        Group,
        Hidden,
        Private,
        SuffixFormName,
        Visible,
        VisibleNotInInsidePrompt,
        DefinedByPaint,
        DependsOnKeyControls,
        DesignTime,
        Dynamic,
        Editable,
        External,
        Generated,
        InternalUse,
        OnlyControlDefinedInForm,
        ProgrammerPermissionsRequestor,
        PROTECTED,
        Public,
        PublicStandardAction,
        ReadOnly,
        Standard,
        Static,
        VisibleByDefault,
        WhileGenerating
    };

    /// <summary>
    /// Native is the visibility that the one-argument VariableDefAttribute constructor assigns;
    /// Internal is 0 and the default.
    /// </summary>
    public enum VariableVisibilityType_Enum
    {
        Internal,
        User,
        Editor,
        Native,
        BuiltIn,
        GenerateAndClean,
        Hidden,
        Invisible,
        PrivateExtern,
        Protected,
        ProtectedInBackend,
        Public,
        SuffixFormName,
        DependsOnKeyControls,
        Dynamic,
        Genexus,
        Guid,
        InternalUse,
        Local,
        Private,
        PrivateNotStandardAction,
        ReadOnlyWebOnly,
        VariablesReferersInLayout,
        Visible
    };

    /// <summary>
    /// Hard is 0 and is therefore the default value for a field of this type.
    /// </summary>
    public enum ControlType_Enum
    {
        Hard,
        Weak,
        Any,
        Container,
        Control,
        Designer,
        Grid,
        Layout,
        PanelsGroup,
        Table,
        TableLayoutControl,
        Action,
        ContainerTable,
        Custom,
        GridLayout,
        Group,
        Image,
        Invisible,
        Label,
        Misc,
        Normal,
        NormalControl,
        Other,
        Panel,
        ResponsiveSubstituteTableColumn,
        ResponsiveTable,
        Row,
        Section,
        TableWithConditionalOnColumnClass,
        Text,
        TextBlock,
        UserAction,
        UserControl,
        UserDefined,
        WebControl
    }
    #endregion
}

namespace Jalnora.SELDAZO.ObjectDesigner
{
    /// <summary>
    /// Any is 0 and the default; Csharp is the last member, so appending after it keeps every
    /// earlier value.
    /// </summary>
    public enum Datasource_Enum
    {
        Any,
        Transaction,
        DataProvider,
        SDT,
        Procedure,
        BusinessComponent,
        Base,
        CollectionDataProvider,
        CollectionTransaction,
        Data_Structures,
        DEFINED_IN_BASE_TABLE,
        Extension,
        Query,
        Start,
        Structure,
        Table,
        WebDataProvider,
        ModeMember,
        NoDatasource,
        // Csharp: used by the create summary panel command of part 009 (GarmeLin.GarroTix).
        Csharp,
    }

    /// <summary>
    /// Two members: From is 0 and To is 1.
    /// </summary>
    public enum DateFilterType_Enum
    {
        From,
        To,
    }
}
