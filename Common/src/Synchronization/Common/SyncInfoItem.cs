/*
 * Holds settings for one synchronized item as plain get/set properties over private fields, with
 * no validation or logic of its own.
 */
using System;

namespace Common.Synchronization.Common
{
    public class SyncInfoItem
    {
        private int id;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string groupName;
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        /// <summary>
        /// Typed with the Sync Framework's data direction enum, so this holds one of that library's
        /// direction values.
        /// </summary>
        private Microsoft.Synchronization.Data.SyncDirection type;
        public Microsoft.Synchronization.Data.SyncDirection Type
        {
            get { return type; }
            set { type = value; }
        }

        private bool isLogTable;
        public bool IsLogTable
        {
            get { return isLogTable; }
            set { isLogTable = value; }
        }

        private string descr;
        public string Descr
        {
            get { return descr; }
            set { descr = value; }
        }

        /// <summary>
        /// Never initialized here, so DDL stays null until a caller assigns a collection, and
        /// readers must check for null before iterating.
        /// </summary>
        private System.Collections.ObjectModel.Collection<string> ddl;
        public System.Collections.ObjectModel.Collection<string> DDL
        {
            get { return ddl; }
            set { ddl = value; }
        }
    }
}
