/*
 * Defines XML-serializable metadata for the predefined options of the instance generator wizard,
 * plus the wizard's result. The root holds a list of work-with options and a list of entity
 * manager options. XmlSerializer maps their attributes and elements onto the public fields.
 * Work-with options resolve their stored qualified names into WebPanel objects of a given KBModel.
 * A flag counts as effective only when its named web panel exists. PatternResult carries the
 * selected work-with and entity manager options as strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using LanviRa.Utils.PredefinedOptionsWizard;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System;
using Artech.Udm.Framework;
namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    /// <summary>
    /// The XML must use the XmlRoot name, PatternPredefinedOptionsMetadata, not the class name,
    /// which lacks the final s.
    /// </summary>
    [XmlRoot("PatternPredefinedOptionsMetadata")]
    public class PatternPredefinedOptionMetadata
    {
        /// <summary>
        /// Both lists start empty, so a document without either array still gives an empty list
        /// rather than null.
        /// </summary>
        [XmlArray("WorkWithPredefinedOptions")]
        [XmlArrayItem("WorkWithOption")]
        public List<WorkWithPredefinedOptionMetadata> WorkWithPredefinedOptions = new List<WorkWithPredefinedOptionMetadata>();

        [XmlArray("EntityManagerPredefinedOptions")]
        [XmlArrayItem("EntityManagerOption")]
        public List<EntityManagerPredefinedOptionsMetadata> EntityManagerPredefinedOptions = new List<EntityManagerPredefinedOptionsMetadata>();
    }

    public class WorkWithPredefinedOptionMetadata : GenericPredefinedOptionMetadata
    {
        [XmlAttribute("EditMode")]
        public string EditMode;
        [XmlAttribute("MainGridHasDynamicLayout")]
        public bool MainGridHasDynamicLayout;
        [XmlAttribute("MainGridDynamicLayoutQualifiedName")]
        public string MainGridDynamicLayoutQualifiedName;
        [XmlAttribute("HasSecondaryGrid")]
        public bool HasSecondaryGrid;
        [XmlAttribute("SecondaryGridDynamicLayoutQualifiedName")]
        public string SecondaryGridDynamicLayoutQualifiedName;
        /// <summary>
        /// The three nullable booleans are elements rather than attributes, because XmlSerializer
        /// cannot handle a nullable type as an attribute. An absent element leaves the field null.
        /// </summary>
        [XmlElement("GenerateGridSettings")]
        public bool? GenerateGridSettings;
        [XmlElement("GenerateUpdateAndDeleteActions")]
        public bool? GenerateUpdateAndDeleteActions;
        [XmlElement("GenerateReportAndExportActions")]
        public bool? GenerateReportAndExportActions;
        [XmlAttribute("RemoveDetailedFilters")]
        public bool RemoveDetailedFilters;
        [XmlAttribute("BasicLayoutQualifiedName")]
        public string BasicLayoutQualifiedName;
        /// <summary>
        /// The attribute value must be an enum member name, and DAAscending is the only one. An
        /// absent attribute leaves the default value 0, which is not a named member.
        /// </summary>
        [XmlAttribute("SortOnlyBy")]
        public SortOnlyByValue SortOnlyBy;
        [XmlAttribute("ShowOnlyIfHasDetailedFilters")]
        public bool ShowOnlyIfHasDetailedFilters;

        public enum SortOnlyByValue
        {
            DAAscending = 1
        };

        #region Methods
        /// <summary>
        /// Passes the stored name to QualifiedName without checking it for null or empty.
        /// GetBasicLayout, by contrast, returns null for such a name.
        /// </summary>
        public WebPanel GetMainGridDynamicLayout(KBModel model)
        {
            return WebPanel.Get(model, new QualifiedName(MainGridDynamicLayoutQualifiedName));
        }
        /// <summary>
        /// True only when the flag is set and the named web panel exists in the model. The
        /// &amp;&amp; skips the lookup entirely when the flag is false.
        /// </summary>
        public bool GetEffectiveMainGridHasDynamicLayout(KBModel model)
        {
            return MainGridHasDynamicLayout && GetMainGridDynamicLayout(model) != null;
        }
        public WebPanel GetSecondaryGridDynamicLayout(KBModel model)
        {
            return WebPanel.Get(model, new QualifiedName(SecondaryGridDynamicLayoutQualifiedName));
        }
        /// <summary>
        /// Same rule as the main grid: the flag must be set and the panel must be found.
        /// </summary>
        public bool GetEffectiveHasSecondaryGrid(KBModel model)
        {
            return HasSecondaryGrid && GetSecondaryGridDynamicLayout(model) != null;
        }
        public WebPanel GetBasicLayout(KBModel model)
        {
            if (!String.IsNullOrEmpty(BasicLayoutQualifiedName))
            {
                return WebPanel.Get(model, new QualifiedName(BasicLayoutQualifiedName));
            }
            return null;
        }
        #endregion
    }

    /// <summary>
    /// The int fields stay 0 when their attributes are absent. The two nullable flags are elements,
    /// like those on the work-with options.
    /// </summary>
    public class EntityManagerPredefinedOptionsMetadata : GenericPredefinedOptionMetadata
    {
        [XmlAttribute("MainComponentDistribution")]
        public string MainComponentDistribution;
        [XmlAttribute("SecondaryComponentsDistribution")]
        public string SecondaryComponentsDistribution;
        [XmlAttribute("SecondaryComponentsColumns")]
        public int SecondaryComponentsColumns;
        [XmlAttribute("SecondaryComponentDistributionMaxRows")]
        public int SecondaryComponentDistributionMaxRows;
        [XmlAttribute("SetCollapsibleToSecondaryDistribution")]
        public bool SetCollapsibleToSecondaryDistribution;
        [XmlAttribute("SetSubWorkWithEditModeToPopUp")]
        public bool SetSubWorkWithEditModeToPopUp;
        [XmlAttribute("SetSubWorkWithHorizontalScroll")]
        public bool SetSubWorkWithHorizontalScroll;
        [XmlAttribute("SubWorkWithRemoveDetailedFilters")]
        public bool SubWorkWithRemoveDetailedFilters;
        [XmlAttribute("SubWorkWithRemoveCompoundOrders")]
        public bool SubWorkWithRemoveCompoundOrders;
        [XmlAttribute("ShowOnlyIfHasMoreThanXComponents")]
        public int ShowOnlyIfHasMoreThanXComponents;
        [XmlElement("SubWorkWithGenerateGridSettings")]
        public bool? SubWorkWithGenerateGridSettings;
        [XmlElement("SubWorkWithGenerateReportAndExportActions")]
        public bool? SubWorkWithGenerateReportAndExportActions;
    }

    /// <summary>
    /// Extends the wizard's Result with the two selected option values as strings.
    /// </summary>
    public class PatternResult : Result
    {
        public string SelectedWorkWithOption { get; set; }
        public string SelectedEntityManagerOption { get; set; }
    }

}
