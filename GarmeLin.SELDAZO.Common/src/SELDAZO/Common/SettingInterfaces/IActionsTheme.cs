/*
 * Theme names for the action tables placed at the bottom, top, left and right.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IActionsTheme
    {
        string TableActionsBottom { get; }

        string TableActionsTop { get; }

        string TableActionsLeft { get; }

        string TableActionsRight { get; }
    }
}
