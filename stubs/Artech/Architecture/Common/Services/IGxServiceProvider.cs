// Stand-in for the host IDE SDK: the IDE's services, handed to a package when it is initialized.
using System;

namespace Artech.Architecture.Common.Services
{
    public interface IGxServiceProvider : IServiceProvider
    {
    }
}
