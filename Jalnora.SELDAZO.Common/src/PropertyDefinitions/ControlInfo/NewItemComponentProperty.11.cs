/*
 * Abstract KBObjectReference property. Each instance gets ObjectTypes set to only the web
 * component module root. It returns null for its visibility resolver. It hands add-item handling
 * to an AddItemPropertiesBuilder over itself, with false passed as the flag.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Helpers;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentProperty : Property<KBObjectReference>
	{
		public NewItemComponentProperty()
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
