using System.Collections.Generic;

namespace PelteTra
{
  /// <summary>
  /// Sealed account record; the static Comparer orders accounts by portfolio string only.
  /// </summary>
  public sealed class UserAccount
  {
    /// <summary>
    /// Uses the culture-sensitive string.Compare and throws if x or y is null; a null portfolio
    /// sorts before any other.
    /// </summary>
    private struct UAC : IComparer<UserAccount> { public int Compare(UserAccount x, UserAccount y) { return string.Compare(x.portfolio, y.portfolio); } }
    public static readonly IComparer<UserAccount> Comparer = new UAC();
    public string no { get; set; }
    public string name { get; set; }
    public string portfolio { get; set; }
    public string exchange { get; set; }
  }
}
