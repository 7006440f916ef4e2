/*
 * Declares an abstract object-reference property for the CSV import layout object, whose behaviour
 * all comes from KBObjectReferenceProperty.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Options;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Text.Csv;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Adds no members, so every behaviour comes from KBObjectReferenceProperty and from
	/// subclasses.
	/// </summary>
	public abstract class ImportFromCsvLayoutObjectProperty : KBObjectReferenceProperty
	{		
	}
}
