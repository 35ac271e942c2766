using System;
using System.Collections.ObjectModel;

namespace Common.Synchronization.Common
{
    /// <summary>
    /// Техническая информация о передаче
    /// </summary>
    public class SyncInfo
    {
        /// <summary>
        /// Техническая информация для сервиса
        /// </summary>
        public String ServerInfo { get; set; }

        /// <summary>
        /// Время на сервере
        /// </summary>
        public String ServerTime { get; set; }

        /// <summary>
        /// Инфо о передаяемых объектах
        /// </summary>
        public Collection<SyncInfoItem> ItemsInfo { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public SyncInfo()
        {
            // Created here so ItemsInfo is not null after construction and items can be added
            // without a check.
            ItemsInfo = new Collection<SyncInfoItem>();
        }
    }
}
