/*
 * A contract for objects that expose one read-only HtmlWizard Page.
 */
using LanviRa.Utils.UI.HtmlWizard;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
	public interface IPage
	{
    Page Page
  {
    get;
  }
	}
}
