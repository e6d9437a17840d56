/*
 * Event arguments carrying no data; internal code can reuse the shared Empty instance.
 */
using System;

namespace Preactor.ObjectModel.Entities
{
    public class RecordEventArgs : EventArgs
    {
        public RecordEventArgs() { }

        internal static readonly RecordEventArgs Empty = new RecordEventArgs();
    }
}
