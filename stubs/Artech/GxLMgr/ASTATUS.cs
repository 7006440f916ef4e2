// Stand-in for the host IDE's licence manager (GxLMgr): the authorization status codes a refused licence check reports,
// as 012's validator names them; the values are those 009's sibling validator compares with (31: not enough credits,
// 0: denied).
namespace GxLMgr
{
    public enum ASTATUS
    {
        AUTHORIZATION_DENIED = 0,
        AUTHORIZATION_NOT_ENOUGH_CREDITS = 31,
    }
}
