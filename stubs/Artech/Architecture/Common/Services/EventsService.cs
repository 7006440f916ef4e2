// Stand-in for the host IDE SDK: the IDE-wide event topics.
using Artech.Architecture.Common.Events;

namespace Artech.Architecture.Common.Services
{
    public static class EventsService
    {
        public static EventParticipants Events { get; } = new EventParticipants();
    }
}
