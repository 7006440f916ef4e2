// K2BESCustomProperties adds PropertiesDefinition.Action.ActivityNameProperty to an action's
// properties beside this folder's TransactionNameProperty and StandardActivityTypeProperty.
// It is 001's activity name definition, in the form of those two, whose default, for a standard action, is the related
// transaction's user activity (Editor's ActionActivityNameSecurityNameResolver, which nothing else hands on).
using GarmeLin.GarroTix.Editor;

namespace GarmeLin.GarroTix.PropertiesDefinition.Action
{
	public class ActivityNameProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ActivityNamePropertyBase
	{
		public static readonly ActivityNameProperty Instance = new ActivityNameProperty();

		private ActivityNameProperty()
		{
			DefaultResolver = new ActionActivityNameSecurityNameResolver();
		}
	}
}
