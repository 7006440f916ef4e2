namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Keeps the licence handles opened in this session, one for the web generator and one for the
	/// smart device generator, so the licence is checked once per knowledge base. Zero means no
	/// handle is open.
	/// </summary>
	public class StoreHandler
	{
		private static readonly object s_lock = new object();
		private static StoreHandler s_instance;

		private StoreHandler()
		{
		}

		public static StoreHandler GetInstance()
		{
			lock (s_lock)
			{
				if (s_instance == null)
					s_instance = new StoreHandler();
				return s_instance;
			}
		}

		public byte SecurityHandlerWeb { get; set; }

		public byte SecurityHandlerSD { get; set; }

		public bool IsAuthorizedWeb() => SecurityHandlerWeb != 0;

		public bool IsAuthorizedSD() => SecurityHandlerSD != 0;

		/// <summary>
		/// Forgets both handles; the caller closes them first.
		/// </summary>
		public void ResetHandler()
		{
			SecurityHandlerWeb = 0;
			SecurityHandlerSD = 0;
		}
	}
}
