/*
 * Mirrors the settable fields of the sync framework's SyncContext as plain get/set properties
 * behind a parameterless constructor. One constructor copies values out of an existing
 * SyncContext, and GetContext builds a new SyncContext from the stored values.
 */
namespace Common.Synchronization.Common
{
    using System.Data;
    using Microsoft.Synchronization.Data;

    public class SyncContextSurrogate
    {
          public int BatchCount { get; set; }
          public string DataSet { get; set; }
          public SyncGroupProgress GroupProgress { get; set; }
          public SyncAnchor MaxAnchor { get; set; }
          public SyncAnchor NewAnchor { get; set; }
          public int OriginatorId { get; set; }

          public SyncContextSurrogate()
          {
          }

          /// <summary>
          /// Copies five values from the given context; DataSet is left null.
          /// </summary>
          public SyncContextSurrogate(SyncContext context)
          {
              this.BatchCount = context.BatchCount;
              this.GroupProgress = context.GroupProgress;
              this.MaxAnchor = context.MaxAnchor;
              this.NewAnchor = context.NewAnchor;
              this.OriginatorId = context.OriginatorId;
          }

          /// <summary>
          /// Creates a fresh SyncContext on each call instead of returning a cached one.
          /// </summary>
          public SyncContext GetContext()
          {
              return new SyncContext
              {
                  BatchCount = this.BatchCount,
                  GroupProgress = this.GroupProgress,
                  MaxAnchor = this.MaxAnchor,
                  NewAnchor = this.NewAnchor,
                  OriginatorId = this.OriginatorId
              };
          }
    }
}
