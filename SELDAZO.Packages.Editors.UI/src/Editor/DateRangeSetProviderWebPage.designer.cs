namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class DateRangeSetProviderWebPage : LanviRa.Utils.UI.Controls.WebPage
	{
		private void Control_Shown(object sender, System.EventArgs e)
		{
			Browser.Control.FindForm().Shown -= Control_Shown;
			Browser.SetHtml(this.Html);
		}

		public override string Html
		{
            get
            {
                return this.content.TransformText();
            }
		}

	}
}
