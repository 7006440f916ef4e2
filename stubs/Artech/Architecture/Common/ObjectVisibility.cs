// Stand-in for the host IDE SDK: who can call an object from outside its module (its "ObjectVisibility" property).
namespace Artech.Architecture.Common
{
    public enum ObjectVisibility
    {
        Private,
        Public
    }
}
