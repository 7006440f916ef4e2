/*
 * Holds the settings of a report action: main-program and pop-up options, the pop-up window size
 * and a report layout procedure, each paired with a flag recording whether it still has its
 * default. LoadFrom reads values and flags from a pattern element of type ReportAction but stores
 * the layout only as a reference. The layout procedure and its name are resolved from that
 * reference through Settings.Model on first access and then cached. SaveTo writes only values that
 * were set explicitly and are not null, and Clone copies through the public setters, which clears
 * the default flags on the copy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
    // <summary>
    // Class that stores settings of the K2B report action element
    // </summary>
    public class SettingsReportActionElement : SettingsActionElement, IGarroTixSettingsElement
    {
        /// <summary>
        /// Each setting is paired with an Is...Default flag; SaveTo writes a setting only while its
        /// flag is false, so every change to a value must also update its flag.
        /// </summary>
        private bool m_MainProgram;
        private bool m_IsMainProgramDefault;

        private bool m_GenerateInPopUp;
        private bool m_IsGenerateInPopUpDefault;

        private bool m_PopUpAutoresize;
        private bool m_IsPopUpAutoresizeDefault;

        private int m_PopUpWindowHeight;
        private bool m_IsPopUpWindowHeightDefault;

        private int m_PopUpWindowWidth;
        private bool m_IsPopUpWindowWidthDefault;

        /// <summary>
        /// The layout is kept in three forms: the procedure, the reference that SaveTo writes, and
        /// the name. The setter fills all three together, while LoadFrom fills only the reference
        /// and leaves the others to be resolved lazily.
        /// </summary>
        private Procedure m_ReportLayout;
        private KBObjectReference m_ReportLayoutReference;
        private string m_ReportLayoutName;
        private bool m_IsReportLayoutDefault;

        /// <summary>
        /// Creates a report action settings element
        /// </summary>
        public SettingsReportActionElement()
        {
            Initialize();
        }

        /// <summary>
        /// Resets every setting to its default and clears the cached layout procedure and name;
        /// because LoadFrom calls it first, the lazy getters then resolve from the newly loaded
        /// reference and not from a stale cache.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            m_MainProgram = false;
            m_IsMainProgramDefault = true;
            m_GenerateInPopUp = true;
            m_IsGenerateInPopUpDefault = true;
            m_PopUpAutoresize = true;
            m_IsPopUpAutoresizeDefault = true;
            // Default pop-up size is 430 high by 650 wide.
            m_PopUpWindowHeight = 430;
            m_IsPopUpWindowHeightDefault = true;
            m_PopUpWindowWidth = 650;
            m_IsPopUpWindowWidthDefault = true;
            m_ReportLayout = null;
            m_ReportLayoutReference = null;
            m_ReportLayoutName = null;
            m_IsReportLayoutDefault = true;
        }

        /// <summary>
        /// Gets/Sets the MainProgram
        /// </summary>
        public bool MainProgram
        {
            get { return m_MainProgram; }
            set
            {
                m_MainProgram = value;
                // Any assignment counts as an explicit choice and is written on the next SaveTo,
                // even when it equals the default.
                m_IsMainProgramDefault = false;
            }
        }

        /// <summary>
        /// Gets/Sets the GenerateInPopUp
        /// </summary>
        public bool GenerateInPopUp
        {
            get { return m_GenerateInPopUp; }
            set
            {
                m_GenerateInPopUp = value;
                m_IsGenerateInPopUpDefault = false;
            }
        }

        /// <summary>
        /// Gets/Sets the PopUpAutoresize
        /// </summary>
        public bool PopUpAutoresize
        {
            get { return m_PopUpAutoresize; }
            set
            {
                m_PopUpAutoresize = value;
                m_IsPopUpAutoresizeDefault = false;
            }
        }

        /// <summary>
        /// Gets/Sets the PopUpWindowHeight
        /// </summary>
        public int PopUpWindowHeight
        {
            get { return m_PopUpWindowHeight; }
            set
            {
                m_PopUpWindowHeight = value;
                m_IsPopUpWindowHeightDefault = false;
            }
        }

        /// <summary>
        /// Gets/Sets the PopUpWindowWidth
        /// </summary>
        public int PopUpWindowWidth
        {
            get { return m_PopUpWindowWidth; }
            set
            {
                m_PopUpWindowWidth = value;
                m_IsPopUpWindowWidthDefault = false;
            }
        }

        /// <summary>
        /// Gets/Sets the ReportLayout
        /// </summary>
        public Procedure ReportLayout
        {
            get
            {
                // Resolved on first read when only the reference is known, as after LoadFrom, then
                // cached; this needs Settings.Model to be reachable at that point.
                if (m_ReportLayout == null && m_ReportLayoutReference != null)
                    m_ReportLayout = (Procedure)m_ReportLayoutReference.GetKBObject(Settings.Model);
                return m_ReportLayout;
            }
            set
            {
                m_ReportLayout = value;
                // Setting null also clears the reference and the name; any assignment, null
                // included, marks the layout as non-default, though SaveAttribute then skips the
                // null reference.
                m_ReportLayoutReference = (value != null) ? new KBObjectReference(value) : null;
                m_ReportLayoutName = (value != null)? value.Name : null;
                m_IsReportLayoutDefault = false;
            }
        }

        /// <summary>
        /// Gets the name of the ReportLayout, loading it from its reference if it is necessary.
        /// </summary>
        public string ReportLayoutName
        {
            get
            {
                // When no name is cached it is obtained from the reference through Settings.Model,
                // without loading the procedure; with neither a cached name nor a reference the
                // result is null.
                if (m_ReportLayoutName == null && m_ReportLayoutReference != null)
                    m_ReportLayoutName = m_ReportLayoutReference.GetName(Settings.Model);

                return m_ReportLayoutName;
            }
        }

        /// <summary>
        /// Loads a report action settings element from a given element.
        /// </summary>
        /// <param name="element">
        /// Element containing the information to load.
        /// </param>
        internal override void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;

            if (element == null)
                throw new ArgumentNullException("element");

            if (element.Type != "ReportAction")
                throw new PatternInstanceException(string.Format(
                    "Objects of class '{0}' can only be loaded from elements of type '{1}'",
                    GetType().FullName, "ReportAction"));

            // Inherited settings are reset and loaded first, then each local value is read with
            // its own default flag.
            Initialize();
            base.LoadFrom(element);
            m_ElementName = element.Name;

            m_MainProgram = element.Attributes.GetPropertyValue<bool>("MainProgram");
            m_IsMainProgramDefault = element.Attributes.IsPropertyDefault("MainProgram");
            // The pop-up flag uses the lower-camel key generateInPopUp in both LoadFrom and
            // SaveTo, so the two keys must change together.
            m_GenerateInPopUp = element.Attributes.GetPropertyValue<bool>("generateInPopUp");
            m_IsGenerateInPopUpDefault = element.Attributes.IsPropertyDefault("generateInPopUp");
            m_PopUpAutoresize = element.Attributes.GetPropertyValue<bool>("PopUpAutoresize");
            m_IsPopUpAutoresizeDefault = element.Attributes.IsPropertyDefault("PopUpAutoresize");
            m_PopUpWindowHeight = element.Attributes.GetPropertyValue<int>("PopUpWindowHeight");
            m_IsPopUpWindowHeightDefault = element.Attributes.IsPropertyDefault("PopUpWindowHeight");
            m_PopUpWindowWidth = element.Attributes.GetPropertyValue<int>("PopUpWindowWidth");
            m_IsPopUpWindowWidthDefault = element.Attributes.IsPropertyDefault("PopUpWindowWidth");
            // Only the reference is read here; the procedure and name stay null from Initialize
            // until a getter resolves them.
            m_ReportLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ReportLayoutReference");
            m_IsReportLayoutDefault = element.Attributes.IsPropertyDefault("ReportLayout");
        }

        /// <summary>
        /// Saves the GarroTix settings element info to an pattern element.
        /// </summary>
        /// <param name="element">
        /// The pattern element.
        /// </param>
        internal override void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (element.Type != "ReportAction")
                throw new PatternInstanceException(string.Format(
                    "Objects of class '{0}' can only be saved to elements of type '{1}'",
                    GetType().FullName, "ReportAction"));

            element.Initialize();
            base.SaveTo(element);
            // The serializing marker is set without notification while the attributes are written
            // and removed once they are done.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Example: after PopUpWindowHeight = 500 only that size is written, and
            // PopUpWindowWidth keeps its default 650 and is left off the element.
            SaveAttribute(element, "MainProgram", m_MainProgram, m_IsMainProgramDefault);
            SaveAttribute(element, "generateInPopUp", m_GenerateInPopUp, m_IsGenerateInPopUpDefault);
            SaveAttribute(element, "PopUpAutoresize", m_PopUpAutoresize, m_IsPopUpAutoresizeDefault);
            SaveAttribute(element, "PopUpWindowHeight", m_PopUpWindowHeight, m_IsPopUpWindowHeightDefault);
            SaveAttribute(element, "PopUpWindowWidth", m_PopUpWindowWidth, m_IsPopUpWindowWidthDefault);
            // The layout is saved as its reference under ReportLayoutReference; a null reference
            // is skipped even when the layout was set explicitly.
            SaveAttribute(element, "ReportLayoutReference", m_ReportLayoutReference, m_IsReportLayoutDefault);

            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes an attribute only if it was set explicitly and is not null; the booleans and
        /// integers arrive boxed, so for them only the default flag decides.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// Reading ReportLayout here may resolve the layout through Settings.Model. Assigning it on
        /// the clone rebuilds the reference and name, and every setting assigned on the clone is
        /// marked non-default.
        /// </summary>
        public SettingsReportActionElement Clone()
        {
            return new SettingsReportActionElement
            {
                Caption = Caption,
                Tooltip = Tooltip,
                Layout = Layout,
                DefaultMode = DefaultMode,
                Image = Image,
                DisabledImage = DisabledImage,
                ImageClass = ImageClass,
                AlternateText = AlternateText,
                ButtonClass = ButtonClass,
                EventKey = EventKey,
                ShowActionOnlyIfAvailable = ShowActionOnlyIfAvailable,
                ShowInExtraSmall = ShowInExtraSmall,
                ShowInSmall = ShowInSmall,
                ShowInMedium = ShowInMedium,
                ShowInLarge = ShowInLarge,
                MainProgram = MainProgram,
                GenerateInPopUp = GenerateInPopUp,
                PopUpAutoresize = PopUpAutoresize,
                PopUpWindowHeight = PopUpWindowHeight,
                PopUpWindowWidth = PopUpWindowWidth,
                ReportLayout = ReportLayout,
            };
        }

        IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// This element has no children: an empty path resolves to the element itself, and any
        /// further segment throws, naming the first unresolved segment.
        /// </summary>
        internal override object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;

            string currName = path[0];
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", currName, this.GetType()));
        }

        /// <summary>
        /// Shows the element name, formatted with the current culture, instead of a fixed label.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}", ElementName);
        }
    }
}
