namespace AltaRio.Core.Google
{
    /// <summary>A Google Analytics account, property or profile: its display name and its id.</summary>
    public class NameIdValues
    {
        public string Name { get; set; }

        public string Id { get; set; }
    }
}
