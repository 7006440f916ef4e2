/*
 * Reads a condition property from a property bag and returns it as this project's ConditionType.
 * It returns null if the value is absent or is not a condition.
 */
using System.ComponentModel;

using Jalnora.Architecture.UI.Framework.Agent;
using Jalnora.Architecture.UI.Framework.ContentManagement;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Selection;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		#region Public Static
        public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
        {
			ConditionType result = null;
			object propertyValue = ptyBag.GetPropertyValue(propertyName);
			Jalnora.Genexus.Common.CustomTypes.ConditionType tmpCndType = propertyValue as Jalnora.Genexus.Common.CustomTypes.ConditionType;
			
			if (tmpCndType == null)
			{
				ConditionType oldCondition = propertyValue as ConditionType;
				if (oldCondition != null)
				{
					result = oldCondition;
				}
			}

			if (result == null)
			{
				if (tmpCndType != null)
				{
					// Any value that casts to the base condition type, including an instance of
					// this subclass, is rebuilt as a new object from its Parent and Data.
					result = new ConditionType(tmpCndType.Parent, tmpCndType.Data);
					// Blank text such as "   " is stored as null, so callers can treat empty and
					// whitespace-only conditions the same way.
					if (string.IsNullOrWhiteSpace(result.Data))
					{
						result.Data = null;
					}
				}
			}	
			return result;
        }
		#endregion
	}
}
