// Stand-in for the host IDE SDK: an event a user control raises.
namespace Artech.Genexus.Common.Objects
{
    public class UserControlEvent
    {
        public UserControlEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
