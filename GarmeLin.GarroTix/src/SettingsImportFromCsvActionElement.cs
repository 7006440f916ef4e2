/*
 * Holds the settings of an import-from-CSV action: an error-handling policy text and three object
 * name formats, each paired with a flag recording whether it still has its default. LoadFrom fills
 * values and flags from a pattern element of type ImportFromCsvAction. SaveTo writes back only
 * values that were set explicitly and are not null. Public setters, which Clone also goes through,
 * clear the default flags. The IImportAction members translate the policy text into an enumeration
 * value and return fixed values for the rest.
 */
using System;
using System.Collections.Generic;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
    // <summary>
    // Class that stores settings of the K2B Import from Csv action
    // </summary>
    public class SettingsImportFromCsvActionElement : SettingsActionElement, IGarroTixSettingsElement, IImportAction
    {
        /// <summary>
        /// Policy texts stored in ImportErrorManagementPolicyTxt; ImportErrorManagementPolicy maps
        /// only StopOnError to its own option and treats every other text as continue.
        /// </summary>
        public static class ImportErrorManagementPolicyTxtValue
        {
            public const string ContinueOnError = "Continue on error";
            public const string StopOnError = "Stop on error";
        }

        /// <summary>
        /// Each setting is paired with an Is...Default flag; SaveTo writes a setting only while its
        /// flag is false and its value is not null, so the two fields of a pair must change
        /// together.
        /// </summary>
        private string m_ImportErrorManagementPolicyTxt;
        private bool m_IsImportErrorManagementPolicyTxtDefault;
        private string m_GeneratedObjectNameFormat;
        private bool m_IsGeneratedObjectNameFormatDefault;
        private string m_GeneratedPreviewObjectNameFormat;
        private bool m_IsGeneratedPreviewObjectNameFormatDefault;
        private string m_GeneratedPreviewPanelObjectNameFormat;
        private bool m_IsGeneratedPreviewPanelObjectNameFormatDefault;

        /// <summary>
        /// Creates an ImportFromCsvAction settings element
        /// </summary>
        public SettingsImportFromCsvActionElement()
        {
            Initialize();
        }

        /// <summary>
        /// Resets the inherited action settings through the base call, then every local setting to
        /// its default with its flag marked default; LoadFrom calls it again before reading, so a
        /// reused instance keeps nothing from an earlier load.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Defaults: continue on error, an empty object name format, and the two preview name
            // formats, each containing the <ObjectName> token.
            m_ImportErrorManagementPolicyTxt = ImportErrorManagementPolicyTxtValue.ContinueOnError;
            m_IsImportErrorManagementPolicyTxtDefault = true;
            m_GeneratedObjectNameFormat = "";
            m_IsGeneratedObjectNameFormatDefault = true;
            m_GeneratedPreviewObjectNameFormat = "ImportFromCSVPreview<ObjectName>";
            m_IsGeneratedPreviewObjectNameFormatDefault = true;
            m_GeneratedPreviewPanelObjectNameFormat = "<ObjectName>CSVImport";
            m_IsGeneratedPreviewPanelObjectNameFormatDefault = true;
        }

        /// <summary>
        /// Gets/Sets the ImportErrorManagementPolicyTxt
        /// </summary>
        public string ImportErrorManagementPolicyTxt
        {
            get { return m_ImportErrorManagementPolicyTxt; }
            set
            {
                m_ImportErrorManagementPolicyTxt = value;
                // Any assignment marks the policy as explicitly chosen, so it is written on the
                // next SaveTo even when equal to the default text, unless the value assigned is
                // null.
                m_IsImportErrorManagementPolicyTxtDefault = false;
            }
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
                m_IsGeneratedObjectNameFormatDefault = false;
            }
        }

        /// <summary>
        /// Gets/Sets the GeneratedPreviewObjectNameFormat
        /// </summary>
        public string GeneratedPreviewObjectNameFormat
        {
            get { return m_GeneratedPreviewObjectNameFormat; }
            set
            {
                m_GeneratedPreviewObjectNameFormat = value;
                m_IsGeneratedPreviewObjectNameFormatDefault = false;
            }
        }

        /// <summary>
        /// Gets/Sets the GeneratedPreviewPanelObjectNameFormat
        /// </summary>
        public string GeneratedPreviewPanelObjectNameFormat
        {
            get { return m_GeneratedPreviewPanelObjectNameFormat; }
            set
            {
                m_GeneratedPreviewPanelObjectNameFormat = value;
                m_IsGeneratedPreviewPanelObjectNameFormatDefault = false;
            }
        }
        
        /// <summary>
        /// Loads a ImportFromCsvForm settings element from a given element.
        /// </summary>
        /// <param name="element">
        /// Element containing the information to load.
        /// </param>
        internal override void LoadFrom(PatternInstanceElement element)
        {
            this.InternalPath = element.InternalPath;

            if (element == null)
                throw new ArgumentNullException("element");

            if (element.Type != "ImportFromCsvAction")
                throw new PatternInstanceException(string.Format(
                    "Objects of class '{0}' can only be loaded from elements of type '{1}'",
                    GetType().FullName, "ImportFromCsvAction"));

            // Inherited settings are reset and loaded first, then each local value is read
            // together with its own default flag from the element's attributes.
            Initialize();
            base.LoadFrom(element);
            m_ElementName = element.Name;

            // The policy is read as raw text; a text other than the two known values is kept as it
            // is and later read as continue by ImportErrorManagementPolicy.
            m_ImportErrorManagementPolicyTxt = element.Attributes.GetPropertyValue<string>("ImportErrorManagementPolicyTxt");
            m_IsImportErrorManagementPolicyTxtDefault = element.Attributes.IsPropertyDefault("ImportErrorManagementPolicyTxt");
            m_GeneratedObjectNameFormat = element.Attributes.GetPropertyValue<string>("GeneratedObjectNameFormat");
            m_IsGeneratedObjectNameFormatDefault = element.Attributes.IsPropertyDefault("GeneratedObjectNameFormat");

            m_GeneratedPreviewObjectNameFormat = element.Attributes.GetPropertyValue<string>("GeneratedPreviewObjectNameFormat");
            m_IsGeneratedPreviewObjectNameFormatDefault = element.Attributes.IsPropertyDefault("GeneratedPreviewObjectNameFormat");

            m_GeneratedPreviewPanelObjectNameFormat = element.Attributes.GetPropertyValue<string>("GeneratedPreviewPanelObjectNameFormat");
            m_IsGeneratedPreviewPanelObjectNameFormatDefault = element.Attributes.IsPropertyDefault("GeneratedPreviewPanelObjectNameFormat");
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

            if (element.Type != "ImportFromCsvAction")
                throw new PatternInstanceException(string.Format(
                    "Objects of class '{0}' can only be saved to elements of type '{1}'",
                    GetType().FullName, "ImportFromCsvAction"));

            element.Initialize();
            base.SaveTo(element);
            // The serializing marker is set without notification while the attributes are written
            // and removed once they are done.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Example: with only GeneratedObjectNameFormat set to a new value, that attribute
            // alone is written and the policy and both preview formats stay off the element.
            SaveAttribute(element, "ImportErrorManagementPolicyTxt", m_ImportErrorManagementPolicyTxt, m_IsImportErrorManagementPolicyTxtDefault);
            SaveAttribute(element, "GeneratedObjectNameFormat", m_GeneratedObjectNameFormat, m_IsGeneratedObjectNameFormatDefault);

            SaveAttribute(element, "GeneratedPreviewObjectNameFormat", m_GeneratedPreviewObjectNameFormat, m_IsGeneratedPreviewObjectNameFormatDefault);
            SaveAttribute(element, "GeneratedPreviewPanelObjectNameFormat", m_GeneratedPreviewPanelObjectNameFormat, m_IsGeneratedPreviewPanelObjectNameFormatDefault);

            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// All four settings here are strings, so besides the default flag a null value also
        /// suppresses the write: ImportErrorManagementPolicyTxt = null clears the default flag, yet
        /// nothing is saved for it.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// Copies the inherited action settings first, then the four local settings.
        /// </summary>
        public SettingsImportFromCsvActionElement Clone()
        {
            SettingsImportFromCsvActionElement clone = new SettingsImportFromCsvActionElement();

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

            // Assigning through the setters marks each copied setting non-default, so the clone's
            // SaveTo writes all four, including default texts such as Continue on error.
            clone.ImportErrorManagementPolicyTxt = ImportErrorManagementPolicyTxt;
            clone.GeneratedObjectNameFormat = GeneratedObjectNameFormat;
            clone.GeneratedPreviewObjectNameFormat = GeneratedPreviewObjectNameFormat;
            clone.GeneratedPreviewPanelObjectNameFormat = GeneratedPreviewPanelObjectNameFormat;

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
            return "Import from CSV";
        }


        // Interface implementation
        public bool UseColumnSelectionInExport { get { return false; } }
        /// <summary>
        /// Fixed interface values, like UseColumnSelectionInExport above: not a main program, no
        /// export layout and no column titles row.
        /// </summary>
        public bool MainProgram { get { return false; } }
        public Procedure ExportLayout { get { return null; } }
        public bool ColumnTitlesRow { get { return false; } }
        /// <summary>
        /// Maps the stored text by exact, case-sensitive match: Stop on error yields StopOnError,
        /// while Continue on error, null, stop on error in other casing or any other text all yield
        /// ContinueOnError.
        /// </summary>
        public ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
        {
            get
            {
                switch (ImportErrorManagementPolicyTxt)
                {
                    case ImportErrorManagementPolicyTxtValue.StopOnError: return ImportErrorManagementPolicyOptions.StopOnError;
                    default: return ImportErrorManagementPolicyOptions.ContinueOnError;
                }
            }
        }
        /// <summary>
        /// No Excel file path is exposed for this action.
        /// </summary>
        public string ExcelFilePath { get { return null; } }
    }
}
