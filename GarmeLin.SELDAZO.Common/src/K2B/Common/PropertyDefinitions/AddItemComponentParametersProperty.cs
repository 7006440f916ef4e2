/*
 * Holds one shared AddItemComponentParametersProperty of this subtype, created once by the static
 * constructor, while all property behavior comes from the same-named base class.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class AddItemComponentParametersProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentParametersProperty
	{
		private static readonly AddItemComponentParametersProperty instance;

		static AddItemComponentParametersProperty()
		{
			instance = new AddItemComponentParametersProperty();
		}

		/// <summary>
		/// The new modifier hides the base Instance, so only lookups that name this type get this
		/// object.
		/// </summary>
		public new static AddItemComponentParametersProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
