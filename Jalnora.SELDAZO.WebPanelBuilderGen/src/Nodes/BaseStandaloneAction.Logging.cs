/*
 * Holds one ActActivityGridKeyBuilder per node and creates it on first read of the property, so
 * the logging generator always adds keys to that same instance.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//Activity logging
	public partial class BaseStandaloneAction
	{
		private ActActivityGridKeyBuilder _activityGridKeyBuilder;

		#region Public Properties

		public ActActivityGridKeyBuilder ActIvityLogGridKeyBuilder
		{
			get
			{
				if (_activityGridKeyBuilder == null)
				{
					_activityGridKeyBuilder = new ActActivityGridKeyBuilder();
				}

				return _activityGridKeyBuilder;
			}
		}

		#endregion
	}
}
