/*
 * An import filter that skips a fixed set of master page objects by exact name unless the current
 * object is header-only, while every other item is included.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public class DoNotImportMasterPage : ImportType
	{
		private readonly string[] _masterPages;

		public override bool Include(IExportItem exportItem, KBObject current)
		{
			// A null current object is always included.
			if (current != null && Enumerable.Contains(_masterPages, current.Name) && !KBObjectHelper.IsHeaderOnly(current))
			{
				return false;
			}
			return true;
		}

		public DoNotImportMasterPage()
		{
			// Names are compared with default string equality, so matching is case-sensitive.
			this._masterPages = new string[]
			{
				"K2BWWMasterPageDesigner",
				"K2BWWMasterPageFlat",
				"K2BWWMasterPageFlatCompact",
				"K2BWWMasterPageModern",
				"K2BWWMasterPageModernDesigner",
				"K2BWWMasterPageOrion"
			};
		}
	}
}
