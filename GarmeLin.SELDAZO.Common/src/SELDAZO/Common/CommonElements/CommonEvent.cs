/*
 * Declares an abstract event contract whose implementations report a name, a type, begin and end
 * codes, and a use flag.
 */
namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonEvent
    {
        // Interface
        public abstract string GetName();
        public abstract string GetEventType();
        public abstract string GetBeginCode();
        public abstract string GetEndCode();
        public abstract bool GetUseInWorkWith();
    
    }

}
