using System.Runtime.CompilerServices;

// The board (002_App) loads the Functions folder through this part's reader (Conversion.MarkupFileReader).
[assembly: InternalsVisibleTo("002_App")]
