// Stand-in for TIA Portal's compiler results (Siemens.Engineering.Compiler). A result is read from
// the <Message> elements of the compiled items in the stand-in's project file (see Engineering.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Siemens.Engineering.Compiler
{
    public enum CompilerOptions { Software, HWConfiguration }

    public enum BuildOptions { None, Build, Rebuild }

    public enum CompilerResultState { Success, Warning, Error }

    public class CompilerResultMessage
    {
        internal CompilerResultMessage(string path, string description, int errors, int warnings, IList<CompilerResultMessage> messages, DateTime time)
        {
            Path = path;
            Description = description;
            Messages = new CompilerResultMessageAggregation(messages);
            ErrorCount = errors + messages.Sum(m => m.ErrorCount);
            WarningCount = warnings + messages.Sum(m => m.WarningCount);
            DateTime = time;
        }

        /// <summary>
        /// A message for one compiled item (a block or a device item), holding the item's messages.
        /// </summary>
        internal static CompilerResultMessage Group(XElement item, string description, DateTime time)
        {
            return new CompilerResultMessage((string)item.Attribute("Name"), description, 0, 0, item.Elements("Message").Select(m => Read(m, time)).ToList(), time);
        }

        private static CompilerResultMessage Read(XElement message, DateTime time)
        {
            return new CompilerResultMessage((string)message.Attribute("Path") ?? "", (string)message.Attribute("Description") ?? "",
                Xml.Int(message, "Errors"), Xml.Int(message, "Warnings"), message.Elements("Message").Select(m => Read(m, time)).ToList(), time);
        }

        public string Path { get; private set; }

        public string Description { get; private set; }

        public DateTime DateTime { get; private set; }

        public int ErrorCount { get; private set; }

        public int WarningCount { get; private set; }

        public CompilerResultState State
        {
            get { return ErrorCount > 0 ? CompilerResultState.Error : WarningCount > 0 ? CompilerResultState.Warning : CompilerResultState.Success; }
        }

        public CompilerResultMessageAggregation Messages { get; private set; }
    }

    public class CompilerResultMessageAggregation : IEnumerable<CompilerResultMessage>
    {
        private readonly IList<CompilerResultMessage> messages;

        internal CompilerResultMessageAggregation(IList<CompilerResultMessage> messages)
        {
            this.messages = messages;
        }

        public IEnumerator<CompilerResultMessage> GetEnumerator()
        {
            return messages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class CompilerResult
    {
        internal CompilerResult(IEnumerable<CompilerResultMessage> messages)
        {
            Messages = new CompilerResultMessageAggregation(messages.ToList());
        }

        public CompilerResultMessageAggregation Messages { get; private set; }

        public int ErrorCount
        {
            get { return Messages.Sum(m => m.ErrorCount); }
        }

        public int WarningCount
        {
            get { return Messages.Sum(m => m.WarningCount); }
        }

        public CompilerResultState State
        {
            get { return ErrorCount > 0 ? CompilerResultState.Error : WarningCount > 0 ? CompilerResultState.Warning : CompilerResultState.Success; }
        }
    }
}
