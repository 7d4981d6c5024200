namespace Velviria.Models.Org.Entities
{
    /// <summary>
    /// A company the program can open; each one has its own database, named by DbName.
    /// </summary>
    public class Organizations
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DbName { get; set; }
    }
}
