using System.Collections.Generic;

namespace MiveTra.Base.Parser.Wrapper
{
    ///<summary>
    /// One node of the parse tree exported by the formula parser.
    ///</summary>
    public class TreeNodeWrapper
    {
        ///<summary> The token text of the node. </summary>
        public string Name { get; set; }

        ///<summary> The value the node evaluated to, as text; null when it was not evaluated. </summary>
        public string SubResult { get; set; }

        ///<summary> The token type (numbering of DesignatedTokenType). </summary>
        public int Type { get; set; }

        ///<summary> The child nodes; null for a leaf. </summary>
        public IEnumerable<TreeNodeWrapper> Childs { get; set; }
    }
}
