/*
 * Wraps a procedure used as a report template and exposes its print blocks and their controls by
 * name, together with paper and margin values read from them. Get caches instances per model,
 * keyed by the procedure's entity key, and CachReset drops one entry. Print blocks and controls
 * are indexed case-insensitively the first time they are accessed. Legacy block names are mapped
 * to current ones both in the band list and in the Source text. Lookups return null when a block
 * or control is absent, and they log an error only for required blocks unless DisableErrorMessages
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using static Artech.Genexus.Common.Properties.RPT_LAYOUT;
using Artech.Genexus.Common.Parts.Layout;

using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Artech.Common.Location;
using Artech.Architecture.Common.Location;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Report
{
	/// <summary>
	///   Used by call for api for access to a report layout object.
	/// </summary>
	public class ReportLayoutDefinition : ProcedureLayoutBase 
	{
		/// <summary>
		/// When true, suppresses error output for missing required blocks and for duplicate block
		/// or control names. Set it before the first lookup, because duplicates are reported only
		/// while the dictionaries are being built.
		/// </summary>
		public bool DisableErrorMessages = false;

		/// <summary>
		/// Source text with legacy print block names replaced. It is computed once and then reused.
		/// </summary>
		private string m_source;
		/// <summary>
		/// Null until first accessed through PrintBlocksDictionary, then fixed for the life of this
		/// instance.
		/// </summary>
		private Dictionary<string, PrintBlockDefinition> m_printBlocksDictionary;

		public int PaperWidth
		{
			get { return m_layoutProcedure.Layout.Layout.PaperWidth; }
		}

		public PaperOrientation_Enum Orientation
		{
			get { return m_layoutProcedure.Layout.Layout.PaperOrientation; }
		}

		public PaperSize_Enum PaperSize
		{
			get { return m_layoutProcedure.Layout.Layout.PaperSize; }
		}

		#region Print block definitions

		public bool IsLayoutObject
		{
			get { return LanviRa.Utils.PropertiesDefinition.IsLayoutProcedureProperty.Instance.GetValue(m_layoutProcedure); }
		}

		public int SpaceBetweenColumns
		{
			get { return LanviRa.Utils.PropertiesDefinition.SpaceBetweenColumnsProperty.Instance.GetValue(m_layoutProcedure); }
		}
		
		public int FilterColumsByRow
		{
			get { return LanviRa.Utils.PropertiesDefinition.FilterColumnsByRowProperty.Instance.GetValue(m_layoutProcedure); }
		}

		public int LeftMargin
		{
			// The left margin is the X position of the RowTitles control in RowTitlesBlock. It
			// falls back to 10 when the block or the control is missing.
			get { return (GetPrintBlockDefinition(PrintBlockNames.RowTitles)?.GetControl(ControlNames.RowTitles)?.ReportElement.X) ?? 10; }
		}

		public int RightMargin
		{
			get
			{
				ReportLayoutDefinition.PrintBlockDefinition.Control rowTitlesControl = GetPrintBlockDefinition(PrintBlockNames.RowTitles)?.GetControl(ControlNames.RowTitles);
				// Example: paper width 800, control X 40 and width 700 give a right margin of 800
				// - (40 + 700) = 60. Without the control, the right margin is 10.
				return rowTitlesControl == null ? 10 : (PaperWidth - (rowTitlesControl.ReportElement.X + rowTitlesControl.ReportElement.Width));
			}
		}

		public IReportComponent RowTitlesCtl
		{
			get { return GetPrintBlockDefinition(PrintBlockNames.RowTitles)?.GetControl(ControlNames.RowTitles)?.ReportElement; }
		}

		public IReportComponent RowValuesCtl
		{
			get { return GetPrintBlockDefinition(PrintBlockNames.RowValues)?.GetControl(ControlNames.RowValues)?.ReportElement; }
		}

		public IReportComponent EvenRowValuesCtl
		{
			get { return GetPrintBlockDefinition(PrintBlockNames.EvenRowValues)?.GetControl(ControlNames.RowValues)?.ReportElement; }
		}

		/// <summary>
		/// Checks only that the block exists, not that it contains a RowValues control, so
		/// EvenRowValuesCtl can still be null when this is true.
		/// </summary>
		public bool HasEvenRow
		{
			get { return GetPrintBlockDefinition(PrintBlockNames.EvenRowValues) != null; }
		}
		#endregion

		private KBModel Model
		{
			get { return this.m_layoutProcedure.Model; }
		}

		/// <summary>
		/// Per-model store of definitions, keyed by procedure entity key and shared by Get and
		/// CachReset.
		/// </summary>
		private readonly static Cache instance = new Cache();

		/// <summary>
		/// Get normally goes through the cache, while the validator builds an uncached instance
		/// directly. A procedure not marked as a layout object only produces a warning, and the
		/// definition is still built.
		/// </summary>
		internal ReportLayoutDefinition(Artech.Genexus.Common.Objects.Procedure layoutProcedure) : base(layoutProcedure)
		{
			if (!IsLayoutObject)
			{
				SELDAZOOutput.Warning("Object '" + m_layoutProcedure.QualifiedNameString + "' used as a report layout is NOT marked as a Layout Object. Results may be unpredictable.");
			}
		}

		/// <summary>
		/// Creates the definition on first request and returns the same instance afterwards. Its
		/// cached dictionaries and Source therefore reflect the layout as first read until
		/// CachReset is called.
		/// </summary>
		public static ReportLayoutDefinition Get(Artech.Genexus.Common.Objects.Procedure layoutProcedure)
		{
			Dictionary<Artech.Udm.Framework.EntityKey, ReportLayoutDefinition> dictionary = instance.GetValue(layoutProcedure.Model);

			if (!dictionary.ContainsKey(layoutProcedure.Key))
			{
				dictionary[layoutProcedure.Key] = new ReportLayoutDefinition(layoutProcedure);
			}
			return dictionary[layoutProcedure.Key];
		}

		/// <summary>
		/// Removes the cached definition so the next Get rebuilds it from the current layout. It
		/// does nothing when no entry is cached.
		/// </summary>
		public static void CachReset(Artech.Genexus.Common.Objects.Procedure layoutProcedure)
		{
			Dictionary<Artech.Udm.Framework.EntityKey, ReportLayoutDefinition> dictionary = instance.GetValue(layoutProcedure.Model);
			if (dictionary.ContainsKey(layoutProcedure.Key))
			{
				dictionary.Remove(layoutProcedure.Key);
			}
		}

		#region "Definitions"

		public IEnumerable<PrintBlockDefinition> PrintBlockDefinitions
		{
			get { return PrintBlocksDictionary.Values; }
		}

		/// <summary>
		/// Looks the block up case-insensitively. A missing block returns null, and only a block
		/// listed as required also logs an error. The margin and control properties above absorb
		/// the null with null-conditional access.
		/// </summary>
		public PrintBlockDefinition GetPrintBlockDefinition(string printBlockId)
		{
			if (PrintBlocksDictionary.ContainsKey(printBlockId))
				return PrintBlocksDictionary[printBlockId];
			if (!DisableErrorMessages && PrintBlockNames.RequiredPrintBlocks.Contains(printBlockId))
				SELDAZOOutput.Error(String.Format("Required printblock '{0}' is not present in Report layout '{1} version {2}'.", printBlockId, m_layoutProcedure.QualifiedNameString, m_layoutProcedure.VersionId));
			return null;
		}

		public override string Source
		{
			get
			{
				if (m_source == null)
				{
					m_source = base.Source;
					foreach (KeyValuePair<string, string> renamedPrintBlock in PrintBlockNames.RenamedPrintBlocks)
					{
						// Each legacy name must have a non-word character on both sides, and $1
						// and $2 put those characters back. Example: " printBlock_Header(" becomes
						// " HeaderBlock(". A name inside a longer identifier, or at the very start
						// or end of the text, is not replaced.
						m_source = Regex.Replace(m_source, "(\\W)" + renamedPrintBlock.Key + "(\\W)", "$1" + renamedPrintBlock.Value + "$2", RegexOptions.IgnoreCase);
					}
				}
				return m_source;
			}
		}

		private Dictionary<string, PrintBlockDefinition> PrintBlocksDictionary
		{
			get
			{
				if (m_printBlocksDictionary == null)
				{
					m_printBlocksDictionary = new Dictionary<string, PrintBlockDefinition>(StringComparer.InvariantCultureIgnoreCase);
					foreach (IReportBand reportBand in m_layoutProcedure.Layout.Layout.ReportBands)
					{
						// Renames the band's InternalName on the layout object itself, not just in
						// this index, so the legacy name is replaced on the component.
						IReportComponent component = (IReportComponent)reportBand;
						if (PrintBlockNames.RenamedPrintBlocks.ContainsKey(component.InternalName))
							component.InternalName = PrintBlockNames.RenamedPrintBlocks[component.InternalName];

						// The first block with a given name is kept. Later duplicates are
						// reported, unless suppressed, and skipped.
						if (m_printBlocksDictionary.ContainsKey(component.InternalName))
						{
							if (!DisableErrorMessages)
								SELDAZOOutput.Error("Duplicate print block name '" + component.InternalName + "' in report layout object '" + m_layoutProcedure.QualifiedNameString + "'. Ignored.");
						}
						else
							m_printBlocksDictionary.Add(component.InternalName, new PrintBlockDefinition(reportBand, this));
					}
				}
				return m_printBlocksDictionary;
			}
		}

		#endregion


		/// <summary>
		///   Print block names & c
		/// </summary>
		public static class PrintBlockNames
		{
			public const string Header = "HeaderBlock";
			public const string Footer = "FooterBlock";
			public const string NotAuthorized = "NotAuthorizedBlock";
			public const string FirstPageTitle = "FirstPageTitleBlock";
			
			public const string BeforeFilters = "BeforeFiltersBlock";
			public const string FilterItem = "FilterBlock";
			public const string AfterFilters = "AfterFiltersBlock";

			public const string RowTitles = "RowTitlesBlock";
			public const string RowValues = "RowValuesBlock";

			public const string BeforeRowValues = "BeforeRowValuesBlock";
			public const string AfterRowValues = "AfterRowValuesBlock";

			public const string MultiLine = "MultiLineBlock";
			public const string EvenRowValues = "EvenRowValuesBlock";
			public const string EvenMultiLine = "EvenMultiLineBlock";
			public const string MultiLineSeparator = "MultiLineSeparatorBlock";

			public const string Aggregations = "AggregationsBlock";

			#region "Renamed print blocks"

			/// <summary>
			/// Maps legacy print block names to current ones, matched case-insensitively and
			/// applied both to band names and to Source.
			/// </summary>
			public readonly static Dictionary<string, string> RenamedPrintBlocks = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase) {
				{"printBlock_Header", Header},
				{"printBlock_Footer", Footer},
				{"printBlock_Columns", RowTitles},
				{"PrintBlock_Rows", RowValues}
			};

			#endregion

			/// <summary>
			/// Blocks whose absence GetPrintBlockDefinition logs as an error and the validator
			/// treats as a failure.
			/// </summary>
			public readonly static HashSet<string> RequiredPrintBlocks = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { NotAuthorized, RowTitles, RowValues };

			/// <summary>
			/// When one of these blocks is missing, the validator adds only a warning.
			/// </summary>
			public readonly static string[] OptionalPrintBlocks = new[] { Header, Footer, FirstPageTitle, FilterItem };
		}

		/// <summary>
		///   Control names
		/// </summary>
		public static class ControlNames
		{
			// FirstPageTitleBlock
			public const string TitleText = "TitleText";
			public const string FirstPageTitleText = "FirstPageTitleText";

			// FiltersBlock
			public const string FilterText = "FilterText";
			public const string FilterValue = "&FilterValue";

			// RowTitlesBlock
			public const string RowTitles = "RowTitles";

			// RowValuesBlock
			public const string RowValues = "RowValues";

			// AggregationsBlock
			public const string AggregationTitle = "AggregationTitle";
			public const string AggregationValue = "AggregationValue";

			/// <summary>
			/// For each block, the controls the validator requires. EvenRowValuesBlock uses the
			/// same RowValues control name as RowValuesBlock.
			/// </summary>
			public readonly static Dictionary<string, string[]> RequiredControls = new Dictionary<string, string[]>(StringComparer.InvariantCultureIgnoreCase) {
				{ ReportLayoutDefinition.PrintBlockNames.RowTitles, new[] { RowTitles } },
				{ ReportLayoutDefinition.PrintBlockNames.RowValues, new[] { RowValues } },
				{ ReportLayoutDefinition.PrintBlockNames.EvenRowValues, new[] { RowValues } },
				{ ReportLayoutDefinition.PrintBlockNames.Aggregations, new[] { AggregationTitle, AggregationValue } }
			};

			/// <summary>
			/// Controls that define layout geometry rather than content. The Controls property
			/// leaves them out, but GetControl still finds them.
			/// </summary>
			public readonly static HashSet<string> DefinitionControls = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
			{
				RowTitles,
				RowValues,
				AggregationTitle,
				AggregationValue
			};
		}

		/// <summary>
		/// Keeps the definitions dictionary in a model property under a fixed cache key. Create
		/// starts it empty for a model.
		/// </summary>
		private class Cache : CacheInModelProperty<Dictionary<Artech.Udm.Framework.EntityKey, ReportLayoutDefinition>>
		{
			public override string CacheKey
			{
				get { return "K2BT_ReportLayoutDefinitionCache"; }
			}

			public override Dictionary<Artech.Udm.Framework.EntityKey, ReportLayoutDefinition> Create(KBModel model)
			{
				return new Dictionary<Artech.Udm.Framework.EntityKey, ReportLayoutDefinition>();
			}
		}

		public class PrintBlockDefinition
		{
			private readonly ReportLayoutDefinition m_reportLayoutDefinition;
			private readonly IReportBand m_reportBand;
			public string Name
			{
				get { return this.m_reportBand.Name; }
			}

			public int Height
			{
				get { return this.m_reportBand.Height; }
			}

			/// <summary>
			/// Casts the band's owning object to Procedure. It is used to name the object in
			/// duplicate-control messages.
			/// </summary>
			public Procedure LayoutObject
			{
				get { return (Procedure)((IReportComponent)this.m_reportBand).KBObject; }
			}

			public PrintBlockDefinition(IReportBand reportBand, ReportLayoutDefinition reportLayoutDefinition)
			{
				this.m_reportBand = reportBand;
				this.m_reportLayoutDefinition = reportLayoutDefinition;
			}

			#region "Controls"

			public IEnumerable<Control> Controls
			{
				// Every indexed control except the DefinitionControls, in dictionary order.
				get { return ControlsDictionary.Where(x => !ControlNames.DefinitionControls.Contains(x.Key)).Select(x => x.Value); }
			}

			public Control GetControl(string ctlName)
			{
				if (!ControlsDictionary.ContainsKey(ctlName))
					return null;
				return ControlsDictionary[ctlName];
			}

			#endregion
		
			#region "ControlsDictionary"

			private Dictionary<string, Control> m_ControlsDictionary;
			private Dictionary<string, Control> ControlsDictionary
			{
				get
				{
					if (this.m_ControlsDictionary == null)
					{
						this.m_ControlsDictionary = new Dictionary<string, Control>(StringComparer.InvariantCultureIgnoreCase);
						// Only ReportElement controls are indexed, and other control types are
						// skipped. The first control with a given name is kept, and later
						// duplicates are reported and ignored.
						foreach (ReportElement ctl in this.m_reportBand.Controls.OfType<ReportElement>())
						{
							if (this.m_ControlsDictionary.ContainsKey(ctl.Name))
							{
								if (!this.m_reportLayoutDefinition.DisableErrorMessages)
									SELDAZOOutput.Error("Duplicate control name '" + ctl.Name + "' in report layout object '" + this.LayoutObject.QualifiedNameString + "', print block '" + this.m_reportBand.Name + "'. Ignored.");
							}
							else
								this.m_ControlsDictionary.Add(ctl.Name, new Control(ctl));
						}
					}
					return this.m_ControlsDictionary;
				}
			}
			#endregion
		
			#region "class Creators"

			public PrintBlock Create()
			{
				return Create(Name);
			}
			/// <summary>
			/// Builds a new PrintBlock that copies only this block's height, under its own name or
			/// the name given.
			/// </summary>
			public PrintBlock Create(string printBlockName)
			{
				PrintBlock printBlock = new PrintBlock();
				printBlock.Name = printBlockName;
				printBlock.Height = Height;
				return printBlock;
			}

			#endregion

			public class Control
			{
				/// <summary>
				/// The wrapped layout element. Name and Id read and write it directly, so changes
				/// made through them reach the layout.
				/// </summary>
				public readonly ReportElement ReportElement;

				public string Name
				{
					get { return this.ReportElement.Name; }
					set { this.ReportElement.Name = value; }
				}

				public int Id
				{
					get { return this.ReportElement.Id; }
					set { this.ReportElement.Id = value; }
				}

				public Control(ReportElement data)
				{
					this.ReportElement = data;
				}
			}
		}
	}
}
