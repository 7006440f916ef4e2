namespace Jalnora.SELDAZO.Common
{
#if CONTROLTYPE_ENUM_COPY
    /// <summary>
    /// The numeric values may be stored in saved properties, so changing them would alter the
    /// meaning of existing data.
    /// </summary>
    public enum ControlDataSourceFrom_Enum
    {
        Attributes = 0,
        DataProvider = 1,
        Values = 2,
        Domain = 400
    }
#endif

    public interface ILinkAttribute
    {
        bool Autolink { get; }
        bool Visible { get; }
        CommonLink ILink { get; set; }
        CommonLink CreateLinkElement();
        string AttributeName { get; }
        Artech.Genexus.Common.Objects.Attribute Attribute { get; }
        bool IsControlInfoLinkeable();
        GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo GetControlInfo();
    }

#if CONTROLTYPE_ENUM_COPY
    /// <summary>
    /// Values from 400 upward belong to this add-on's own controls. The gaps, such as 5 and 8 to
    /// 19, are intentional, and existing numbers must stay as they are.
    /// </summary>
    public enum LanviRaControlType_Enum
    {
        ComboBox = 0,
        RadioButton = 1,
        Edit = 2,
        CheckBox = 3,
        DynamicComboBox = 4,
        ListBox = 6,
        DynamicListBox = 7,
        Image = 20,
        Switch = 125,
        StepperLanviRa = 400,
        DynamicComboBoxLanviRa = 401,
        ToggleLanviRa = 402,
        SuggestLanviRa = 403,
        MaskedInputLanviRa = 404,
        NumericInputLanviRa = 405,
        ImageRegionSelectorLanviRa = 406
    }
#endif
}
