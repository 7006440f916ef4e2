// Stand-in for the host IDE SDK: the error of an entity saved under a name it cannot have.
namespace Artech.Udm.Framework.Exceptions
{
    public class EntityInvalidNameException : UdmException
    {
        public EntityInvalidNameException(string message) : base(message) { }
    }
}
