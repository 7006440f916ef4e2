/*
 * Declares one method that adds an HTML form section from inner XML, returning an integer.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	public interface IHTMLFormProcessor
	{
		int AddHTMLFormSection(string innerXml);
	}
}
