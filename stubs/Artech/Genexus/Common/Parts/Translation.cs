// Stand-in for the host IDE SDK: the translation of a message in a language.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Parts
{
    public class Translation
    {
        public enum MessageType { Tool = 0, User = 1, GeneXus = 2 }

        public MessageType MsgType { get; set; }
        public int MessageId { get; set; }
        public string Message { get; set; }
        public string TranslatedMsg { get; set; }
    }
}
