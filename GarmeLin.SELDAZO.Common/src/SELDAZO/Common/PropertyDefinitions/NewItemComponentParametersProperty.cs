/*
 * Exposes one shared instance of a subclass of the Jalnora NewItemComponentParametersProperty
 * definition, which adds no behavior beyond what it inherits.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class NewItemComponentParametersProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NewItemComponentParametersProperty
	{
		private static readonly NewItemComponentParametersProperty _instance = new NewItemComponentParametersProperty();
		public static NewItemComponentParametersProperty Instance { get { return _instance; } }

		/// <summary>
		/// The private constructor leaves the static field as the only way to get an instance.
		/// </summary>
		private NewItemComponentParametersProperty() : base() { }
	}
}
