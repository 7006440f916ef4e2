// Stand-in for the host IDE SDK: options given when an object is saved.
namespace Artech.Architecture.Common.Objects
{
    public class KBObjectSavePreferences
    {
        public bool ForceSave { get; set; }
        public bool CheckBeforeSave { get; set; } = true;
        public bool ForceSaveDefaultParts { get; set; }
    }
}
