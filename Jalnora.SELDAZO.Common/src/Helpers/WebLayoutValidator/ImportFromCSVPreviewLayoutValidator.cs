/*
 * Configures the checks for a CSV import preview layout. It requires a grid matched by controlName
 * and three variable items matched by an attribute named attribute. It also requires a set of
 * variables and one subroutine. All the checking is done by the base Validate.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{ 
	internal class ImportFromCSVPreviewLayoutValidator : BaseLayoutValidator
	{
		#region Singleton Implementation
		private static readonly ImportFromCSVPreviewLayoutValidator instance = new ImportFromCSVPreviewLayoutValidator();
		public static ImportFromCSVPreviewLayoutValidator GetInstance()
		{
			return instance;
		} 
		
		private ImportFromCSVPreviewLayoutValidator()
		{
			// For instance, ControlToFindGridVariable("RowNumber") builds the query
			// .//item[@attribute="&RowNumber"].
			_atomicItems = new List<ControlToFindInLayout>(
				new ControlToFindInLayout[]
					{
						new ControlToFindInLayout("simplegrid", @"ImportPreview", "Grid", true),
						ControlToFindGridVariable("MessagesJSon"),
						ControlToFindGridVariable("ViewMessages"),
						ControlToFindGridVariable("RowNumber")
					});
			_containerItems = new List<ControlToFindInLayout>();

			_requiredVariables = new List<string>() {"Messages", 
				"RecordCount", "ImportOptions", "CurrentPage", "FullFileName", "Validate", "RowNumber"};

			_requiredSubroutines = new List<string>() {"AfterConfirm"};

		}
		#endregion 
	}
}
