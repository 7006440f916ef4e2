/*
 * One pop-over entry: its control, URL, display condition and two security condition strings.
 */
namespace Jalnora.SELDAZO.Common.Helpers.PopOver
{
    public interface IPopOverNode
    {
        string GetControl();
        string GetUrl();
        string GetCondition();
        string GetSecurityInGridCondition();
        string GetSecurityPlainCondition();
    }
}
