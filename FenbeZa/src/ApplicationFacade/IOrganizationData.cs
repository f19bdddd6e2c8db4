/*
 * Carries an organization's editable fields as read-write properties, which
 * IOrganizationLogic.CreateOrUpdate takes as its input.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface IOrganizationData
    {
        string Id { get; set; }
        string Fname { get; set; }
        string Sname { get; set; }
        /// <summary>
        /// This is a non-nullable flag, so it always has a value, unlike the nullable dates and
        /// byte codes.
        /// </summary>
        bool Findivid { get; set; }
        string Inn { get; set; }
        string Ogrn { get; set; }
        DateTime? RegDate { get; set; }
        string Kpp { get; set; }
        /// <summary>
        /// The address fields come in two parallel groups, the j-prefixed ones with AddrJur and the
        /// f-prefixed ones with AddrFact, and each group has an index, an address and a street.
        /// </summary>
        string AddjIndex { get; set; }
        string AddrJur { get; set; }
        string AddjStreet { get; set; }
        string AddfIndex { get; set; }
        string AddrFact { get; set; }
        string AddfStreet { get; set; }
        string Phone { get; set; }
        string Email { get; set; }
        string Fax { get; set; }
        /// <summary>
        /// This is nullable, so an organization may have no scale set.
        /// </summary>
        byte? OrgScale { get; set; }
        string Chief { get; set; }
        string ChiefPost { get; set; }
        string PhoneChief { get; set; }
        string ChsubDoc { get; set; }
        string Acntg { get; set; }
        string PhoneAcntg { get; set; }
        string AcsubDoc { get; set; }
        bool SepDivision { get; set; }
        string CurrAcc { get; set; }
        string Bank { get; set; }
        string Bic { get; set; }
        string KorrAcc { get; set; }
        string Okpo { get; set; }
        string OkatoPhisId { get; set; }
        string OkatoJurId { get; set; }
        /// <summary>
        /// This holds the Id of another organization record, and it is a plain string with no
        /// type-level link.
        /// </summary>
        string ParentOrganizationId { get; set; }
        byte? WsIndType { get; set; }
        string EgrulipNum { get; set; }
        DateTime? EgrulipDate { get; set; }
        string Iski { get; set; }
        string OkopfId { get; set; }
        bool Manufacturer { get; set; }
        bool Importer { get; set; }
        string UnionId { get; set; }
        DateTime? EntryDate { get; set; }
    }
}
