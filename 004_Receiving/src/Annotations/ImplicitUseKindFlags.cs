using System;

namespace Receiving.Annotations
{
  /// <summary>
  /// Specify how usage context is captured.
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Default combines Access, Assign and InstantiatedWithFixedConstructorSignature, giving 1 | 2
    /// | 4 = 7.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary>Usage via field access.</summary>
    Access = 1,
    /// <summary>Usage via field assignment.</summary>
    Assign = 2,
    /// <summary>
    /// Instantiation with unused fixed parameter constructor.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>
    /// Instantiation with unused implicit default constructor.
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8
  }
}
