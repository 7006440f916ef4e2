// Stand-in for the host IDE SDK: a user control instance on a web form.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common.Services;

namespace Artech.Genexus.Common.Services.UserControls
{
    public interface IWebUserControl
    {
        ControlDefinition Definition { get; }
        PropertiesObject Properties { get; }
    }
}
