using System;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region OnMetadataChangeEventArgs
	/// <summary>
	/// Eventargs para el evento OnMetadataChanged
	/// </summary>
	public class OnMetadataChangeEventArgs : EventArgs
	{
		#region constructors

		/// <summary>
		/// Eventargs para el evento OnMetadataChanged
		/// </summary>
		/// <param name="metadata">Objeto de metadata que generó el evento</param>
		/// <param name="changeOperation">La operación que hizo que cambie la metadata o null</param>
		public OnMetadataChangeEventArgs(FormDesignerPart metadata, IFormDesignerOperation changeOperation)
		{
			Metadata = metadata;
			ChangeOperation = changeOperation;
		}

		#endregion // constructors

		#region properties

		/// <summary>
		/// Obtiene la operación que disparó el evento
		/// </summary>
		public IFormDesignerOperation ChangeOperation { get; }

        /// <summary>
        /// Obtiene el metadata
        /// </summary>
        public FormDesignerPart Metadata { get; }

        #endregion
	}

	#endregion //OnMetadataChangeEventArgs
}
