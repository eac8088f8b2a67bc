// Stand-in for Yarn Spinner's compiled Yarn.Program and its nodes (here: each node's parsed statements).
using System.Collections.Generic;

namespace Yarn
{
    public class Program
    {
        public Dictionary<string, Node> nodes = new Dictionary<string, Node>();

        // Every node loaded, by title (the same table as nodes).
        public Dictionary<string, Node> AllNodes
        {
            get { return nodes; }
        }
    }

    public class Node
    {
        public string name;
        public List<string> tags = new List<string>();

        // False when the node's body did not compile; such a node cannot be run.
        public bool isEnabled;

        internal List<Statement> statements = new List<Statement>();
    }
}
