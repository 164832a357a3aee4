/*
 * Plain record of offset, stride, format, and semantic name with its index.
 */
namespace Cyvanix.Dornetro
{
    public class Layout
    {
        public int Offset;
        public int Stride;
        public Format Format;
        public string Semantic;
        public int SemanticIndex;
    }
}
