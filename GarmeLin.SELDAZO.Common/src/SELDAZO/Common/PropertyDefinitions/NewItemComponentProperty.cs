/*
 * Exposes one shared instance of a subclass of the Jalnora NewItemComponentProperty definition,
 * which adds no behavior of its own.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class NewItemComponentProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NewItemComponentProperty
	{
		/// <summary>
		/// This object is created once, when the type is initialized, and Instance returns it on
		/// every call.
		/// </summary>
		private static readonly NewItemComponentProperty _instance = new NewItemComponentProperty();
		public static NewItemComponentProperty Instance { get { return _instance; } }

		private NewItemComponentProperty() : base() { }
	}
}
