/*
 * Abstract base for quote sources: subclasses implement TryFetchQuote and share a lock object, a
 * busy flag, a base URL and the working directory captured at construction.
 */
using System.IO;

namespace StockQuotes {
    public abstract class QuoteSourceBase {
        abstract public bool TryFetchQuote(string codeBuffer);

        protected readonly object syncLock = new object();
        protected bool isBusy = false;
        protected string baseUrl = "";
        protected string workingDirectory = Directory.GetCurrentDirectory();

        public QuoteSourceBase() { }
        public QuoteSourceBase(bool test) { }
    }
}
