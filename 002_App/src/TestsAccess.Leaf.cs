using System.Runtime.CompilerServices;

// tests/App.Tests reads the internal classes of this program
[assembly: InternalsVisibleTo("App.Tests")]
