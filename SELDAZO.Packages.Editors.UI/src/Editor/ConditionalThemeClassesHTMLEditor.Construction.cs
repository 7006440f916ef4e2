using System.ComponentModel;
using Jalnora.SELDAZO.Common.Types;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    // The constructors of the editor form, among them the one that
    // ConditionalThemeClassesAbstractEditor.EditValue calls.
    public partial class ConditionalThemeClassesHTMLEditor
    {
        public const string FormIdentifier = "ConditionalThemeClassesHTMLEditor";

        readonly ConditionalThemeClassesWebPage Page;

        // SELDAZOForm's parameterless constructor is private, so this one passes the form id as the
        // constructor below does.
        public ConditionalThemeClassesHTMLEditor() : base(FormIdentifier)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The value and the offered classes are kept before the page is built, since the page
        /// renders them. The page's browser is hosted in this form, so it is created after
        /// InitializeComponent.
        /// </summary>
        public ConditionalThemeClassesHTMLEditor(ConditionalThemeClasses value, ITypeDescriptorContext context, string[] availableClasses) : base(FormIdentifier)
        {
            Value = value;
            AvailableClasses = availableClasses;
            InitializeComponent();
            Page = new ConditionalThemeClassesWebPage(this, new LanviRa.Utils.UI.Controls.WebBrowser(this));
        }
    }
}
