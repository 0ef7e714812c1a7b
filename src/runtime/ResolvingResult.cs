/*
 * Holds the outcome of resolving a navigation target: the resolved URL, its canvas app type, the
 * navigation mode, the node id and the matched Node. All of these are public mutable fields set by
 * the constructor.
 */
using com.sap.nw.nwbc.model.node;

namespace com.sap.nw.nwbc.model.runtime
{
    public class ResolvingResult
    {
        public string ResolvedUrl;
        public CanvasAppType NodeType;
        public LsapiNavMode Mode;
        public string NodeId;
        public Node FoundNode;

        public ResolvingResult(string resolvedUrl, CanvasAppType nodeType, LsapiNavMode mode, string nodeId, Node foundNode)
        {
            ResolvedUrl = resolvedUrl;
            NodeType = nodeType;
            Mode = mode;
            NodeId = nodeId;
            FoundNode = foundNode;
        }
    }
}
