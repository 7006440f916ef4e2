/*
 * Provides the shared "List user activity" property, stored as UserActivityList. Apart from this
 * name and label, all behaviour comes from UserActivityPropertyBase.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class ListUserActivityProperty : UserActivityPropertyBase
	{
		public static readonly ListUserActivityProperty Instance = new ListUserActivityProperty();
		private ListUserActivityProperty() : base("UserActivityList", "List user activity")
		{
		}
	}
}
