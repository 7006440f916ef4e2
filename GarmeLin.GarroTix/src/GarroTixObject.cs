/*
 * Resolves named objects of the GarroTix pattern definition, throwing PatternDefinitionException
 * instead of returning null. Each public property passes its fixed id to GetPatternObject, which
 * reads the PatternDefinition property and then asks it for the object. Callers get either a
 * non-null PatternObject or an exception whose message names the missing definition or object id.
 */
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Typed accessors for the objects in the GarroTix pattern definition. Each property
	/// lookup runs again on every access; nothing is cached, so a definition loaded later is still
	/// picked up.
	/// </summary>
	public static class GarroTixObject
	{		
		/// <summary>
		/// Each property name matches its lookup string, but nothing ties them together: a mistyped
		/// id still compiles and fails only on first access.
		/// </summary>
		public static PatternObject ExportWorkWith { get { return GetPatternObject("ExportWorkWith"); } }
		public static PatternObject ExportToCsv { get { return GetPatternObject("ExportToCsv"); } }
		public static PatternObject ImportFromCsv { get { return GetPatternObject("ImportFromCsv"); } }
		public static PatternObject ImportFromCsvPreview { get { return GetPatternObject("ImportFromCsvPreview"); } }
		public static PatternObject ImportFromCsvPreviewPanel { get { return GetPatternObject("ImportFromCsvPreviewPanel"); } }		
		public static PatternObject ReportWorkWith { get { return GetPatternObject("ReportWorkWith"); } }
		public static PatternObject WorkWith { get { return GetPatternObject("WorkWith"); } }
		public static PatternObject EntityManager { get { return GetPatternObject("EntityManager"); } }
		public static PatternObject SubWorkWith { get { return GetPatternObject("SubWorkWith"); } }
		public static PatternObject TabularComponent { get { return GetPatternObject("TabularComponent"); } }
		public static PatternObject SearchViewer { get { return GetPatternObject("SearchViewer"); } }
		public static PatternObject GetSearchResultData { get { return GetPatternObject("GetSearchResultData"); } }
		public static PatternObject GridSDT { get { return GetPatternObject("GridSDT"); } }
		public static PatternObject HistoryComponent { get { return GetPatternObject("HistoryComponent"); } }
		public static PatternObject BusinessAnalysisView { get { return GetPatternObject("BusinessAnalysisView"); } }
		public static PatternObject SecondaryGrid { get { return GetPatternObject("SecondaryGrid"); } }
		public static PatternObject K2BListPrograms { get { return GetPatternObject("K2BListPrograms"); } }
		public static PatternObject K2BLoadActivityList { get { return GetPatternObject("K2BLoadActivityList"); } }
		public static PatternObject K2BGetSearchResultFromData { get { return GetPatternObject("K2BGetSearchResultFromData"); } }
		public static PatternObject K2BGetSearchableEntities { get { return GetPatternObject("K2BGetSearchableEntities"); } }
	
		static PatternDefinition PatternDefinition
		{
			get
			{
				// The definition is found by the name "GarroTix", and a null result means the
				// engine returned no definition for that name.
				PatternDefinition definition = PatternEngine.GetPatternDefinition("GarroTix");
				if (definition == null)
				{
					throw new PatternDefinitionException(string.Format("Pattern definition '{0}' not found.", "GarroTix"));
				}
				return definition;
			}
		}

		static PatternObject GetPatternObject(string id)
		{
			// This reads PatternDefinition again, so a missing definition surfaces as the
			// definition-not-found exception before any object lookup. For example,
			// GetPatternObject("WorkWith") throws either that or the object-not-found message
			// naming WorkWith.
			PatternObject obj = PatternDefinition.GetPatternObject(id);
			if (obj == null)
			{
				throw new PatternDefinitionException(string.Format("Object '{0}' not found in definition of pattern '{1}'", id, "GarroTix"));
			}
			return obj;
		}
	}

}
