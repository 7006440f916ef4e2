using Artech.Common.Collections;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Abstract class that must be inherited by the packages that provides arguments to pattern.
    /// Pattern will request always one argument per parameter, so this method must return 
    /// an argument per parameter.
    /// </summary>
    public abstract class CommonArguments
    {   
        /// <summary>
        /// Gets the arguments that are needed by the pattern to construct the argument list
        /// that will be passed to the program executed. server.
        /// </summary>
        public abstract IBaseCollection<CommonArgument> GetArguments();

    }
}
