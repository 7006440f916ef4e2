/*
 * Declares a reference property whose allowed object type is the CSV-import layout type. Its
 * filter resolver narrows the choices to the package of the linked import property when one is
 * set.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Common.Properties;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ImportFromCsvLayoutObjectProperty : KBObjectReferenceProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ImportFromCsvLayoutObjectProperty()
			: base() 
		{
			// A single type ID, so only objects of the import layout type qualify.
			ObjectTypes = new Guid[] { Entities.ModelTransaction.DesignPattern.ImportFromCsvLayoutType.TypeID };
		}

		public class MyFilterResolver : IFilterResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetFilters(IPropertyBag properties, out KBObjectPackage package, out IObjectList list, out Guid[] objectTypes)
			{
				objectTypes = null;
				package = null;
				ImportFromCsvLayoutObjectProperty prop = properties as ImportFromCsvLayoutObjectProperty;
				// When no import property is linked, package stays null.
				if (prop.ImportFromCsvProperty != null)
				{
						package = prop.ImportFromCsvProperty.Package;
				}
				// The list, like objectTypes, is left null, and the method always returns true.
				list = null;
				return true;
			}
		}
	}
}
