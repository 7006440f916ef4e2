using Artech.Common.Diagnostics;
using Artech.Common.Location;

namespace LanviRa.Utils
{
    /// <summary>
    /// Representa un mensaje tipo error.
    /// </summary>
    public partial class OutputError : Artech.Common.Diagnostics.OutputError
    {
        /// <summary>
        /// Inicializa una nueva instancia de la clase OutputError con un mensaje de la resources.
        /// </summary>
        /// <param name="msg">El Mensaje de ReSources.</param>
        public OutputError(Message msg)
            : this(msg.FormattedCode, msg.Text, MessageLevel.Error)
        { }
        /// <summary>
        /// Inicializa una nueva instancia de la clase OutputError 
        /// con un mensaje de la resources.
        /// </summary>
        /// <param name="msg">El Mensaje de ReSources.</param>
        /// <param name="position">Posicion dentro del elemento objeto Artech que se mostrara con el Error.</param>
        public OutputError(Message msg, params IPosition[] position)
            : this(msg.FormattedCode, msg.Text, MessageLevel.Error, position)
        { }

        /// <summary>
        /// Inicializa una nueva instancia de la clase OutputError 
        /// con un mensaje de la resources.
        /// </summary>
        /// <param name="msg">El Mensaje de ReSources.</param>
        /// <param name="level">Nivel del mensaje.</param>
        /// <param name="position">Posicion dentro del elemento objeto Artech que se mostrara con el Error.</param>
        internal OutputError(Message msg, MessageLevel level, params IPosition[] position)
            : this(msg.FormattedCode, msg.Text, level, position)
        { }
    }

    /// <summary>
    /// Representa un mensaje tipo Mensaje.
    /// </summary>
    public class OutputMessage : OutputError
    {
        /// <summary>
        /// Inicializa una nueva instancia de la clase OutputMessage 
        /// con un mensaje de la resources.
        /// </summary>
        /// <param name="msg">El Mensaje de ReSources.</param>
        public OutputMessage(Message msg)
            : base(msg, MessageLevel.Info)
        { }

        /// <summary>
        /// Inicializa una nueva instancia de la clase OutputMessage 
        /// con un mensaje de la resources.
        /// </summary>
        /// <param name="msg">El Mensaje de ReSources.</param>
        /// <param name="position">Posicion dentro del elemento objeto Artech que se mostrara con el Error.</param>
        public OutputMessage(Message msg, params IPosition[] position)
            : base(msg.FormattedCode, msg.Text, MessageLevel.Info, position)
        { }
    }

    /// <summary>
    /// Representa un mensaje tipo Warning.
    /// </summary>
    public class OutputWarning : OutputError
    {
        /// <summary>
        /// Inicializa una nueva instancia de la clase OutputWarning 
        /// con un mensaje de la resources.
        /// </summary>
        /// <param name="msg">El Mensaje de ReSources.</param>
        public OutputWarning(Message msg)
            : base(msg, MessageLevel.Warning)
        { }

        /// <summary>
        /// Inicializa una nueva instancia de la clase OutputWarning 
        /// con un mensaje de la resources.
        /// </summary>
        /// <param name="msg">El Mensaje de ReSources.</param>
        /// <param name="position">Posicion dentro del elemento objeto Artech que se mostrara con el Error.</param>
        public OutputWarning(Message msg, params IPosition[] position)
            : base(msg.FormattedCode, msg.Text, MessageLevel.Warning, position)
        { }
    }
}
