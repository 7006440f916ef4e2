/*
 * Fixes a property's visibility at construction, independent of the bag and of other properties,
 * so it declares no dependencies.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	class VisibleResolver : IVisibleResolver
	{
		private readonly bool _Visible;
		public VisibleResolver(bool visible)
		{
			_Visible = visible;
		}

		#region IVisibleResolver Members

		public bool IsVisible(IPropertyBag properties)
		{
			return _Visible;
		}
		#endregion

		#region IResolver Members
		public string[] GetDependencies()
		{
			return new string[] { };
		}
		#endregion
	}
}
