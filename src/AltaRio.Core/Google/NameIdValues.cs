namespace AltaRio.Core.Google
{
    /// <summary>One Analytics account, web property or profile: its name and its id.</summary>
    public class NameIdValues
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }
}
