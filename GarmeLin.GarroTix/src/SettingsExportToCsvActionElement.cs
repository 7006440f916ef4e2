/*
 * Holds the settings of an export-to-CSV action: a name format for the generated object and two
 * flags, each paired with a flag recording whether it still carries its default. LoadFrom fills
 * the values and their default flags from a pattern element of type ExportToCsvAction. SaveTo
 * writes back only the values marked non-default, so untouched settings stay absent from the
 * element. Public setters clear the default flag, which is how edits, and copies made by Clone,
 * become persistent. The IExportToCsv members expose the column-selection flag and fixed values
 * for the rest.
 */
using System;
using System.Collections.Generic;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
    // <summary>
    // Class that stores settings of the K2B Export to Csv action
    // </summary>
    public class SettingsExportToCsvActionElement : SettingsActionElement, IGarroTixSettingsElement, IExportToCsv
    {
        /// <summary>
        /// Each setting is paired with an Is...Default flag, and SaveTo writes a setting only while
        /// its flag is false, so any code that changes one of a pair must keep the other in step.
        /// </summary>
        private string m_GeneratedObjectNameFormat;
        private bool m_IsGeneratedObjectNameFormatDefault;
        private bool m_SelectedColumnsOnly;
        private bool m_IsSelectedColumnsOnlyDefault;
        private bool m_ColumnTitlesRow;
        private bool m_IsColumnTitlesRowDefault;


        /// <summary>
        /// Creates an ExportToCsvForm settings element
        /// </summary>
        public SettingsExportToCsvActionElement()
        {
            Initialize();
        }

        /// <summary>
        /// Resets the inherited action settings through the base call, then each local setting to
        /// its default with its flag marked default; LoadFrom calls it again, so a reused instance
        /// drops values from an earlier load.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Defaults: an empty object name format, SelectedColumnsOnly off and ColumnTitlesRow
            // on.
            m_GeneratedObjectNameFormat = "";
            m_IsGeneratedObjectNameFormatDefault = true;
            m_SelectedColumnsOnly = false;
            m_IsSelectedColumnsOnlyDefault = true;
            m_ColumnTitlesRow = true;
            m_IsColumnTitlesRowDefault = true;
        }

        /// <summary>
        /// Gets/Sets the GeneratedObjectNameFormat
        /// </summary>
        public string GeneratedObjectNameFormat
        {
            get { return m_GeneratedObjectNameFormat; }
            set
            {
                m_GeneratedObjectNameFormat = value;
                // Any assignment counts as an explicit choice, even one equal to the default, so
                // the value is written on the next SaveTo; assigning null is the exception,
                // because SaveAttribute skips null values.
                m_IsGeneratedObjectNameFormatDefault = false;
            }
        }

        /// <summary>
        /// Gets/Sets the SelectedColumnsOnly
        /// </summary>
        public bool SelectedColumnsOnly
        {
            get { return m_SelectedColumnsOnly; }
            set
            {
                m_SelectedColumnsOnly = value;
                m_IsSelectedColumnsOnlyDefault = false;
            }
        }

        /// <summary>
        /// Gets/Sets the ColumnTitlesRow
        /// </summary>
        public bool ColumnTitlesRow
        {
            get { return m_ColumnTitlesRow; }
            set
            {
                m_ColumnTitlesRow = value;
                m_IsColumnTitlesRowDefault = false;
            }
        }
        
        /// <summary>
        /// Loads a ExportToCsvForm settings element from a given element.
        /// </summary>
        /// <param name="element">
        /// Element containing the information to load.
        /// </param>
        internal override void LoadFrom(PatternInstanceElement element)
        {
            this.InternalPath = element.InternalPath;

            if (element == null)
                throw new ArgumentNullException("element");

            if (element.Type != "ExportToCsvAction")
                throw new PatternInstanceException(string.Format(
                    "Objects of class '{0}' can only be loaded from elements of type '{1}'",
                    GetType().FullName, "ExportToCsvAction"));

            // Initialize runs before base.LoadFrom so inherited and local fields start from
            // defaults; each local value and its default flag are then read from the element's
            // attributes.
            Initialize();
            base.LoadFrom(element);
            m_ElementName = element.Name;

            // Value and default flag are read separately, so a value taken from a property that is
            // still default on the element stays marked default and is not written back by SaveTo.
            m_GeneratedObjectNameFormat = element.Attributes.GetPropertyValue<string>("GeneratedObjectNameFormat");
            m_IsGeneratedObjectNameFormatDefault = element.Attributes.IsPropertyDefault("GeneratedObjectNameFormat");

            m_SelectedColumnsOnly = element.Attributes.GetPropertyValue<bool>("SelectedColumnsOnly");
            m_IsSelectedColumnsOnlyDefault = element.Attributes.IsPropertyDefault("SelectedColumnsOnly");

            m_ColumnTitlesRow = element.Attributes.GetPropertyValue<bool>("ColumnTitlesRow");
            m_IsColumnTitlesRowDefault = element.Attributes.IsPropertyDefault("ColumnTitlesRow");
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

            if (element.Type != "ExportToCsvAction")
                throw new PatternInstanceException(string.Format(
                    "Objects of class '{0}' can only be saved to elements of type '{1}'",
                    GetType().FullName, "ExportToCsvAction"));

            element.Initialize();
            base.SaveTo(element);
            // The serializing marker is set without notification for the duration of the attribute
            // writes and removed again at the end of the method.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Example: after SelectedColumnsOnly = true only that attribute is written, while
            // ColumnTitlesRow, left untouched since Initialize, stays default and is not written.
            SaveAttribute(element, "GeneratedObjectNameFormat", m_GeneratedObjectNameFormat, m_IsGeneratedObjectNameFormatDefault);
            SaveAttribute(element, "SelectedColumnsOnly", m_SelectedColumnsOnly, m_IsSelectedColumnsOnlyDefault);
            SaveAttribute(element, "ColumnTitlesRow", m_ColumnTitlesRow, m_IsColumnTitlesRowDefault);

            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes an attribute only if it was set explicitly and is not null; the booleans arrive
        /// boxed and are never null, so for them only the default flag decides.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// Copies the inherited action settings and then this class's settings through the public
        /// setters, so every copied local setting is marked non-default on the clone and its SaveTo
        /// writes all three, even where the source held defaults.
        /// </summary>
        public SettingsExportToCsvActionElement Clone()
        {
            SettingsExportToCsvActionElement clone = new SettingsExportToCsvActionElement();

            clone.Caption = Caption;
            clone.Tooltip = Tooltip;
            clone.Layout = Layout;
            clone.DefaultMode = DefaultMode;
            clone.Image = Image;
            clone.DisabledImage = DisabledImage;
            clone.ImageClass = ImageClass;
            clone.AlternateText = AlternateText;
            clone.ButtonClass = ButtonClass;
            clone.EventKey = EventKey;
            clone.ShowActionOnlyIfAvailable = ShowActionOnlyIfAvailable;
            clone.ShowInExtraSmall = ShowInExtraSmall;
            clone.ShowInSmall = ShowInSmall;
            clone.ShowInMedium = ShowInMedium;
            clone.ShowInLarge = ShowInLarge;

            clone.GeneratedObjectNameFormat = GeneratedObjectNameFormat;
            clone.SelectedColumnsOnly = SelectedColumnsOnly;
            clone.ColumnTitlesRow = ColumnTitlesRow;

            return clone;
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

        public override string ToString()
        {
            return "Export to CSV";
        }


        // Interface implementation
        public bool UseColumnSelectionInExport { get { return SelectedColumnsOnly; } }
        /// <summary>
        /// Together with UseColumnSelectionInExport above, which mirrors SelectedColumnsOnly, these
        /// interface members return fixed values: no Excel file path, no context header, not a main
        /// program and no export layout.
        /// </summary>
        public string ExcelFilePath { get { return null; } }
        public bool ShowContextHeader { get { return false; } }
        public bool MainProgram { get { return false; } }
        public Procedure ExportLayout { get { return null; } }
    }
}
