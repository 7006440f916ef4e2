/*
 * Extension methods that find the designer node owning a property bag. They return null when the
 * owner is not BaseDesignerNodeAttributes, and the generic form also returns null when that node
 * is not a T.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	public static class ObjectDesignerResolverHelper
	{
		public static BaseDesignerNode GetOwnerNode(this IPropertyBag properties)
		{
			return (PropertyBag.Owner(properties) as BaseDesignerNodeAttributes)?.Node;
		}

		public static T GetOwnerNode<T>(this IPropertyBag properties) where T : BaseDesignerNode
		{
			return GetOwnerNode(properties) as T;
		}
	}
}
