using System;

namespace Receiving.Annotations
{
  /// <summary>
  /// Specifies type of element access for collection.
  /// </summary>
  [Flags]
  public enum CollectionAccessType
  {
    /// <summary>
    /// No direct access.
    /// </summary>
    None = 0,
    /// <summary>
    /// Any element can be read.
    /// </summary>
    Read = 1,
    /// <summary>
    /// Any element can be read from or written to (i.e. by index).
    /// </summary>
    ModifyExistingContent = 2,
    /// <summary>
    /// Any element can be read from, written to, added, removed, or inserted (i.e. by "add/insert/delete/empty").
    /// </summary>
    UpdatedContent = 6
  }
}
