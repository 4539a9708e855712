/*
 * Two process-wide keyword strings in static fields: ConditionKeyword starts as "if", and
 * AlternateConditionKeyword stays null until set.
 */
namespace App.Highlighting
{
  public static class DisplayOptions
  {
    private static string _csLogname = "if";
    private static string _errLogname;

    public static string AlternateConditionKeyword
    {
      get { return _errLogname; }
      set { _errLogname = value; }
    }
    public static string ConditionKeyword
    {
      get { return _csLogname; }
      set { _csLogname = value; }
    }

  }
}
