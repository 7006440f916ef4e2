// Stand-in for the host IDE SDK: the topics of the events the IDE-wide event broker (EventsService.Events) raises, as
// subscribers name them (the same strings the stand-in raises: an object saved from the UI, DocumentManagerService.SaveDocument).
namespace Artech.Architecture.Common.Events
{
    public static class EventsTopics
    {
        public const string BeforeSaveKBObject = "event://UI/BeforeSaveKBObject";
    }
}
