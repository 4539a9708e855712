/*
 * Abstract holder of integer Width and Height fields with no checks.
 */
namespace App.Import
{
    abstract class Size2D
    {
        public int Width;
        public int Height;
    }
}
