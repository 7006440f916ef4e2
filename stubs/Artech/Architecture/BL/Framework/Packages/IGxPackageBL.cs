// Stand-in for the host IDE SDK: marks a package that extends the business layer.
using Artech.Architecture.Common.Packages;

namespace Artech.Architecture.BL.Framework.Packages
{
    public interface IGxPackageBL : IGxPackage
    {
    }
}
