/*
 * Wraps the parser's block search so that callers pass one start marker and one end marker and ask
 * for a single block.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode : BaseDesignerRootNode
	{
		private string GetBlock(BasicParser parser, string searchedStart, string blockEnd)
		{
			return parser.GetBlock(new string[] { searchedStart }, new string[] { blockEnd }, 1/*numBlocks*/, false);
		}
	}
}
