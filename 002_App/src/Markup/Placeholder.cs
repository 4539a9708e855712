/*
 * Declares an empty class whose only member is a public parameterless constructor.
 */
namespace Markup {
    /// <summary>ユーティリティ類</summary>
    internal class Placeholder {
        public Placeholder() {
        }

    }
}
