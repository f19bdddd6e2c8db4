/*
 * Carries one record's fields as input to IPonLogic's Create, Update and CreateOrUpdate.
 */
namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface IPonData
    {
        string Id { get; set; }
        string Process { get; set; }
        string Note { get; set; }
        decimal? Value { get; set; }
        string OrgId { get; set; }
        string CObjectId { get; set; }
    }
}
