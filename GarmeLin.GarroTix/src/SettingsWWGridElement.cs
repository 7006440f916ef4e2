/*
 * Holds the settings of a work-with grid as plain properties, each paired with a flag that says
 * whether it still has its built-in value. LoadFrom fills the fields and flags from a pattern
 * instance element of type "WWGrid". SaveTo writes back only the properties whose flag is cleared
 * and whose value is not null. Public setters clear a property's flag, and Initialize sets every
 * flag again. Each image property stores a reference that becomes an Image object and a name only
 * when first read, and that read reaches Settings.Model through Parent, so Parent must be set
 * first. Clone copies through the setters, and GetElement resolves only the empty path, to this
 * element itself.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using Artech.Udm.Framework;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.WebForm;

using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Every setting follows one pattern: a value field and a default flag, and for images also a
    /// cached Image, a reference and a cached name. Adding a property means touching Initialize,
    /// LoadFrom, SaveTo and Clone with the same key text. If one of them is skipped, the value will
    /// not survive a load, a save or a copy.
    /// </summary>
    public class SettingsWWGridElement : IGarroTixSettingsElement, IGridSettings, IGridDisplaySettings
    {
        /// <summary>
        /// Contains constant values for ActionsLayout Property
        /// </summary>
        public static class ActionsLayoutValue
        {
            #region Constants

            /// <summary>
            /// Initialize writes the literal "Left" rather than this constant, so changing the
            /// constant's text would not change the built-in layout.
            /// </summary>
            public const string Left = "Left";
            public const string Right = "Right";

            #endregion
        }


        /// <summary>
        /// Besides the values set by Initialize, a new instance has no Parent and a null
        /// InternalPath, because Initialize touches neither of them.
        /// </summary>
        public SettingsWWGridElement()
        {
            Initialize();
        }

        /// <summary>
        /// Sets every property to its built-in value and marks it as default. Captions and tooltips
        /// start as keys of the form "K2BT_...", and images start unset. Both the constructor and
        /// LoadFrom call this method.
        /// </summary>
        public void Initialize()
        {
            // Clone does not copy the name, so a copy keeps this placeholder even when its source
            // was loaded from a named element.
            m_ElementName = "<Unknown>";
            // The same text as ActionsLayoutValue.Left, written out as a literal.
            m_ActionsLayout = "Left";
            m_IsActionsLayoutDefault = true;
            // A true flag makes SaveTo skip the matching value, so an instance whose setters were
            // never used writes none of its settings.
            m_CellSpacing = 1;
            m_IsCellSpacingDefault = true;
            // Spacing 1 and padding 0 are plain ints, and the class places no range on either
            // value.
            m_CellPadding = 0;
            m_IsCellPaddingDefault = true;
            // The default page size is 20 rows.
            m_Page = 20;
            m_IsPageDefault = true;
            // CustomRender starts as an empty string, not null. Once its flag is cleared, SaveTo
            // writes the empty string, because SaveAttribute only skips null values.
            m_CustomRender = "";
            m_IsCustomRenderDefault = true;
            m_SaveGridState = true;
            m_IsSaveGridStateDefault = true;
            m_DisplayPageCount = true;
            m_IsDisplayPageCountDefault = true;
            // Scroll is the only boolean setting that starts false. SaveGridState,
            // DisplayPageCount and AutomaticRefresh start true.
            m_Scroll = false;
            m_IsScrollDefault = true;
            // Height and Width are kept as CSS-style strings such as "150px" and "100%". They are
            // not numbers.
            m_Height = "150px";
            m_IsHeightDefault = true;
            m_Width = "100%";
            m_IsWidthDefault = true;
            m_AutomaticRefresh = true;
            m_IsAutomaticRefreshDefault = true;
            // Each caption and its tooltip start with the same key text. They become independent
            // once either setter is used.
            m_SearchButtonCaption = "K2BT_Search";
            m_IsSearchButtonCaptionDefault = true;
            m_SearchButtonTooltip = "K2BT_Search";
            m_IsSearchButtonTooltipDefault = true;
            // All three image fields start null, so the image getters return null and never reach
            // Settings until a reference is set or loaded.
            m_SearchButtonImage = null;
            m_SearchButtonImageReference = null;
            m_SearchButtonImageName = null;
            m_IsSearchButtonImageDefault = true;
            // The First, Last, Next and Previous buttons each get a caption, a tooltip, an image
            // and a disabled-state image. The search button has no disabled-state image.
            m_FirstButtonCaption = "K2BT_FirstPage";
            m_IsFirstButtonCaptionDefault = true;
            m_FirstButtonTooltip = "K2BT_FirstPage";
            m_IsFirstButtonTooltipDefault = true;
            m_FirstButtonImage = null;
            m_FirstButtonImageReference = null;
            m_FirstButtonImageName = null;
            m_IsFirstButtonImageDefault = true;
            m_FirstButtonDisableImage = null;
            m_FirstButtonDisableImageReference = null;
            m_FirstButtonDisableImageName = null;
            m_IsFirstButtonDisableImageDefault = true;
            m_LastButtonCaption = "K2BT_LastPage";
            m_IsLastButtonCaptionDefault = true;
            m_LastButtonTooltip = "K2BT_LastPage";
            m_IsLastButtonTooltipDefault = true;
            m_LastButtonImage = null;
            m_LastButtonImageReference = null;
            m_LastButtonImageName = null;
            m_IsLastButtonImageDefault = true;
            m_LastButtonDisableImage = null;
            m_LastButtonDisableImageReference = null;
            m_LastButtonDisableImageName = null;
            m_IsLastButtonDisableImageDefault = true;
            m_NextButtonCaption = "K2BT_NextPage";
            m_IsNextButtonCaptionDefault = true;
            m_NextButtonTooltip = "K2BT_NextPage";
            m_IsNextButtonTooltipDefault = true;
            m_NextButtonImage = null;
            m_NextButtonImageReference = null;
            m_NextButtonImageName = null;
            m_IsNextButtonImageDefault = true;
            m_NextButtonDisableImage = null;
            m_NextButtonDisableImageReference = null;
            m_NextButtonDisableImageName = null;
            m_IsNextButtonDisableImageDefault = true;
            m_PreviousButtonCaption = "K2BT_PreviousPage";
            m_IsPreviousButtonCaptionDefault = true;
            m_PreviousButtonTooltip = "K2BT_PreviousPage";
            m_IsPreviousButtonTooltipDefault = true;
            m_PreviousButtonImage = null;
            m_PreviousButtonImageReference = null;
            m_PreviousButtonImageName = null;
            m_IsPreviousButtonImageDefault = true;
            m_PreviousButtonDisableImage = null;
            m_PreviousButtonDisableImageReference = null;
            m_PreviousButtonDisableImageName = null;
            m_IsPreviousButtonDisableImageDefault = true;
        }

        /// <summary>
        /// Settings is read through Parent on every call, and nothing is cached here. After Parent
        /// is reassigned, new image lookups use the new owner's model, while Images already cached
        /// stay as they were.
        /// </summary>
        public GarroTixSettings Settings
        {
            // Assumes Parent has been set and that it implements
            // IGarroTixSettingsElement. It throws if Parent is null.
            get { return ((IGarroTixSettingsElement)this.Parent).Settings; }
        }


        /// <summary>
        /// The owning grid element. It is the only route to Settings, which the image and name
        /// getters need whenever they must resolve a reference.
        /// </summary>
        public SettingsGridElement Parent
        {
            get { return m_Parent; }
            // Set only from inside the assembly, by the owning grid element.
            internal set { m_Parent = value; }
        }
        /// <summary>
        /// Neither Initialize, LoadFrom nor Clone touches this field. A reload keeps the owner, and
        /// a clone starts without one.
        /// </summary>
        private SettingsGridElement m_Parent;

        /// <summary>
        /// The explicit interface member exposes the same parent through the interface's type.
        /// </summary>
        IGarroTixSettingsElement IGarroTixSettingsElement.Parent
        {
            get { return this.Parent; }
        }


        #region Properties


        /// <summary>
        /// Protected, unlike the other value fields, and with no default flag, since nothing
        /// decides whether to save it.
        /// </summary>
        protected string m_ElementName;
        /// <summary>
        /// Holds "&lt;Unknown&gt;" until LoadFrom copies the element's name. It is never written
        /// back by SaveTo.
        /// </summary>
        internal string ElementName
        {
            get { return m_ElementName; }
        }







        /// <summary>
        /// Expected to hold one of the ActionsLayoutValue constants. The setter does not check the
        /// value.
        /// </summary>
        public string ActionsLayout
        {
            get { return m_ActionsLayout; }
            // Every setter clears its default flag, even when the new value equals the default.
            // From then on SaveTo writes the value out explicitly.
            set { m_ActionsLayout = value; m_IsActionsLayoutDefault = false; }
        }
        /// <summary>
        /// After LoadFrom this holds whatever string the element stored, with no check against the
        /// ActionsLayoutValue constants.
        /// </summary>
        private string m_ActionsLayout;
        /// <summary>
        /// LoadFrom takes this flag from the element's own default marker and does not compare the
        /// value with "Left".
        /// </summary>
        private bool m_IsActionsLayoutDefault;

        /// <summary>
        /// CellSpacing and CellPadding are ints that SaveAttribute receives boxed, so they are
        /// never null and are written whenever their flag is cleared. For example, setting
        /// CellSpacing to 1, equal to its built-in value, still writes 1.
        /// </summary>
        public int CellSpacing
        {
            get { return m_CellSpacing; }
            set { m_CellSpacing = value; m_IsCellSpacingDefault = false; }
        }
        private int m_CellSpacing;
        private bool m_IsCellSpacingDefault;

        public int CellPadding
        {
            get { return m_CellPadding; }
            set { m_CellPadding = value; m_IsCellPaddingDefault = false; }
        }
        private int m_CellPadding;
        private bool m_IsCellPaddingDefault;

        /// <summary>
        /// Rows per page. There is no range check, so 0 or a negative number is stored and saved as
        /// given.
        /// </summary>
        public int Page
        {
            get { return m_Page; }
            set { m_Page = value; m_IsPageDefault = false; }
        }
        private int m_Page;
        private bool m_IsPageDefault;

        /// <summary>
        /// The setter accepts null. A null value is skipped by SaveAttribute even with its flag
        /// cleared, so SaveTo then leaves the attribute out.
        /// </summary>
        public string CustomRender
        {
            get { return m_CustomRender; }
            set { m_CustomRender = value; m_IsCustomRenderDefault = false; }
        }
        private string m_CustomRender;
        private bool m_IsCustomRenderDefault;

        /// <summary>
        /// Booleans are boxed like the ints, so they are written whenever their flag is cleared,
        /// including a value of false.
        /// </summary>
        public bool SaveGridState
        {
            get { return m_SaveGridState; }
            set { m_SaveGridState = value; m_IsSaveGridStateDefault = false; }
        }
        private bool m_SaveGridState;
        private bool m_IsSaveGridStateDefault;

        public bool DisplayPageCount
        {
            get { return m_DisplayPageCount; }
            set { m_DisplayPageCount = value; m_IsDisplayPageCountDefault = false; }
        }
        private bool m_DisplayPageCount;
        private bool m_IsDisplayPageCountDefault;

        /// <summary>
        /// Saved and loaded under the lower-case key "scroll", not under the property's name.
        /// </summary>
        public bool Scroll
        {
            get { return m_Scroll; }
            set { m_Scroll = value; m_IsScrollDefault = false; }
        }
        private bool m_Scroll;
        private bool m_IsScrollDefault;

        /// <summary>
        /// Free text. The setter does not parse the unit, so any string, including null, is kept.
        /// </summary>
        public string Height
        {
            get { return m_Height; }
            set { m_Height = value; m_IsHeightDefault = false; }
        }
        private string m_Height;
        private bool m_IsHeightDefault;

        public string Width
        {
            // Like Height, saved and loaded under a lower-case key, "width".
            get { return m_Width; }
            set { m_Width = value; m_IsWidthDefault = false; }
        }
        private string m_Width;
        private bool m_IsWidthDefault;

        public bool AutomaticRefresh
        {
            get { return m_AutomaticRefresh; }
            set { m_AutomaticRefresh = value; m_IsAutomaticRefreshDefault = false; }
        }
        private bool m_AutomaticRefresh;
        private bool m_IsAutomaticRefreshDefault;

        /// <summary>
        /// The class stores and saves caption text as given and does nothing to resolve key text
        /// such as "K2BT_Search".
        /// </summary>
        public string SearchButtonCaption
        {
            get { return m_SearchButtonCaption; }
            set { m_SearchButtonCaption = value; m_IsSearchButtonCaptionDefault = false; }
        }
        private string m_SearchButtonCaption;
        private bool m_IsSearchButtonCaptionDefault;

        public string SearchButtonTooltip
        {
            get { return m_SearchButtonTooltip; }
            set { m_SearchButtonTooltip = value; m_IsSearchButtonTooltipDefault = false; }
        }
        private string m_SearchButtonTooltip;
        private bool m_IsSearchButtonTooltipDefault;

        /// <summary>
        /// Resolving the reference costs a lookup against Settings.Model, so the result is cached
        /// in the field. The lookup needs Parent to be set, because Settings is reached through it.
        /// </summary>
        public Artech.Genexus.Common.Objects.Image SearchButtonImage
        {
            get
            {
                // Runs only while no Image is cached and a reference exists. With no reference the
                // getter returns null and never touches Settings.
                if (m_SearchButtonImage == null && m_SearchButtonImageReference != null)
                {
                    // The lookup uses the model reached through Parent. The cast throws if the
                    // referenced object is not an Image. If the lookup gives null, nothing is
                    // cached, and the next read tries again.
                    m_SearchButtonImage = (Artech.Genexus.Common.Objects.Image)m_SearchButtonImageReference.GetKBObject(Settings.Model);
                }
                // Returns null when no reference exists, and also when the lookup gave null.
                return m_SearchButtonImage;
            }
            // Keeps the Image, its reference and its name consistent with one another. Setting
            // null clears all three, yet the property is still marked as non-default.
            set
            {
                // The Image is stored as given, with no check that it belongs to Settings.Model.
                m_SearchButtonImage = value;
                // A new reference is built from the Image on each set, so the stored reference
                // matches the object just assigned.
                m_SearchButtonImageReference = value != null ? new KBObjectReference(value) : null;
                // The name comes from the Image at set time, so the name getter does not need
                // Settings after a set.
                m_SearchButtonImageName = value != null ? value.Name : null;
                m_IsSearchButtonImageDefault = false;
            }
        }
        /// <summary>
        /// Null here means either that no image exists or that the image is not yet resolved. The
        /// reference field tells the two cases apart.
        /// </summary>
        private Artech.Genexus.Common.Objects.Image m_SearchButtonImage;
        /// <summary>
        /// The only part of the image that SaveTo writes and LoadFrom reads.
        /// </summary>
        private KBObjectReference m_SearchButtonImageReference;

        /// <summary>
        /// Read-only. It is filled either by the image setter or, lazily, from the reference. After
        /// a LoadFrom it stays null until it is first read, and only if a reference was loaded.
        /// </summary>
        public string SearchButtonImageName
        {
            get
            {
                // The name is resolved separately from the Image, so reading only the name never
                // loads the Image object.
                if (m_SearchButtonImageName == null && m_SearchButtonImageReference != null)
                {
                    // GetName asks the reference for the name in the model reached through Parent,
                    // so a missing Parent throws here as in the image getter.
                    m_SearchButtonImageName = m_SearchButtonImageReference.GetName(Settings.Model);
                }
                return m_SearchButtonImageName;
            }
        }
        /// <summary>
        /// The name can be cached while m_SearchButtonImage is still null, and the reverse can also
        /// happen. The two caches fill independently.
        /// </summary>
        private string m_SearchButtonImageName;
        /// <summary>
        /// One flag covers the Image, its reference and its name. SaveTo pairs it with the
        /// reference field.
        /// </summary>
        private bool m_IsSearchButtonImageDefault;

        public string FirstButtonCaption
        {
            get { return m_FirstButtonCaption; }
            set { m_FirstButtonCaption = value; m_IsFirstButtonCaptionDefault = false; }
        }
        private string m_FirstButtonCaption;
        private bool m_IsFirstButtonCaptionDefault;

        public string FirstButtonTooltip
        {
            get { return m_FirstButtonTooltip; }
            set { m_FirstButtonTooltip = value; m_IsFirstButtonTooltipDefault = false; }
        }
        private string m_FirstButtonTooltip;
        private bool m_IsFirstButtonTooltipDefault;

        /// <summary>
        /// Follows the same lazy-resolve and cache rule as SearchButtonImage.
        /// </summary>
        public Artech.Genexus.Common.Objects.Image FirstButtonImage
        {
            get
            {
                if (m_FirstButtonImage == null && m_FirstButtonImageReference != null)
                {
                    m_FirstButtonImage = (Artech.Genexus.Common.Objects.Image)m_FirstButtonImageReference.GetKBObject(Settings.Model);
                }
                return m_FirstButtonImage;
            }
            set
            {
                // Setting null clears the image and its reference. Since SaveAttribute skips
                // nulls, a later SaveTo writes no FirstButtonImageReference at all, although the
                // flag says the value was changed.
                m_FirstButtonImage = value;
                m_FirstButtonImageReference = value != null ? new KBObjectReference(value) : null;
                m_FirstButtonImageName = value != null ? value.Name : null;
                m_IsFirstButtonImageDefault = false;
            }
        }
        private Artech.Genexus.Common.Objects.Image m_FirstButtonImage;
        private KBObjectReference m_FirstButtonImageReference;

        public string FirstButtonImageName
        {
            get
            {
                if (m_FirstButtonImageName == null && m_FirstButtonImageReference != null)
                {
                    // Parent is needed only when the name is not yet cached and a reference
                    // exists. Otherwise the getter returns at once.
                    m_FirstButtonImageName = m_FirstButtonImageReference.GetName(Settings.Model);
                }
                return m_FirstButtonImageName;
            }
        }
        private string m_FirstButtonImageName;
        private bool m_IsFirstButtonImageDefault;

        /// <summary>
        /// Follows the same lazy-resolve and cache rule as SearchButtonImage. It holds the image
        /// shown while the button is disabled.
        /// </summary>
        public Artech.Genexus.Common.Objects.Image FirstButtonDisableImage
        {
            get
            {
                if (m_FirstButtonDisableImage == null && m_FirstButtonDisableImageReference != null)
                {
                    m_FirstButtonDisableImage = (Artech.Genexus.Common.Objects.Image)m_FirstButtonDisableImageReference.GetKBObject(Settings.Model);
                }
                return m_FirstButtonDisableImage;
            }
            set
            {
                m_FirstButtonDisableImage = value;
                m_FirstButtonDisableImageReference = value != null ? new KBObjectReference(value) : null;
                // Kept apart from FirstButtonImage. Each state of the button has its own Image,
                // reference and name, and setting one leaves the other unchanged.
                m_FirstButtonDisableImageName = value != null ? value.Name : null;
                m_IsFirstButtonDisableImageDefault = false;
            }
        }
        private Artech.Genexus.Common.Objects.Image m_FirstButtonDisableImage;
        private KBObjectReference m_FirstButtonDisableImageReference;

        public string FirstButtonDisableImageName
        {
            get
            {
                if (m_FirstButtonDisableImageName == null && m_FirstButtonDisableImageReference != null)
                {
                    m_FirstButtonDisableImageName = m_FirstButtonDisableImageReference.GetName(Settings.Model);
                }
                return m_FirstButtonDisableImageName;
            }
        }
        private string m_FirstButtonDisableImageName;
        private bool m_IsFirstButtonDisableImageDefault;

        public string LastButtonCaption
        {
            get { return m_LastButtonCaption; }
            set { m_LastButtonCaption = value; m_IsLastButtonCaptionDefault = false; }
        }
        private string m_LastButtonCaption;
        private bool m_IsLastButtonCaptionDefault;

        public string LastButtonTooltip
        {
            get { return m_LastButtonTooltip; }
            set { m_LastButtonTooltip = value; m_IsLastButtonTooltipDefault = false; }
        }
        private string m_LastButtonTooltip;
        private bool m_IsLastButtonTooltipDefault;

        public Artech.Genexus.Common.Objects.Image LastButtonImage
        {
            get
            {
                // Once cached, the Image is returned even if the reference would now resolve to
                // something else. Only the setter, or Initialize (which LoadFrom runs), replaces
                // it.
                if (m_LastButtonImage == null && m_LastButtonImageReference != null)
                {
                    m_LastButtonImage = (Artech.Genexus.Common.Objects.Image)m_LastButtonImageReference.GetKBObject(Settings.Model);
                }
                return m_LastButtonImage;
            }
            set
            {
                // Nothing else in the class writes the cached Image except this setter, the getter
                // and Initialize.
                m_LastButtonImage = value;
                m_LastButtonImageReference = value != null ? new KBObjectReference(value) : null;
                m_LastButtonImageName = value != null ? value.Name : null;
                m_IsLastButtonImageDefault = false;
            }
        }
        private Artech.Genexus.Common.Objects.Image m_LastButtonImage;
        private KBObjectReference m_LastButtonImageReference;

        public string LastButtonImageName
        {
            get
            {
                if (m_LastButtonImageName == null && m_LastButtonImageReference != null)
                {
                    m_LastButtonImageName = m_LastButtonImageReference.GetName(Settings.Model);
                }
                return m_LastButtonImageName;
            }
        }
        private string m_LastButtonImageName;
        private bool m_IsLastButtonImageDefault;

        public Artech.Genexus.Common.Objects.Image LastButtonDisableImage
        {
            get
            {
                if (m_LastButtonDisableImage == null && m_LastButtonDisableImageReference != null)
                {
                    m_LastButtonDisableImage = (Artech.Genexus.Common.Objects.Image)m_LastButtonDisableImageReference.GetKBObject(Settings.Model);
                }
                return m_LastButtonDisableImage;
            }
            set
            {
                m_LastButtonDisableImage = value;
                m_LastButtonDisableImageReference = value != null ? new KBObjectReference(value) : null;
                m_LastButtonDisableImageName = value != null ? value.Name : null;
                m_IsLastButtonDisableImageDefault = false;
            }
        }
        private Artech.Genexus.Common.Objects.Image m_LastButtonDisableImage;
        private KBObjectReference m_LastButtonDisableImageReference;

        public string LastButtonDisableImageName
        {
            get
            {
                if (m_LastButtonDisableImageName == null && m_LastButtonDisableImageReference != null)
                {
                    m_LastButtonDisableImageName = m_LastButtonDisableImageReference.GetName(Settings.Model);
                }
                return m_LastButtonDisableImageName;
            }
        }
        private string m_LastButtonDisableImageName;
        private bool m_IsLastButtonDisableImageDefault;

        public string NextButtonCaption
        {
            get { return m_NextButtonCaption; }
            set { m_NextButtonCaption = value; m_IsNextButtonCaptionDefault = false; }
        }
        private string m_NextButtonCaption;
        private bool m_IsNextButtonCaptionDefault;

        public string NextButtonTooltip
        {
            get { return m_NextButtonTooltip; }
            set { m_NextButtonTooltip = value; m_IsNextButtonTooltipDefault = false; }
        }
        private string m_NextButtonTooltip;
        private bool m_IsNextButtonTooltipDefault;

        public Artech.Genexus.Common.Objects.Image NextButtonImage
        {
            get
            {
                if (m_NextButtonImage == null && m_NextButtonImageReference != null)
                {
                    m_NextButtonImage = (Artech.Genexus.Common.Objects.Image)m_NextButtonImageReference.GetKBObject(Settings.Model);
                }
                return m_NextButtonImage;
            }
            set
            {
                // Example: setting an Image named "Next" stores a reference built from it, the
                // name "Next" and a false flag. Setting null afterwards leaves all three fields
                // null and the flag still false.
                m_NextButtonImage = value;
                m_NextButtonImageReference = value != null ? new KBObjectReference(value) : null;
                m_NextButtonImageName = value != null ? value.Name : null;
                m_IsNextButtonImageDefault = false;
            }
        }
        private Artech.Genexus.Common.Objects.Image m_NextButtonImage;
        private KBObjectReference m_NextButtonImageReference;

        public string NextButtonImageName
        {
            get
            {
                // If this name is read before NextButtonImage, the name and the Image are looked
                // up separately, and each is cached on its own.
                if (m_NextButtonImageName == null && m_NextButtonImageReference != null)
                {
                    m_NextButtonImageName = m_NextButtonImageReference.GetName(Settings.Model);
                }
                return m_NextButtonImageName;
            }
        }
        private string m_NextButtonImageName;
        private bool m_IsNextButtonImageDefault;

        public Artech.Genexus.Common.Objects.Image NextButtonDisableImage
        {
            get
            {
                if (m_NextButtonDisableImage == null && m_NextButtonDisableImageReference != null)
                {
                    m_NextButtonDisableImage = (Artech.Genexus.Common.Objects.Image)m_NextButtonDisableImageReference.GetKBObject(Settings.Model);
                }
                return m_NextButtonDisableImage;
            }
            set
            {
                m_NextButtonDisableImage = value;
                m_NextButtonDisableImageReference = value != null ? new KBObjectReference(value) : null;
                m_NextButtonDisableImageName = value != null ? value.Name : null;
                m_IsNextButtonDisableImageDefault = false;
            }
        }
        private Artech.Genexus.Common.Objects.Image m_NextButtonDisableImage;
        private KBObjectReference m_NextButtonDisableImageReference;

        public string NextButtonDisableImageName
        {
            get
            {
                if (m_NextButtonDisableImageName == null && m_NextButtonDisableImageReference != null)
                {
                    m_NextButtonDisableImageName = m_NextButtonDisableImageReference.GetName(Settings.Model);
                }
                return m_NextButtonDisableImageName;
            }
        }
        private string m_NextButtonDisableImageName;
        private bool m_IsNextButtonDisableImageDefault;

        public string PreviousButtonCaption
        {
            get { return m_PreviousButtonCaption; }
            set { m_PreviousButtonCaption = value; m_IsPreviousButtonCaptionDefault = false; }
        }
        private string m_PreviousButtonCaption;
        private bool m_IsPreviousButtonCaptionDefault;

        public string PreviousButtonTooltip
        {
            get { return m_PreviousButtonTooltip; }
            set { m_PreviousButtonTooltip = value; m_IsPreviousButtonTooltipDefault = false; }
        }
        private string m_PreviousButtonTooltip;
        private bool m_IsPreviousButtonTooltipDefault;

        public Artech.Genexus.Common.Objects.Image PreviousButtonImage
        {
            get
            {
                if (m_PreviousButtonImage == null && m_PreviousButtonImageReference != null)
                {
                    // Clone reads this getter. Cloning an element that was loaded with a
                    // reference, but whose image was never read, therefore performs this lookup
                    // and needs Parent.
                    m_PreviousButtonImage = (Artech.Genexus.Common.Objects.Image)m_PreviousButtonImageReference.GetKBObject(Settings.Model);
                }
                return m_PreviousButtonImage;
            }
            set
            {
                m_PreviousButtonImage = value;
                m_PreviousButtonImageReference = value != null ? new KBObjectReference(value) : null;
                m_PreviousButtonImageName = value != null ? value.Name : null;
                m_IsPreviousButtonImageDefault = false;
            }
        }
        private Artech.Genexus.Common.Objects.Image m_PreviousButtonImage;
        private KBObjectReference m_PreviousButtonImageReference;

        public string PreviousButtonImageName
        {
            get
            {
                if (m_PreviousButtonImageName == null && m_PreviousButtonImageReference != null)
                {
                    m_PreviousButtonImageName = m_PreviousButtonImageReference.GetName(Settings.Model);
                }
                return m_PreviousButtonImageName;
            }
        }
        private string m_PreviousButtonImageName;
        private bool m_IsPreviousButtonImageDefault;

        /// <summary>
        /// Clone copies this image through its getter, which may resolve it from the reference
        /// first.
        /// </summary>
        public Artech.Genexus.Common.Objects.Image PreviousButtonDisableImage
        {
            get
            {
                if (m_PreviousButtonDisableImage == null && m_PreviousButtonDisableImageReference != null)
                {
                    m_PreviousButtonDisableImage = (Artech.Genexus.Common.Objects.Image)m_PreviousButtonDisableImageReference.GetKBObject(Settings.Model);
                }
                return m_PreviousButtonDisableImage;
            }
            set
            {
                m_PreviousButtonDisableImage = value;
                m_PreviousButtonDisableImageReference = value != null ? new KBObjectReference(value) : null;
                m_PreviousButtonDisableImageName = value != null ? value.Name : null;
                m_IsPreviousButtonDisableImageDefault = false;
            }
        }
        private Artech.Genexus.Common.Objects.Image m_PreviousButtonDisableImage;
        private KBObjectReference m_PreviousButtonDisableImageReference;

        public string PreviousButtonDisableImageName
        {
            get
            {
                if (m_PreviousButtonDisableImageName == null && m_PreviousButtonDisableImageReference != null)
                {
                    m_PreviousButtonDisableImageName = m_PreviousButtonDisableImageReference.GetName(Settings.Model);
                }
                return m_PreviousButtonDisableImageName;
            }
        }
        private string m_PreviousButtonDisableImageName;
        private bool m_IsPreviousButtonDisableImageDefault;


        /// <summary>
        /// Refreshed from the element on both load and save. It is not copied by Clone.
        /// </summary>
        public string InternalPath
        {
            // Set by LoadFrom and SaveTo from the element and assignable from inside the assembly.
            // Initialize leaves it unchanged.
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }
        private string m_InternalPath;

        #endregion


        #region Serialization

        /// <summary>
        /// Replaces the whole state with what is stored in the element. Initialize runs first, so a
        /// property the element does not hold starts again from its constructor value.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // The comparison is ordinal, so "wwgrid" or "WWGrid " is rejected with the exception
            // below.
            if (element.Type != "WWGrid")
            {
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "WWGrid"));
            }
            // Resets the image caches to null. Only the references are read below, so the Image
            // objects and their names are resolved later, on first access through the getters.
            Initialize();
            // Copies the element's name as it is. Apart from Initialize, only this method writes
            // the field.
            m_ElementName = element.Name;
            // Each setting takes two reads under the same key: the value, through the typed
            // GetPropertyValue, and the flag, from IsPropertyDefault. The flag decides whether
            // SaveTo later writes the value; no comparison with the value is made.
            m_ActionsLayout = element.Attributes.GetPropertyValue<string>("ActionsLayout");
            m_IsActionsLayoutDefault = element.Attributes.IsPropertyDefault("ActionsLayout");
            // The key text here must match the key SaveTo uses exactly, including case.
            m_CellSpacing = element.Attributes.GetPropertyValue<int>("CellSpacing");
            m_IsCellSpacingDefault = element.Attributes.IsPropertyDefault("CellSpacing");
            m_CellPadding = element.Attributes.GetPropertyValue<int>("CellPadding");
            m_IsCellPaddingDefault = element.Attributes.IsPropertyDefault("CellPadding");
            m_Page = element.Attributes.GetPropertyValue<int>("Page");
            m_IsPageDefault = element.Attributes.IsPropertyDefault("Page");
            m_CustomRender = element.Attributes.GetPropertyValue<string>("CustomRender");
            m_IsCustomRenderDefault = element.Attributes.IsPropertyDefault("CustomRender");
            m_SaveGridState = element.Attributes.GetPropertyValue<bool>("SaveGridState");
            m_IsSaveGridStateDefault = element.Attributes.IsPropertyDefault("SaveGridState");
            m_DisplayPageCount = element.Attributes.GetPropertyValue<bool>("DisplayPageCount");
            m_IsDisplayPageCountDefault = element.Attributes.IsPropertyDefault("DisplayPageCount");
            // The stored keys "scroll", "height" and "width" are lower-case. They must stay
            // identical to the keys in SaveTo, or saved values will not load back.
            m_Scroll = element.Attributes.GetPropertyValue<bool>("scroll");
            m_IsScrollDefault = element.Attributes.IsPropertyDefault("scroll");
            m_Height = element.Attributes.GetPropertyValue<string>("height");
            m_IsHeightDefault = element.Attributes.IsPropertyDefault("height");
            m_Width = element.Attributes.GetPropertyValue<string>("width");
            m_IsWidthDefault = element.Attributes.IsPropertyDefault("width");
            m_AutomaticRefresh = element.Attributes.GetPropertyValue<bool>("AutomaticRefresh");
            m_IsAutomaticRefreshDefault = element.Attributes.IsPropertyDefault("AutomaticRefresh");
            // If the element gives back null for a caption, the field becomes null and replaces
            // the key text that Initialize set.
            m_SearchButtonCaption = element.Attributes.GetPropertyValue<string>("SearchButtonCaption");
            m_IsSearchButtonCaptionDefault = element.Attributes.IsPropertyDefault("SearchButtonCaption");
            m_SearchButtonTooltip = element.Attributes.GetPropertyValue<string>("SearchButtonTooltip");
            m_IsSearchButtonTooltipDefault = element.Attributes.IsPropertyDefault("SearchButtonTooltip");
            // Only the reference is stored for each image. The Image object and its name are never
            // serialized and are rebuilt from the reference on demand.
            m_SearchButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("SearchButtonImageReference");
            m_IsSearchButtonImageDefault = element.Attributes.IsPropertyDefault("SearchButtonImage");
            m_FirstButtonCaption = element.Attributes.GetPropertyValue<string>("FirstButtonCaption");
            m_IsFirstButtonCaptionDefault = element.Attributes.IsPropertyDefault("FirstButtonCaption");
            m_FirstButtonTooltip = element.Attributes.GetPropertyValue<string>("FirstButtonTooltip");
            m_IsFirstButtonTooltipDefault = element.Attributes.IsPropertyDefault("FirstButtonTooltip");
            // Initialize, run above, has already cleared the cached Image and name. Without that
            // step, a second load would keep returning the earlier Image, because the getters
            // resolve only while the cache is null.
            m_FirstButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("FirstButtonImageReference");
            m_IsFirstButtonImageDefault = element.Attributes.IsPropertyDefault("FirstButtonImage");
            m_FirstButtonDisableImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("FirstButtonDisableImageReference");
            m_IsFirstButtonDisableImageDefault = element.Attributes.IsPropertyDefault("FirstButtonDisableImage");
            m_LastButtonCaption = element.Attributes.GetPropertyValue<string>("LastButtonCaption");
            m_IsLastButtonCaptionDefault = element.Attributes.IsPropertyDefault("LastButtonCaption");
            m_LastButtonTooltip = element.Attributes.GetPropertyValue<string>("LastButtonTooltip");
            m_IsLastButtonTooltipDefault = element.Attributes.IsPropertyDefault("LastButtonTooltip");
            m_LastButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("LastButtonImageReference");
            m_IsLastButtonImageDefault = element.Attributes.IsPropertyDefault("LastButtonImage");
            m_LastButtonDisableImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("LastButtonDisableImageReference");
            m_IsLastButtonDisableImageDefault = element.Attributes.IsPropertyDefault("LastButtonDisableImage");
            m_NextButtonCaption = element.Attributes.GetPropertyValue<string>("NextButtonCaption");
            m_IsNextButtonCaptionDefault = element.Attributes.IsPropertyDefault("NextButtonCaption");
            m_NextButtonTooltip = element.Attributes.GetPropertyValue<string>("NextButtonTooltip");
            m_IsNextButtonTooltipDefault = element.Attributes.IsPropertyDefault("NextButtonTooltip");
            m_NextButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("NextButtonImageReference");
            m_IsNextButtonImageDefault = element.Attributes.IsPropertyDefault("NextButtonImage");
            m_NextButtonDisableImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("NextButtonDisableImageReference");
            m_IsNextButtonDisableImageDefault = element.Attributes.IsPropertyDefault("NextButtonDisableImage");
            m_PreviousButtonCaption = element.Attributes.GetPropertyValue<string>("PreviousButtonCaption");
            m_IsPreviousButtonCaptionDefault = element.Attributes.IsPropertyDefault("PreviousButtonCaption");
            m_PreviousButtonTooltip = element.Attributes.GetPropertyValue<string>("PreviousButtonTooltip");
            m_IsPreviousButtonTooltipDefault = element.Attributes.IsPropertyDefault("PreviousButtonTooltip");
            m_PreviousButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("PreviousButtonImageReference");
            m_IsPreviousButtonImageDefault = element.Attributes.IsPropertyDefault("PreviousButtonImage");
            m_PreviousButtonDisableImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("PreviousButtonDisableImageReference");
            // Only references are set here, and no Image lookup happens during a load, so LoadFrom
            // itself does not need Parent.
            m_IsPreviousButtonDisableImageDefault = element.Attributes.IsPropertyDefault("PreviousButtonDisableImage");
        }

        /// <summary>
        /// Writes only the values the user changed. Default or null values are left out of the
        /// element, so that reading it back reports them as default.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // The same ordinal type check as in LoadFrom.
            if (element.Type != "WWGrid")
            {
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "WWGrid"));
            }
            // Clears whatever the element held before. A value that has gone back to its default
            // is then absent, rather than left over from an earlier save.
            element.Initialize();
            // This flag marks the writes below as part of serialization. It is set and cleared
            // with the silent calls, and it is reset only after the last attribute has been
            // written.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            // Each call passes the field, not the property, so no image is resolved and no Parent
            // is needed during a save.
            SaveAttribute(element, "ActionsLayout", m_ActionsLayout, m_IsActionsLayoutDefault);
            SaveAttribute(element, "CellSpacing", m_CellSpacing, m_IsCellSpacingDefault);
            SaveAttribute(element, "CellPadding", m_CellPadding, m_IsCellPaddingDefault);
            SaveAttribute(element, "Page", m_Page, m_IsPageDefault);
            SaveAttribute(element, "CustomRender", m_CustomRender, m_IsCustomRenderDefault);
            SaveAttribute(element, "SaveGridState", m_SaveGridState, m_IsSaveGridStateDefault);
            SaveAttribute(element, "DisplayPageCount", m_DisplayPageCount, m_IsDisplayPageCountDefault);
            SaveAttribute(element, "scroll", m_Scroll, m_IsScrollDefault);
            SaveAttribute(element, "height", m_Height, m_IsHeightDefault);
            SaveAttribute(element, "width", m_Width, m_IsWidthDefault);
            SaveAttribute(element, "AutomaticRefresh", m_AutomaticRefresh, m_IsAutomaticRefreshDefault);
            SaveAttribute(element, "SearchButtonCaption", m_SearchButtonCaption, m_IsSearchButtonCaptionDefault);
            SaveAttribute(element, "SearchButtonTooltip", m_SearchButtonTooltip, m_IsSearchButtonTooltipDefault);
            // Images are saved by their reference only, and a cached Image or name is never
            // written. An image that was loaded but never read saves the reference it was loaded
            // with.
            SaveAttribute(element, "SearchButtonImageReference", m_SearchButtonImageReference, m_IsSearchButtonImageDefault);
            SaveAttribute(element, "FirstButtonCaption", m_FirstButtonCaption, m_IsFirstButtonCaptionDefault);
            SaveAttribute(element, "FirstButtonTooltip", m_FirstButtonTooltip, m_IsFirstButtonTooltipDefault);
            SaveAttribute(element, "FirstButtonImageReference", m_FirstButtonImageReference, m_IsFirstButtonImageDefault);
            SaveAttribute(element, "FirstButtonDisableImageReference", m_FirstButtonDisableImageReference, m_IsFirstButtonDisableImageDefault);
            SaveAttribute(element, "LastButtonCaption", m_LastButtonCaption, m_IsLastButtonCaptionDefault);
            SaveAttribute(element, "LastButtonTooltip", m_LastButtonTooltip, m_IsLastButtonTooltipDefault);
            SaveAttribute(element, "LastButtonImageReference", m_LastButtonImageReference, m_IsLastButtonImageDefault);
            SaveAttribute(element, "LastButtonDisableImageReference", m_LastButtonDisableImageReference, m_IsLastButtonDisableImageDefault);
            SaveAttribute(element, "NextButtonCaption", m_NextButtonCaption, m_IsNextButtonCaptionDefault);
            SaveAttribute(element, "NextButtonTooltip", m_NextButtonTooltip, m_IsNextButtonTooltipDefault);
            SaveAttribute(element, "NextButtonImageReference", m_NextButtonImageReference, m_IsNextButtonImageDefault);
            SaveAttribute(element, "NextButtonDisableImageReference", m_NextButtonDisableImageReference, m_IsNextButtonDisableImageDefault);
            SaveAttribute(element, "PreviousButtonCaption", m_PreviousButtonCaption, m_IsPreviousButtonCaptionDefault);
            SaveAttribute(element, "PreviousButtonTooltip", m_PreviousButtonTooltip, m_IsPreviousButtonTooltipDefault);
            SaveAttribute(element, "PreviousButtonImageReference", m_PreviousButtonImageReference, m_IsPreviousButtonImageDefault);
            SaveAttribute(element, "PreviousButtonDisableImageReference", m_PreviousButtonDisableImageReference, m_IsPreviousButtonDisableImageDefault);
            // Taken after the element is written, so the path matches the element in its saved
            // state.
            InternalPath = element.InternalPath;
            // The marker is cleared with the silent call, the same way it was set before the
            // writes.
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }
        /// <summary>
        /// Skips a value when it is marked default or when it is null. A cleared image, whose
        /// reference is null, is therefore not written, and it reads back as unset.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // Both conditions must hold. Example: Page set to 20 gives a false flag and a boxed
            // 20, so it is written. A Page never set keeps its true flag and is skipped. A
            // CustomRender set to null is skipped, even though its flag is false.
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        #endregion

        /// <summary>
        /// Builds a copy by going through the public setters, so every copied property is marked as
        /// non-default in the copy, even where it was a default here. A later SaveTo on the copy
        /// therefore writes every non-null value. ElementName, Parent and InternalPath are not
        /// copied.
        /// </summary>
        public SettingsWWGridElement Clone()
        {
            // The constructor runs first, so any property not listed keeps its built-in value and
            // flag, and the initializer then runs each setter in the order listed. The copy shares
            // the same Image objects, with fresh references built from them. Reading an image here
            // needs Parent when a reference exists but the Image is not yet cached.
            return new SettingsWWGridElement()
            {
                ActionsLayout = this.ActionsLayout,
                CellSpacing = this.CellSpacing,
                CellPadding = this.CellPadding,
                Page = this.Page,
                CustomRender = this.CustomRender,
                SaveGridState = this.SaveGridState,
                DisplayPageCount = this.DisplayPageCount,
                Scroll = this.Scroll,
                Height = this.Height,
                Width = this.Width,
                AutomaticRefresh = this.AutomaticRefresh,
                SearchButtonCaption = this.SearchButtonCaption,
                SearchButtonTooltip = this.SearchButtonTooltip,
                SearchButtonImage = this.SearchButtonImage,
                FirstButtonCaption = this.FirstButtonCaption,
                FirstButtonTooltip = this.FirstButtonTooltip,
                FirstButtonImage = this.FirstButtonImage,
                FirstButtonDisableImage = this.FirstButtonDisableImage,
                LastButtonCaption = this.LastButtonCaption,
                LastButtonTooltip = this.LastButtonTooltip,
                LastButtonImage = this.LastButtonImage,
                LastButtonDisableImage = this.LastButtonDisableImage,
                NextButtonCaption = this.NextButtonCaption,
                NextButtonTooltip = this.NextButtonTooltip,
                NextButtonImage = this.NextButtonImage,
                NextButtonDisableImage = this.NextButtonDisableImage,
                PreviousButtonCaption = this.PreviousButtonCaption,
                PreviousButtonTooltip = this.PreviousButtonTooltip,
                PreviousButtonImage = this.PreviousButtonImage,
                PreviousButtonDisableImage = this.PreviousButtonDisableImage,
            };
        }

        /// <summary>
        /// The explicit interface member returns the same copy as the public Clone.
        /// </summary>
        IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// This element has no children. An empty path returns this element. Any other path throws,
        /// and it names the first segment it could not resolve, for example "Child 'X' not found".
        /// </summary>
        internal object GetElement(List<string> path)
        {
            // Only the empty path resolves, because this element has no children.
            if (path.Count == 0)
            {
                return this;
            }

            // Only the first segment goes into the message, and later segments are not examined.
            // For example, the path ["A","B"] names 'A'.
            string childName = path[0];
            // GetType() is formatted as the full type name, so the message names the
            // namespace-qualified class.
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
        }

        /// <summary>
        /// The text is fixed, whatever ElementName holds.
        /// </summary>
        public override string ToString()
        {
            // Every instance returns this same text, so it cannot tell two grids apart.
            // ElementName holds each element's own name.
            return "WorkWithGrid";
        }
    }
}
