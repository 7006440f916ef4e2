// Stand-in for the host IDE SDK: a property value naming the attributes that must be unique together.
namespace Artech.Genexus.Common.CustomTypes
{
    public class UniqueType : ParseableString
    {
        public UniqueType() { }

        public UniqueType(string data) : base(data) { }
    }
}
