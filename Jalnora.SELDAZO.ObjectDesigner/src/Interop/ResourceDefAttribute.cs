using System;
using Artech.Genexus.Common.Objects;
using static Artech.Architecture.Common.Services.ImportOptions;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// Attribute that defines a resource
    /// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
	public class ResourceDefAttribute : System.Attribute
	{
		/// <summary>
		/// Type of attribute import pattern
		/// </summary>
		public enum ImportTypeEnum
		{
			/// <summary>
			/// Import newer objects (newer version number and last update date)
			/// </summary>
			NewerObjects = 0,
			/// <summary>
			/// Import all objects yet identified as shared
			/// </summary>
			AllObjects = 1,
			/// <summary>
			/// Import objects it will only import the objects that do not exist
			/// </summary>
			OnlyMissingObjects = 3,
			/// <summary>
			/// Import the objects that have different versions.
			/// </summary>
			DifferentsObjects = 2
		}

        private readonly string _xpzFileName;
        private readonly Version _version;
		private readonly string _id;
		private readonly Guid _generatorId;
		private ThemeOptions _themeImportBehavior;
		private ThemeClassConflict	_classConflicts;
		private ImportTypeEnum _importType;
		private int _order;


        public ResourceDefAttribute(string id, string xpzfileName, string version, int order, string generatorId)
		{
			_id = id;
            _xpzFileName = xpzfileName;
            // Version strings must parse, e.g. "3.0.10"; a malformed string throws when the
            // attribute is read.
            _version = new Version(version);
            _themeImportBehavior = ThemeOptions.Nothing;
            _classConflicts = ThemeClassConflict.IgnoreClass;
            // Defaults: no theme import, ignore class conflicts, import newer objects only.
            _importType = ImportTypeEnum.NewerObjects;
			_order = order;
			// The generator id must be a valid Guid string, or Guid throws.
			_generatorId = new Guid(generatorId);
		}


		/// <summary>
		/// Resource file name (embedded in the same library)
		/// </summary>
		public string XPZFileName => _xpzFileName;


		/// <summary>
		/// Version of the resource. For versions lowerthan 3.0.10, it will always import the resource.
		/// </summary>
		public Version Version => _version;


		/// <summary>
		/// Identifies uniquely the resource
		/// </summary>
		public string Id => _id;

		/// <summary>
		/// Guid of the object that contains the resource
		/// </summary>
		public Guid GeneratorId => _generatorId;

		/// <summary>
		/// Behavior of the import regarding the object style
		/// </summary>
		public ThemeOptions ThemeImportBehavior
		{
			get =>_themeImportBehavior;
			set { _themeImportBehavior = value; }
		}
		/// <summary>
		/// Behavior of the import in case of an error regarging de object style
		/// </summary>
		public ThemeClassConflict ClassConflicts
		{
			get => _classConflicts;
			set { _classConflicts = value; }
		}

		/// <summary>
		/// Type of import pattern
		/// </summary>
		public ImportTypeEnum ImportType
		{
			get => _importType;
			set { _importType = value; }
		}

		/// <summary>
		/// Returns the name of the property that will save the DateTime of the resource import
		/// </summary>
		/// <returns>Property Name</returns>
		public string GetResourcePropertyName()
		{
            // Keys the import record by generator and resource, e.g. generator Guid "…" with id
            // "Core" gives "<guid>_Core", so equal ids under different generators do not clash.
            return string.Format("{0}_{1}", _generatorId.ToString(), _id);
		}

		/// <summary>
		/// order in which resources will be imported 
		/// </summary>
		public int Order
		{
			get { return _order; }
			set { _order = value; }
		}
	}
}
