namespace PelviRen.Calleno
{
    /// <summary>
    /// Items of an application data block, compared by XAppCompareWindow.
    /// </summary>
    public static class XApp
    {
        /// <summary>
        /// One named item with its value as text, so that == compares the text.
        /// </summary>
        public class XAppData
        {
            public string itemName { get; set; }
            public string value { get; set; }
            /// <summary>
            /// The colour the compare window gives the item: Blue same, Red different, Green
            /// missing from the target, Orange added in it.
            /// </summary>
            public string remarkColor { get; set; }
        }
    }
}
