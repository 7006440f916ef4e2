using System;

namespace LanviRa.Utils.UI
{
    /// <summary>
    /// Handles a link followed in an HTML message box; returns true when it dealt with the link.
    /// </summary>
    public delegate bool LinkEventHandler(Uri url);
}
