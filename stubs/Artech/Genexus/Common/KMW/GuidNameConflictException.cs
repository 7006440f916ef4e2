// Stand-in for the host IDE SDK: raised when an object found by guid and one found by name differ.
using System;

namespace Artech.Genexus.Common.KMW
{
    public class GuidNameConflictException : Exception
    {
        public GuidNameConflictException(string message) : base(message) { }
    }
}
