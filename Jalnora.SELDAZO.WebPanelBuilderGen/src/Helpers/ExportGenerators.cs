/*
 * Collects the export and import generators for one grid and offers lookups over them. The list is
 * built on first use by passing every ReportTypes value to the factory and keeping the non-null
 * results. Enumeration, lookup by Id and the ShouldBeGenerated checks all go through that one
 * cached list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Helpers
{
	public partial class ExportGenerators : IEnumerable
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExportGenerators(GridNode grid)
        {
            gridNode = grid;
        }

        /// <summary>
        /// The list is built once on first access, in the order Enum.GetValues returns the
        /// ReportTypes values, which is sorted by underlying value. Values the factory does not
        /// handle leave no entry.
        /// </summary>
        private List<CollectionProcessingGenerator> m_List;
        public List<CollectionProcessingGenerator> List
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (m_List == null)
                {
                    m_List = new List<CollectionProcessingGenerator>();

                    foreach (ReportTypes exportActionId in Enum.GetValues(typeof(ReportTypes)))
                    {
                        CollectionProcessingGenerator exportGenerator = ExportGeneratorFactory(exportActionId, gridNode);
                        if (exportGenerator != null)
                        {
                            m_List.Add(exportGenerator);
                        }
                    }
                }
                return m_List;
            }
        }

        /// <summary>
        /// The enumerator is non-generic, so foreach over this object yields items typed as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }

        /// <summary>
        /// Forces the list to be built, and is true when at least one generator reports
        /// ShouldBeGenerated.
        /// </summary>
        public bool AnyShouldBeGenerated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return List.FirstOrDefault(x => x.ShouldBeGenerated) != null;
            }
        }

        /// <summary>
        /// Matches on each generator's own Id and returns null when no generator has that Id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CollectionProcessingGenerator Get(ReportTypes exportActionId)
        {
            return List.FirstOrDefault(x => x.Id == exportActionId);
        }

        /// <summary>
        /// Returns false both when no generator exists for the id and when one exists but should
        /// not be generated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ExportActionShouldBeGenerated(ReportTypes exportActionId)
        {
            CollectionProcessingGenerator generator = Get(exportActionId);
            return generator != null && generator.ShouldBeGenerated;
        }

        /// <summary>
        /// Only ExportToExcel, ExportToCsv and ImportFromCsv map to a generator; every other value
        /// yields null. Each call creates a new instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static CollectionProcessingGenerator ExportGeneratorFactory(ReportTypes exportAction, GridNode grid)
        {
            switch (exportAction)
            {
                case ReportTypes.ExportToExcel:
                    return new ExportToExcelGenerator(grid);
                case ReportTypes.ExportToCsv:
                    return new ExportToCsvGenerator(grid);
                case ReportTypes.ImportFromCsv:
                    return new ImportFromCsvGenerator(grid);
                default:
                    return null;
            }
        }
    }
}
