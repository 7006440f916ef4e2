/*
 * Tells the pattern engine how to edit and convert its custom property types; only the
 * "ResponsiveSizes" type id is handled here.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.GarroTix.Code;
using System.Windows.Forms;
using System.Drawing.Design;
using LanviRa.Utils.Helpers;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	class K2BESPatternCustomTypeSupport : PatternCustomTypeSupport
	{
		/// <summary>
		/// A single shared editor-kind object, returned for every ResponsiveSizes request.
		/// </summary>
		private static readonly PatternCustomTypeEditorKindCustom m_EditorCustom = new PatternCustomTypeEditorKindCustom();

		public override IPatternCustomTypeEditor GetTypeEditor(string typeId)
		{
			PerformanceHelper perf = new PerformanceHelper("K2BESPatternCustomTypeSupport", "GetTypeEditor");

			switch (typeId)
			{
				case "ResponsiveSizes":
					perf.End();
					return m_EditorCustom;
				default:
					// Any other id is treated as a definition error, unlike GetTypeConverter,
					// which falls back to the base class.
					throw new PatternDefinitionException(string.Format(Messages.UnknownCustomType, typeId));
			}
		}
		
		public override IPatternCustomTypeConverter GetTypeConverter(string typeId)
		{
			PerformanceHelper perf = new PerformanceHelper("K2BESPatternCustomTypeSupport", "GetTypeConverter");
			switch (typeId)
			{
				case "ResponsiveSizes":
					perf.End();
					return K2BESResponsiveSizesTypeConverter.Instance;
			}
			// Unknown ids are passed to the base converter lookup instead of throwing.
			perf.End();
			return base.GetTypeConverter(typeId);
		}
	}
}
