namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Properties;
	using LanviRa.Utils;

	/// <summary>
	/// Represents Unique Dataview Property. Used to edit and manage the Unique Dataview property.
	/// </summary>
	public abstract class UniqueProperty : Property<UniqueType> { }
}
