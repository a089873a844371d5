/*
 * This class holds data to be passed to event handlers
 */

using System;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class MsgEventArgs : EventArgs
    {
        public string message { get; set; }
        public int messageCount { get; set; }
    }
}
