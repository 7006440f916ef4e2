// Its callers (part 008's CommonActions.FormConfirmAbstract, part 006's web form nodes) append the confirm dialog to an
// abstract form; 006's and 008's action groups name their grid column's class.
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Common.CommonGenerationHelpers
{
    public static class Actions
    {
        /// <summary>
        /// User control of the confirm dialog; its events are ConfirmDialogEvents.OnOKClicked and
        /// OnCancelClicked.
        /// </summary>
        public const string ConfirmDialogUserControl = "K2BT_ConfirmDialog";

        /// <summary>
        /// Appends the confirm dialog user control, named controlName, to the abstract web form in
        /// place. The generated code handles its events as "Event controlName.OnOKClicked".
        /// </summary>
        public static void AppendConfirmActionWebForm(StringBuilder sb, KBModel model, string controlName)
        {
            sb.Append(WebLayoutHelper.UserControl(model, controlName, ConfirmDialogUserControl));
        }

        /// <summary>
        /// The column class of the in-grid actions of the action group at the given 1-based position among
        /// the grid's groups (part 006's ActionGroupNode, part 008's CommonActionGroup), so each group's column can be styled.
        /// </summary>
        public static string GetColumnClassForGridActionsInActionGroup(int position)
        {
            return ThemesManagment.ThemeClasses.ActionColumn + "_Group" + position;
        }
    }
}
