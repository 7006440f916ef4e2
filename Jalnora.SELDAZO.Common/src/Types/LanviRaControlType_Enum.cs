/*
 * Numbers the control types a form control can be generated as, and gives each one a display label
 * through DescriptionAttribute from System.ComponentModel. The named numbers are -1 through 4,
 * then 6, 7, 20 and 125, and every number from 400 to 465. Labels and member names differ in
 * places, so code that turns a label back into a value has to read the attribute rather than parse
 * the name.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.Types
{
    /// <summary>
    /// Values up to 125 appear to follow the platform's own control types, and values from 400 up
    /// are this tool's controls. Stored settings keep the number, so never renumber an entry; 5 is
    /// unused.
    /// </summary>
    public enum LanviRaControlType_Enum
    {
        /// <summary>
        /// No control type given; kept out of the stored numbers.
        /// </summary>
        [Description("None")]
        None = -1,
        /// <summary>
        /// ComboBox holds 0, so default(LanviRaControlType_Enum), such as an unset field, reads as
        /// ComboBox and not as None.
        /// </summary>
        [Description("Combo Box")]
        ComboBox = 0,
        [Description("Radio Button")]
        RadioButton = 1,
        [Description("Edit")]
        Edit = 2,
        [Description("Check Box")]
        CheckBox = 3,
        [Description("Dynamic Combo Box")]
        DynamicComboBox = 4,
        /// <summary>
        /// Casting 5 to this type compiles and yields a value with no name: Enum.IsDefined returns
        /// false for it, and ToString gives "5".
        /// </summary>
        [Description("List Box")]
        ListBox = 6,
        [Description("Dynamic List Box")]
        DynamicListBox = 7,
        /// <summary>
        /// The gap before Image is 20, so take care that new entries do not fill these numbers by
        /// accident.
        /// </summary>
        [Description("Image")]
        Image = 20,
        /// <summary>
        /// Switch jumps to 125, leaving 21 to 124 unnamed.
        /// </summary>
        [Description("Switch")]
        Switch = 125,
        /// <summary>
        /// StepperLanviRa opens the run that continues without gaps to 465.
        /// </summary>
        [Description("Stepper LanviRa")]
        StepperLanviRa = 400,
        /// <summary>
        /// DynamicComboBoxLanviRa, DynamicComboBox (4), DynamicCombo (433), SELDAZODynamicComboWeb
        /// (442), K2BDynamicCombo_old (450) and the dynamic combo entries from 458 to 460 are all
        /// distinct values, so a test for one does not match the others.
        /// </summary>
        [Description("Dynamic Combo Box LanviRa")]
        DynamicComboBoxLanviRa = 401,
        [Description("Toggle LanviRa")]
        ToggleLanviRa = 402,
        [Description("Suggest LanviRa")]
        SuggestLanviRa = 403,
        [Description("Masked Input LanviRa")]
        MaskedInputLanviRa = 404,
        [Description("Numeric Input LanviRa")]
        NumericInputLanviRa = 405,
        [Description("Image Region Selector LanviRa")]
        ImageRegionSelectorLanviRa = 406,
        [Description("Numeric Slider LanviRa")]
        NumericSliderLanviRa = 407,
        [Description("Dynamic List Box LanviRa")]
        DynamicListBoxLanviRa = 408,
        /// <summary>
        /// EditLanviRa (409) and Edit (2) are separate values, so a comparison against one does not
        /// match the other.
        /// </summary>
        [Description("Edit LanviRa")]
        EditLanviRa = 409,
        [Description("Color Option Picker LanviRa")]
        ColorOptionPickerLanviRa = 410,
        [Description("Phone Input LanviRa")]
        PhoneInputLanviRa = 411,
        [Description("FCK Html Editor")]
        FCKHtmlEditor = 412,
        [Description("Split Datepicker LanviRa")]
        SplitDatepickerLanviRa = 413,
        /// <summary>
        /// AutoComplete, AutocompleteText (415) and AutoCompleteGeneXus (427) differ only in the
        /// suffix and casing of their names, but they are three distinct values. From here to
        /// Mapview, most labels repeat the member name exactly.
        /// </summary>
        [Description("AutoComplete")]
        AutoComplete = 414,
        [Description("AutocompleteText")]
        AutocompleteText = 415,
        [Description("Color")]
        Color = 416,
        [Description("ColorMultipleInput")]
        ColorMultipleInput = 417,
        [Description("Dropdown")]
        Dropdown = 418,
        [Description("DualListbox")]
        DualListbox = 419,
        [Description("MultipleEnum")]
        MultipleEnum = 420,
        [Description("SearchSelect")]
        SearchSelect = 421,
        [Description("SelectList")]
        SelectList = 422,
        [Description("SuggestMultipleInput")]
        SuggestMultipleInput = 423,
        [Description("Tags")]
        Tags = 424,
        [Description("Automatic")]
        Automatic = 425,
        [Description("HTMLSelect")]
        HTMLSelect = 426,
        [Description("AutoCompleteGeneXus")]
        AutoCompleteGeneXus = 427,
        [Description("CheckBoxesCombo")]
        CheckBoxesCombo = 428,
        [Description("CheckBoxGroup")]
        CheckBoxGroup = 429,
        [Description("CombobMobile")]
        CombobMobile = 430,
        [Description("DataSourceComboBox")]
        DataSourceComboBox = 431,
        [Description("DataSourceMultiSelectionList")]
        DataSourceMultiSelectionList = 432,
        [Description("DynamicCombo")]
        DynamicCombo = 433,
        [Description("File")]
        File = 434,
        [Description("Multichoice")]
        Multichoice = 435,
        [Description("MultiFile")]
        MultiFile = 436,
        [Description("MultipleCombobox")]
        MultipleCombobox = 437,
        [Description("MultipleFieldSelectionMobileToken")]
        MultipleFieldSelectionMobileToken = 438,
        [Description("MultiSelectionList")]
        MultiSelectionList = 439,
        [Description("SELDAZOColorOptionPickerWeb")]
        SELDAZOColorOptionPickerWeb = 440,
        [Description("SELDAZOComboBoxWeb")]
        SELDAZOComboBoxWeb = 441,
        [Description("SELDAZODynamicComboWeb")]
        SELDAZODynamicComboWeb = 442,
        [Description("SELDAZOSliderWeb")]
        SELDAZOSliderWeb = 443,
        [Description("SELDAZOSplitDateInput")]
        SELDAZOSplitDateInput = 444,
        // DynamicRadioButton, of part 008 (GarmeLin.SELDAZO.Common): the radio buttons a filter's dynamic values fill, turned into static ones.
        [Description("Dynamic Radio Button")]
        DynamicRadioButton = 445,
        [Description("ComboColored")]
        ComboColored = 446,
        [Description("ComboWithSearch")]
        ComboWithSearch = 447,
        /// <summary>
        /// Error is an ordinary member at 448, not a sentinel; the value for no control type is
        /// None (-1).
        /// </summary>
        [Description("Error")]
        Error = 448,
        [Description("Mapview")]
        Mapview = 449,
        // K2BDynamicCombo_old: the older dynamic combo that the validator of part 009 (GarmeLin.GarroTix) still recognises.
        [Description("K2BDynamicCombo_old")]
        K2BDynamicCombo_old = 450,
        /// <summary>
        /// The labels of the K2B entries drop the K2B prefix, and K2BToogleControlRadio is labelled
        /// "Toggle Control Radio", so Enum.Parse on one of these labels does not find the member.
        /// </summary>
        [Description("Toggle Checkbox")]
        K2BToggleCheckbox = 451,
        [Description("Suggest Edit")]
        K2BSuggestEdit = 452,
        [Description("Toggle Control Radio")]
        K2BToogleControlRadio = 453,
        [Description("Link Box")]
        LinkBox = 454,
        [Description("Multiline Edit")]
        MultilineEdit = 455,
        [Description("Image Editor")]
        ImageEditor = 456,
        /// <summary>
        /// These four labels drop the LanviRa prefix and the Element suffix of their member names.
        /// </summary>
        [Description("From Work Variable")]
        LanviRaFromWorkVariableElement = 457,
        [Description("Enumerated Dynamic Combo")]
        LanviRaEnumeratedDynamicComboElement = 458,
        [Description("Simple Dynamic Combo")]
        LanviRaSimpleDynamicComboElement = 459,
        [Description("Work With Dynamic Combo")]
        LanviRaWWDynamicComboElement = 460,
        [Description("Data Viewer")]
        DataViewer = 461,
        // Part 011 (GarmeLin.RaltaVio) uses these: the get controls whose values are not items (the prompt defines their value variables).
        [Description("Extended Get LanviRa")]
        LanviRaExtendedGet = 462,
        [Description("Extended Image Get LanviRa")]
        LanviRaExtendedImageGet = 463,
        [Description("Attachment Get LanviRa")]
        LanviRaAttachmentGet = 464,
        /// <summary>
        /// LanviRaSignatureControl holds the highest number, 465, so an entry appended here would
        /// take 466 to keep the run unbroken.
        /// </summary>
        [Description("Signature Control LanviRa")]
        LanviRaSignatureControl = 465
    }
}
