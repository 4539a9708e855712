/*
 * Keeps one static MainForm reference, which is null until something assigns Session.
 */
namespace App.Highlighting
{
  internal static class SessionHolder
  {

    private static MainForm _session;

    /// <summary>
    /// メインフォームへの参照
    /// </summary>
    public static MainForm Session
    {
      get { return _session; }
      set { _session = value; }
    }
  }
}
