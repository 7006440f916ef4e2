/*
 * Abstract base for a KB object reference property linked to an export-to-CSV flag; its
 * constructor stores that flag and restricts selectable objects to the PATTERN type.
 */
namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	using Artech.Architecture.Language.Entities;
	using LanviRa.Utils.PropertiesDefinition;
	using System;

	public abstract partial class ExportToCsvLayoutObjectProperty : KBObjectReferenceProperty
	{
		protected ExportToCsvLayoutObjectProperty(ExportToCsvProperty ExportToCsvProperty)
		{
			this.ExportToCsvProperty = ExportToCsvProperty;
			this.ObjectTypes = new Guid[] { Jalnora.Architecture.UI.Framework.Services.DomainServices.PATTERN };
		}
	}
}
