/*
 * Settable page number, page options, paging mode and scroll bar, plus a read-only form designer
 * part and the parent grid node.
 */
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public interface IContentPageProperties
	{
		int Page { get; set; }
		string PageOptions { get; set; }
		PagingMode PagingMode { get; set; }
		ScrollBar ScrollBar { get; set; }
		FormDesignerPart FormDesignerPart { get; }

		BaseGridNode GetParentBaseGridNode();
	}
}
