/*
 * Common Id, Name and Code properties shared by the row models.
 */
namespace PelveRel.Model.Shared
{
    public class RowModelBase
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
