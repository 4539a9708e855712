// Stand-in for the Grammatica parser runtime, which the package registry does not serve.
// It holds only the members that Codes/NodeAnalyzer.cs calls, written from those calls:
// parse-tree nodes that carry their id, productions that keep the children added to them,
// and the analyzer whose hooks NodeAnalyzer overrides.
using System.Collections;

namespace PerCederberg.Grammatica.Parser {
    internal abstract class Node {
        private int id;

        protected Node(int id) {
            this.id = id;
        }

        public int GetId() {
            return this.id;
        }
    }

    internal class Token : Node {
        public Token(int id) : base(id) {
        }
    }

    internal class Production : Node {
        private ArrayList children = new ArrayList();

        public Production(int id) : base(id) {
        }

        public void AddChild(Node child) {
            this.children.Add(child);
        }
    }

    /// <summary>
    /// Hooks called while a parse tree is built: Enter and Exit for every node, Child when a
    /// node is handed to its parent production. By default the node is kept as it is and the
    /// child is added to its parent.
    /// </summary>
    internal abstract class Analyzer {
        public virtual void Enter(Node node) {
        }

        public virtual Node Exit(Node node) {
            return node;
        }

        public virtual void Child(Production node, Node child) {
            node.AddChild(child);
        }
    }
}
