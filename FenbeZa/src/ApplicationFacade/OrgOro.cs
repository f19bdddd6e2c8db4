/*
 * Gathers one organization's details into an object that XmlSerializer writes as an ORG_ATTR
 * element. GetData fetches a projection of the organization through OrganizationLogic and copies
 * each field onto this instance, turning the registration date into a formatted string. OroData
 * creates one of these and calls GetData to fill its Org element.
 */
using System;
using CaltaVia;
using System.Xml.Serialization;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    [XmlRoot("ORG_ATTR")]
    public class OrgOro
    {
        [XmlElement("ID_ORG")]
        public String Id { set; get; }

        [XmlElement("FNAME")]
        public String Fname { set; get; }

        [XmlElement("SNAME")]
        public String Sname { set; get; }

        [XmlElement("FINDIVID")]
        public Boolean Findivid { set; get; }

        [XmlElement("INN")]
        public String Inn { set; get; }

        [XmlElement("OGRN")]
        public String Ogrn { set; get; }

        /// <summary>
        /// REG_DATE and ADDJ_OKATO have no XmlElement attribute, so their element names are the
        /// property names as written.
        /// </summary>
        public String REG_DATE { set; get; }

        public String ADDJ_OKATO { set; get; }

        [XmlElement("ADDJ_INDEX")]
        public String AddjIndex { set; get; }

        [XmlElement("ADDR_JUR")]
        public String AddrJur { set; get; }

        [XmlElement("ADDJ_STREET")]
        public String AddjStreet { set; get; }

        [XmlElement("PHONE")]
        public String Phone { set; get; }

        public void GetData(string orgId){
            // The projection pulls only the columns that are copied below and flattens
            // OkatoJur.Code into ADDJ_OKATO.
            var org = TheBusinessLayer.OrganizationLogic.GetOrganization(orgId, a =>
                    new
                    {
                        a.Id,
                        a.Fname,
                        a.Sname,
                        a.Findivid,
                        a.Inn,
                        a.Ogrn,
                        a.RegDate,
                        ADDJ_OKATO = a.OkatoJur.Code,
                        a.AddjIndex,
                        a.AddrJur,
                        a.AddjStreet,
                        a.Phone
                    });

            Id = org.Id;
            Fname = org.Fname;
            Sname = org.Sname;
            Findivid = org.Findivid;
            Inn = org.Inn;
            Ogrn = org.Ogrn;
            // REG_DATE is assigned only when a date exists. A null date leaves it null, and
            // XmlSerializer then omits the element. On a reused instance, an earlier value would
            // remain.
            if (org.RegDate != null)
            {
                REG_DATE = org.RegDate.Value.ToString(DalsaZo.CommonHelper.XMLDateFormat);
            }
            ADDJ_OKATO = org.ADDJ_OKATO;
            AddjIndex = org.AddjIndex;
            AddrJur = org.AddrJur;
            AddjStreet = org.AddjStreet;
            Phone = org.Phone;
        }
    }
}
