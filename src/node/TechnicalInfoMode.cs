/*
 * Selects the output shape of technical info: compressed balloon text, plain text, or one of two
 * XML snippets.
 */
namespace com.sap.nw.nwbc.model.node
{
    public enum TechnicalInfoMode
    {
        CompressedForTrayBalloon,
        NormalText,
        SpecialPropertiesXmlSnippet,
        SpecialFlagsXmlSnippet
    }
}
