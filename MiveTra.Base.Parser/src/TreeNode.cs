namespace MiveTra.Base.Parser
{
    using System.Collections.Generic;
    using System.Linq;
    using MiveTra.Base.Parser.Wrapper;

    /// <summary>
    /// The expression tree node.
    /// </summary>
    public class TreeNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNode"/> class.
        /// </summary>
        /// <param name="tree">
        /// The tree.
        /// </param>
        internal TreeNode(TreeNodeWrapper tree)
        {
            // A null wrapper yields a node with null Name, SubResult and Children and TokenType
            // VariableName (zero).
            if (tree != null)
            {
                this.Name = tree.Name;
                this.SubResult = tree.SubResult;
                // The wrapper's numeric Type is cast directly, so its values must match the
                // DesignatedTokenType numbering.
                this.TokenType = (DesignatedTokenType)tree.Type;

                if (tree.Childs != null)
                {
                    // Children are converted recursively; Children stays null, not empty, when the
                    // wrapper has no child list.
                    this.Children = tree.Childs.Select(x => new TreeNode(x)).ToList();
                }
            }
        }

        /// <summary>
        /// Gets the node name.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Gets the sub result of the parsed operator, variable, constant, etc.
        /// </summary>
        public string SubResult { get; internal set; }

        /// <summary>
        /// Gets the token type.
        /// </summary>
        public DesignatedTokenType TokenType { get; internal set; }

        /// <summary>
        /// Gets the tree child nodes.
        /// </summary>
        public IList<TreeNode> Children { get; private set; }
    }
}
