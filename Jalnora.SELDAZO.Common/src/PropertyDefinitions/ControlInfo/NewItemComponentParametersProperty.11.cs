/*
 * Abstract ObjectParametersType property. Its instance constructor sets ObjectTypes to a single
 * entry, the web component module root. It returns null for the visibility resolver. It supplies
 * an AddItemPropertiesBuilder over itself, with false as its second argument.
 */
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
	{
		public NewItemComponentParametersProperty()
		{
			ObjectTypes = new System.Guid[] { Jalnora.Architecture.Common.Objects.WorkWithDevicesConstants.ModuleRoot.WebComponent };
		}

		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return null;
		}

		public override IAddItemPropertiesResolver GetAddItemPropertiesResolver()
		{
			return new AddItemPropertiesBuilder(this, false);
		}
	}
}
