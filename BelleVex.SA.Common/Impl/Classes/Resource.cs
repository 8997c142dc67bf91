namespace BelleVex.SA.Common.Impl.Classes
{
    /// <summary>
    /// One localized text of a client's settings; Language selects the entry within a list.
    /// </summary>
    public class Resource
    {
        public string Language { set; get; }

        public string Text { set; get; }

        public string Link { set; get; }
    }
}
