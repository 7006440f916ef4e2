/*
 * Holds the choices collected by the design-system wizard (theme, layout set, color scheme, sizes,
 * images and output master page options) as public fields. TrackValue wraps a single selection and
 * records whether it has changed since its flag was last read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class DscWizardResult
    {
        public string SelectedThemeName;
        public string ActualThemeName;
        public PropertiesDefinition.DefaultUXConfiguration DefaultUX;
        public List<ImageDescription> ColoredImages;

        public List<MasterPageItemValue> MasterPageItemValues;
        public List<SizableItem> SelectedSizes;
        // This is the items from the option list the user selected.
        public TrackValue<WebLayoutSet> SelectedWebLayoutSet;
        public TrackValue<string> SelectedColorSchemeName;

        public List<LayoutItemDefinition> LayoutItemsDefinition;
        public string SelectedColorPaletteColor;
        public Dictionary<string, HtmlColorMap> SelectedColorSchemeColors;

        public List<StaticImage> Images;

        // Output Web MasterPage election
        public string OutMasterPageName;
        public string OutMasterPageDescription;
        public bool OverwriteMasterPage;

        // Ouput Wizard
        public bool SetDefaultMasterPage;
        public bool SetDefaultTheme;

        /// <summary>
        /// The constructor creates the three tracked selections and the master page value and image
        /// lists.
        /// </summary>
        public DscWizardResult()
        {
            SelectedWebLayoutSet = new TrackValue<WebLayoutSet>();
            SelectedMasterPageItem = new TrackValue<WebPanelItem>();
            SelectedColorSchemeName = new TrackValue<string>();

            MasterPageItemValues = new List<MasterPageItemValue>();

            Images = new List<StaticImage>();
        }
    }

    public class TrackValue<T>
    {
        private T m_value;
        bool m_changed;

        public T Value
        {
            get { return m_value; }
            set
            {
                // A value replacing null, or null replacing a value (Equals returns false), sets
                // the flag. Writing an equal value leaves it untouched. The setter never clears
                // the flag, so "A" then "B" then back to "A" still reports a change.
                if (m_value == null)
                {
                    if (value != null)
                        m_changed = true;
                }
                else
                    if (!m_value.Equals(value))
                        m_changed = true;

                m_value = value;
            }
        }
        /// <summary>
        /// Reading the flag consumes it. The first read after a change returns true and resets it,
        /// and a second read returns false until the value differs again.
        /// </summary>
        public bool Changed
        {
            get
            {
                if (m_changed)
                {
                    m_changed = false;
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Marks the value as changed without altering it. The assignment expression makes this
        /// always return true.
        /// </summary>
        public bool SetChanged()
        {
            return m_changed = true;
        }
    }
}
