/*
 * Exposes one shared, read-only Message instance named Unknown, built with its default
 * constructor.
 */
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
    public class Messages
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Messages()
        {
        }
        public static readonly Message Unknown = new Message();
    }
}
