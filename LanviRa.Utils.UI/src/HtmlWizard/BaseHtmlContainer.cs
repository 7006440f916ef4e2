namespace LanviRa.Utils.UI.HtmlWizard
{
    /// <summary>
    /// The page that lays out a wizard (its step list, content frames and navigation buttons).
    /// </summary>
    public interface BaseHtmlContainer
    {
        string Html { get; }

        /// <summary>
        /// True when each step has its own frame, so a step's page is loaded once and kept.
        /// </summary>
        bool LoadPageOnlyOnce();

        /// <summary>
        /// True when the layout shows the new step before the step's page is built.
        /// </summary>
        bool GoToContainerNextStepBeforeGetHtml();
    }
}
