// Stand-in for the two COM-release members of System.Runtime.InteropServices.Marshal that the board
// calls on Excel objects (BoardPlayer, QuoteSheet, CellBinding). Mono's Marshal throws on any object
// that is not a COM wrapper, and the Excel stand-in's objects are plain managed objects. Compiled
// into 002_App, this class is found before the framework's by the board's calls, which stay as they
// are; it counts references the way a COM wrapper does. It is the only Marshal that 002_App sees:
// a new call of another Marshal member there has to be added here.
namespace System.Runtime.InteropServices {
    internal static class Marshal {
        /// <summary>Drops one reference and returns how many are left.</summary>
        public static int ReleaseComObject(object o) {
            Excel.ComObject com = o as Excel.ComObject;
            if (com == null) {
                throw new ArgumentException("Value must be a Com object.", "o");
            }
            return com.Release();
        }

        public static int FinalReleaseComObject(object o) {
            while (ReleaseComObject(o) > 0) {
            }
            return 0;
        }
    }
}

namespace Excel {
    /// <summary>
    /// Base of the stand-in's objects. Like a COM wrapper, an object has one reference for each time
    /// it was handed out: one when it is made for the caller, none while only its owner holds it.
    /// </summary>
    public abstract class ComObject {
        private int references;

        protected ComObject() : this(1) {
        }

        protected ComObject(int references) {
            this.references = references;
        }

        internal T AddRef<T>() where T : class {
            lock (this) {
                references++;
            }
            return this as T;
        }

        internal int Release() {
            lock (this) {
                if (references > 0) {
                    references--;
                }
                return references;
            }
        }
    }
}
