namespace Receiving.Annotations
{
  /// <summary>
  /// Specify what is considered to be used implicitly.
  /// </summary>
  [System.Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Default is the same value as Itself, 1.
    /// </summary>
    Default = Itself,
    Itself = 1,
    /// <summary>Members of entity marked with attribute are considered used.</summary>
    Members = 2,
    /// <summary>Entity marked with attribute and its members are considered used.</summary>
    WithMembers = Itself | Members
  }
}
