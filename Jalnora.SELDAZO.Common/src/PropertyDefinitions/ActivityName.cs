/*
 * Declares a string property with an abstract base and a concrete subclass. The subclass's static
 * constructor stores the one instance made here in Instance.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class ActivityNameProperty : ActivityNamePropertyBase
	{
		/// <summary>
		/// Protected, so outside code cannot create new instances and uses Instance instead.
		/// </summary>
		protected ActivityNameProperty() : base() { }
		static ActivityNameProperty()
		{
			 Instance = new ActivityNameProperty();
		}
	}

	public abstract class ActivityNamePropertyBase : Property<string>
    {
    }
}
