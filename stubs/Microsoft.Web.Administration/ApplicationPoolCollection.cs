// Stand-in for Microsoft.Web.Administration: the application pools of the server.
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public class ApplicationPoolCollection : List<ApplicationPool>
    {
    }
}
