/*
 * Narrows the base missing-object import rule: an export item is included only when the base class
 * includes it and its type is Image.
 */
using System;
using Artech.Architecture.Common.Services;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
namespace Jalnora.SELDAZO.Common.Helpers
{
	public class ImportOnlyMissingImages : ImportOnlyMissingObjects
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Include(IExportItem exportItem, KBObject current)
		{
			return base.Include(exportItem, current) && exportItem.Type == ObjClass.Image;
		}
	}
}
