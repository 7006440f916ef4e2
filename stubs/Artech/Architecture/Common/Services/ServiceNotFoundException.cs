// Stand-in for the host IDE SDK: raised when a service the code asks for is not there.
using System;

namespace Artech.Architecture.Common.Services
{
    public class ServiceNotFoundException : Exception
    {
        public ServiceNotFoundException(string message) : base(message) { }
    }
}
