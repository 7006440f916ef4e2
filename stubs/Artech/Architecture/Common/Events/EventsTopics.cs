// Stand-in for the host IDE SDK: the topics of the knowledge base events the event broker raises, as subscribers
// name them (the same strings the stand-in raises, e.g. from KBObject.Save).
namespace Artech.Architecture.Common.Events
{
    public static class EventsTopics
    {
        public const string BeforeSaveKBObject = "event://KnowledgeBase/BeforeSaveKBObject";
    }
}
