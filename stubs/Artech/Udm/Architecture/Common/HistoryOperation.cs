// Stand-in for the host IDE SDK: what a history entry of an entity records (creation or update).
namespace Artech.Udm.Architecture.Common
{
    public enum HistoryOperation
    {
        Create,
        Update,
    }
}
