/*
 * Carries an event name and its positional arguments for the logic layer's global events; the
 * parameterless form gives an empty name and an empty argument array.
 */
namespace ru.galnenex.logic
{
    using System;
    
    public class LogicEventArgs : EventArgs
    {
        public LogicEventArgs(string eventName, params object[] args)
        {
            EventName = eventName;
            Args = args;
        }

        public LogicEventArgs()
            : this(String.Empty, new object[]{})
        {
            
        }

        public object[] Args
        {
            get;
            set;
        }

        public string EventName
        {
            get;
            set;
        }

        /// <summary>
        /// Reads and writes Args directly, so an index past its length throws.
        /// </summary>
        public object this[int index]
        {
            get { return Args[index]; }
            set { Args[index] = value; }
        }
    }
}
