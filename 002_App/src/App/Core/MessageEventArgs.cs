/*
 * Event argument carrying one string, fixed in the constructor and read back unchanged through
 * Message, null included.
 */
using System;

namespace App.Core
{
    class MessageEventArgs : EventArgs
    {
        private string PrtMessage;
        public MessageEventArgs(string prtMessage)
        {
            this.PrtMessage = prtMessage;
        }
        public string Message
        {
            get
            {
                return PrtMessage;
            }
        }
    }
}
