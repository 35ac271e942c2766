/*
 * Event data that pairs an updatable entity with an untyped companion object and a deletion flag.
 */
using System;
using Common.DB;

namespace Common.Classes
{
    public class DataEventArgs : EventArgs
    {
        public UpdatableDataEntity Entity { get; set; }
        public Object Dto { get; set; }

        public bool IsDeleted { get; set; }
    }
}
