// Stand-in for the host IDE SDK: information about a user control instance.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Services.UserControls
{
    public interface IUserControlInfo
    {
        string GetClickedElementId();
    }
}
