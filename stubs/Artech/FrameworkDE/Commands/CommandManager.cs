// Stand-in for the host IDE SDK: the IDE's command manager settings.
namespace Artech.FrameworkDE.Commands
{
    public static class CommandManager
    {
        /// <summary>Whether commands write how long they took.</summary>
        public static bool MeasureTime { get; set; }
    }
}
