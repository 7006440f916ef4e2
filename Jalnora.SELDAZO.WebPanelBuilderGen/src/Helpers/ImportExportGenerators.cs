/*
 * Exposes the import and export generators available for one grid. List is rebuilt on every access
 * by passing each ReportTypes value to ExportGeneratorFactory and keeping the non-null results.
 * Enumeration, AnyShouldBeGenerated, Get and ExportActionShouldBeGenerated all query that freshly
 * built list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Helpers
{
	public class ImportExportGenerators : IEnumerable
	{
		readonly private GridNode gridNode;

		public ImportExportGenerators(GridNode grid)
		{
			gridNode = grid;
		}

		/// <summary>
		/// Each read constructs new generator instances, so a list held by a caller is its own copy
		/// and is not shared with later reads.
		/// </summary>
		public List<ImportExportGenerator> List
		{
			get
			{
				List<ImportExportGenerator> ret = new List<ImportExportGenerator>();

				foreach (ReportTypes action in Enum.GetValues(typeof(ReportTypes)))
				{
					var generator = ExportGeneratorFactory(action, gridNode);
					if (generator != null)
					{
						ret.Add(generator);
					}
				}

				return ret;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return List.GetEnumerator();
		}
		
		public bool AnyShouldBeGenerated
		{
			get
			{
				return List.FirstOrDefault(x => x.ShouldBeGenerated) != null ;
			}
		}

		public ImportExportGenerator Get(ReportTypes exportActionId)
		{
			return List.FirstOrDefault(x => x.Id == exportActionId);
		}

		public bool ExportActionShouldBeGenerated(ReportTypes exportActionId )
		{
			var ieGenerator = Get(exportActionId);
			// Returns false both when no generator exists for the id and when one exists but
			// should not be generated.
			return ieGenerator != null && ieGenerator.ShouldBeGenerated;
		}

		public static ImportExportGenerator ExportGeneratorFactory(ReportTypes exportAction, GridNode grid)
		{
			var kbModel = ((IGrid)grid).Form.Model;
			
			// Only Export, ExportToCsv and ImportFromCsv produce a generator; any other
			// ReportTypes value returns null, which List drops.
			switch (exportAction)
			{
				case ReportTypes.Export:
					return new ExportToExcelGenerator(grid);
				case ReportTypes.ExportToCsv:
					return new ExportToCsvGenerator(grid);
				case ReportTypes.ImportFromCsv:
					return new ImportFromCsvGenerator(grid);
			}
			return null;
		}
	}
}
