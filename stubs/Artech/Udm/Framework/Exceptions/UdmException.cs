// Stand-in for the host IDE SDK: an error of the model framework.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Udm.Framework.Exceptions
{
    public class UdmException : Exception
    {
        public UdmException(string message) : base(message) { }
    }
}
