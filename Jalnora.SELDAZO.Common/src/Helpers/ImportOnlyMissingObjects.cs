using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.Common.Helpers
{
	/// <summary>
	/// Use to import only the missing objects to the current KB
	/// </summary>
	public class ImportOnlyMissingObjects : ImportType
	{
		private const string SELDAZOAttributeValue = "SELDAZOAttributeValue";

		// This list will be populated only if a subset of object types exists to import
		private readonly List<Guid> EnabledTypes;

		/// <summary>
		/// New import type instance that imports all objects
		/// </summary>
		public ImportOnlyMissingObjects()
		{
			this.EnabledTypes = new List<Guid>();
		}

		/// <summary>
		/// New import type instance that imports only <paramref name="enabledTypes"/>
		/// </summary>
		/// <param name="enabledTypes">GUIDs of the object types to be imported</param>
		public ImportOnlyMissingObjects(IEnumerable<Guid> enabledTypes) : this()
		{
			this.EnabledTypes.AddRange(enabledTypes);
		}

		#region Overrides of ImportType
		public override bool Include(IExportItem exportItem, KBObject current)
		{
			// This object is always imported, even when it already exists in full.
			if (exportItem.ObjectName == SELDAZOAttributeValue)
				return true;

			// Existing folders and header-only objects may still be filled in.
			if (current != null && !KBObjectHelper.IsHeaderOnly(current) && !(current is Folder))
				return false;// Exists and is not a header, so don't override it...

			// An empty list means every object type is enabled.
			return this.EnabledTypes.Count == 0 || this.EnabledTypes.Contains(exportItem.Type);
		}
		#endregion
	}

	public class BasicThemeObjectImportType : ImportOnlyMissingObjects
	{
		private static readonly string[] FORCE_IMPORT_OBJECTS = new[] { "SELDAZOMultiLevelMenu" };

		#region Overrides of ImportType
		public override bool Include(IExportItem exportItem, KBObject current)
		{
			// The logout panel is imported only when a complete copy already exists; it is never
			// created new or filled in from a header.
			if (exportItem.ObjectName == "SELDAZOLogout" && exportItem.Type == ObjClass.WebPanel)
				return current != null && !KBObjectHelper.IsHeaderOnly(current);

			// If object is one of the listed, force import.
			// this will make to replace them even if they already exist
			// and are not header objects			
			if (FORCE_IMPORT_OBJECTS.Contains(exportItem.ObjectName))
				return true;

			return base.Include(exportItem, current);
		}
		#endregion
	}
}
