/*
 * Event data pairing a form designer part with the designer operation that changed its metadata.
 * Both are fixed in the constructor and are read-only for handlers.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public class OnMetadataChangeArgs : EventArgs
	{
		private readonly FormDesignerPart _Metadata;
		private readonly Commands.IFormDesignerOperation _ChangeOperation;

		public OnMetadataChangeArgs(FormDesignerPart metadata, Commands.IFormDesignerOperation changeOperation)
		{
			_Metadata = metadata;
			_ChangeOperation = changeOperation;
		}

		public Commands.IFormDesignerOperation ChangeOperation
		{
			get
			{
				return _ChangeOperation;
			}
		}

		public FormDesignerPart Metadata
		{
			get
			{
				return _Metadata;
			}
		}		
	}
}
