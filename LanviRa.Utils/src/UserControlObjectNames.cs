/*
 * Names user-control objects as string constants. Members with an object prefix name parts of that
 * object, and two nested classes hold the paging bar's events and properties.
 */
namespace LanviRa.Utils
{
    public static class UserControlObjectNames
    {
        /// <summary>
        /// PagingBar is the only value written as a dotted, namespace-style name. The other object
        /// values start with K2BT_, except the Stepper description.
        /// </summary>
        public const string PagingBar = "LanviRa.Controls.PagingBar";
        public const string K2BT_Stepper = "K2BT_Stepper";
        /// <summary>
        /// This value is a two-word string with a space, unlike the K2BT_ identifiers around it.
        /// </summary>
        public const string K2BT_StepperDescription = "Stepper LanviRa";
        public const string ModalWindow = "K2BT_ModalWindow";
        public const string ConfirmDialog = "K2BT_ConfirmDialog";
        public const string ActionGroup = "K2BT_ActionGroup";
        /// <summary>
        /// Members prefixed ActionGroup_, ModalWindow_ and Component_ hold short part names without
        /// that prefix; the prefix exists only in the member names.
        /// </summary>
        public const string ActionGroup_Contents = "Contents";
        public const string ActionGroup_HeaderCaption = "HeaderCaption";
        public const string ActionGroup_HeaderImageURI = "HeaderImageURI";
        public const string ModalWindow_ModalContentSlot = "ModalContent";
        public const string Component = "K2BT_Component";
        public const string Component_Title = "Title";
        public const string Component_Icon = "Icon";
        public const string Component_Collapsible = "Collapsible";
        public const string Component_Open = "Open";
        public const string Component_ShowBorders = "ShowBorders";
        public const string Component_ContainsEditableForm = "ContainsEditableForm";
        /// <summary>
        /// The event values OnOpen and OnCollapse drop the Event suffix that their member names
        /// carry.
        /// </summary>
        public const string Component_OnOpenEvent = "OnOpen";
        public const string Component_OnCollapseEvent = "OnCollapse";
        public const string Component_ContentSlot = "Content";

        /// <summary>
        /// The events cover the first, previous, next and last pages plus a go-to-page event. The
        /// properties give the current and last page numbers, HasNextPage and HideIfOnePage.
        /// </summary>
        public static class PagingBarEvents
        {
            public const string FirstPage = "FirstPage";
            public const string PreviousPage = "PreviousPage";
            public const string NextPage = "NextPage";
            public const string LastPage = "LastPage";
            public const string GoToPage = "GoToPage";
        }

        public static class PagingBarProperties
        {
            public const string CurrentPageNumber = "CurrentPageNumber";
            public const string LastPageNumber = "LastPageNumber";
            public const string HasNextPage = "HasNextPage";
            public const string HideIfOnePage = "HideIfOnePage";
        }
    }
}
