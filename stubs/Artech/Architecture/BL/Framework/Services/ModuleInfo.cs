// Stand-in for the host IDE SDK: a module offered by a module server.
namespace Artech.Architecture.BL.Framework.Services
{
    public class ModuleInfo
    {
        public ModuleInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
