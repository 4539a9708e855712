/*
 * Abstract base for replay parts: a Size2D with a public enable flag.
 */
namespace App.Import
{
    internal abstract class ReplayComponent : Size2D
	{
        public bool IsEnabled;

        protected ReplayComponent() { }
    }
}
