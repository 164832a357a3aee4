namespace Cyvanix.Dornetro
{
    /// <summary>
    /// An item with a sort key.
    /// </summary>
    public class DPair<TOrder, TItem>
    {
        public TOrder Order { get; set; }
        public TItem Item { get; set; }

        public DPair(TOrder order, TItem item)
        {
            Order = order;
            Item = item;
        }
    }
}
