/*
 * Builds the export and import generator definitions for one grid element and looks them up. The
 * List property fills a cached list on first access, with one definition for each ReportTypes
 * value that ExportGeneratorFactory maps. Enumeration and Get both read that cached list.
 * SetProperties works differently: it walks the grid element's own ExportGenerators collection
 * rather than the cache, and hands a KB object to the first generator whose generated object name
 * matches it.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Report;
using Artech.Packages.Patterns.Definition;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns;

namespace GarmeLin.GarroTix
{
    public class ExportGenerators:IEnumerable
    {
        #region Class members
        private readonly IGrid m_iGrid;
        IGridElement m_iGridElement;
        /// <summary>
        /// Stays null until List is first read and is reused after that, so changes to the grid
        /// element made later are not picked up.
        /// </summary>
        List<ReportGeneratorDefinition> m_List;

        #endregion

        #region Class constructor
        public ExportGenerators(IGrid iGrid, IGridElement iGridElement)
        {
            m_iGrid = iGrid;
            m_iGridElement = iGridElement;
        }

        #endregion

        #region Class properties

        List<ReportGeneratorDefinition> List
        {
            get
            {
                if (m_List == null)
                {
                    m_List = new List<ReportGeneratorDefinition>();

                    // Enum.GetValues yields every ReportTypes member, and the factory returns null
                    // for any member it does not handle, so only the mapped kinds end up in the
                    // list.
                    foreach (ReportTypes reportTypes in (ReportTypes[])Enum.GetValues(typeof(ReportTypes)))
                    {
                        ReportGeneratorDefinition actionToGenerate = ExportGeneratorFactory(reportTypes, m_iGridElement);
                        if (actionToGenerate != null)
                            m_List.Add(actionToGenerate);
                    }
                }
                return m_List;
            }
        }

        #region Public properties

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
        #endregion
        #endregion

        #region Class Methods
        /// <summary>
        /// Compares the generator's own Id, not a field of the definition. Returns the first match,
        /// or null when no definition has that Id.
        /// </summary>
        public CollectionProcessingObject Get(ReportTypes exportActionId)
        {
            ReportGeneratorDefinition item = List.FirstOrDefault(x => x.ObjectGenerator.Id == exportActionId);
            return item?.ObjectGenerator;
        }
        /// <summary>
        /// Returns true as soon as one generator has taken the object's properties. Returns false
        /// when no name matches, including when the collection is empty.
        /// </summary>
        public bool SetProperties(KBObject kbObject)
        {
            foreach (ReportGeneratorDefinition iGrid in m_iGridElement.ExportGenerators)
            {
                if (kbObject.Name == iGrid.ObjectGenerator.BaseReportHelper.GeneratedObjectName)
                {
                    iGrid.ObjectGenerator.SetProperties(kbObject);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Each case pairs a pattern object and a standard action identifier with the generated
        /// object name, a generator wrapping its matching object class, and the standard action
        /// read from GlobalSettings for the form's model. Unmapped types give null.
        /// </summary>
        public static ReportGeneratorDefinition ExportGeneratorFactory(ReportTypes exportAction, IGridElement iGridElement)
        {
            var kbModel = iGridElement.Form.Model;
            switch (exportAction)
            {
                case ReportTypes.Export:
                    return new ReportGeneratorDefinition(GarroTixObject.ExportWorkWith, "Export", iGridElement.GeneratedExportObjectName,
                                                         new ExportToExcel(iGridElement, new ExportToExcelObject(iGridElement), kbModel),
                                                         GlobalSettings.GetExportStandardAction(kbModel), iGridElement.Modes.ExportCondition);
                case ReportTypes.ExportToCsv:
                    // The null-conditional means a missing CSV condition is passed on as null
                    // instead of throwing.
                    return new ReportGeneratorDefinition(GarroTixObject.ExportToCsv, "ExportToCsv", iGridElement.GeneratedExportToCsvObjectName,
                                                   new ExportToCsv(iGridElement, new ExportToCsvObject(iGridElement), kbModel),
                                                   GlobalSettings.GetExportCsvStandardAction(kbModel), iGridElement.Modes.ExportToCsvCondition?.StrCode);

                case ReportTypes.ImportFromCsv:
                    return new ReportGeneratorDefinition(GarroTixObject.ImportFromCsv, "ImportFromCsv", iGridElement.ImportFromCsvInfo.GeneratedObjectName, new ImportFromCsv(iGridElement, new ImportFromCsvObject(iGridElement), kbModel), GlobalSettings.GetImportFromCsvStandardAction(kbModel), "");
                default:
                    return null;
            }
        }
        #endregion
        #region Class nested

        /// <summary>
        /// An immutable record of one generator. All properties are get-only and are set once by
        /// the constructor.
        /// </summary>
        public class ReportGeneratorDefinition
        {
            public PatternObject PatternObject
            {
                get;
            }

            public string StandardActionIdentifier
            {
                get;
            }

            public string GeneratedObjectName
            {
                get;
            }

            public IActionBase ActionData
            {
                get;
            }

            public CollectionProcessingObject ObjectGenerator
            {
                get;
            }

            public ReportGeneratorDefinition(PatternObject patternObject, string standardActionIdentifier, string generatedObjectName, CollectionProcessingObject objectGenerator, IActionBase actionData, string condition)
            {
                PatternObject = patternObject;
                StandardActionIdentifier = standardActionIdentifier;
                GeneratedObjectName = generatedObjectName;
                ObjectGenerator = objectGenerator;
                ActionData = actionData;
                Condition = condition;
            }

            public string Condition { get; }
        }
#endregion
    }
}
