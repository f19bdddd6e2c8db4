/*
 * Builds the XML record for one waste object. GetData loads the object in one Entity Framework
 * query, together with its Organization, Okato, Subject, LICRPN, OROType, capacity, allocation and
 * pollutant navigations. It copies scalar values across, formats dates as strings and keeps the
 * lists as the loaded entities. It then creates an OrgOro for the owning organization, which
 * serializes as the nested ORG_ATTR element. The ShouldSerialize methods let XmlSerializer leave
 * out nullable numeric elements that have no value. Callers construct an instance, call GetData,
 * then serialize it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using System.Xml.Serialization;
using DalsaZo;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    [XmlRoot("ORO_DATA")]
    public class OroData
    {
        public String GRORO_NUM { set; get; }

        public Int32? GRORO_ORDER_NUM { set; get; }
        /// <summary>
        /// XmlSerializer looks for a method named ShouldSerialize plus the property name and writes
        /// the element only when that method returns true, so GRORO_ORDER_NUM is left out when
        /// null. The same pattern repeats for each nullable numeric property below.
        /// </summary>
        public Boolean ShouldSerializeGRORO_ORDER_NUM()
        {
            return GRORO_ORDER_NUM != null;
        }

        public String GRORO_DOC_NUM { set; get; }

        public String GRORO_DOC_DATE { set; get; }

        public String UCH_NUM_ORO { set; get; }

        public String ORO_NAME { set; get; }

        public String INV_DATE { set; get; }

        public String OKATO { set; get; }

        public String SUBJ_CODE { set; get; }

        public String NAS_POINT { set; get; }

        public Byte? NAS_POINT_DIR { set; get; }
        public Boolean ShouldSerializeNAS_POINT_DIR()
        {
            return NAS_POINT_DIR != null;
        }

        public Decimal? NAS_POINT_DIS { set; get; }
        public Boolean ShouldSerializeNAS_POINT_DIS()
        {
            return NAS_POINT_DIS != null;
        }

        public String VOD_OBJ { set; get; }

        public Decimal? VOD_OBJ_DIS { set; get; }
        public Boolean ShouldSerializeVOD_OBJ_DIS()
        {
            return VOD_OBJ_DIS != null;
        }

        public Byte? ORO_ORDER { set; get; }
        public Boolean ShouldSerializeORO_ORDER()
        {
            return ORO_ORDER != null;
        }

        public Byte? ORO_TYPE { set; get; }
        public Boolean ShouldSerializeORO_TYPE()
        {
            return ORO_TYPE != null;
        }

        public String PROJ_NAME { set; get; }

        public String PROJ_NUM { set; get; }

        public String PROJ_DATE { set; get; }

        public String LIC_NAME { set; get; }

        public String LIC_ORG { set; get; }

        public String LIC_NUM { set; get; }

        public String LIC_DATE { set; get; }

        public String EXPL_DATE { set; get; }

        public String REC_DATE { set; get; }

        public Int32? REC_TYPE { set; get; }
        public Boolean ShouldSerializeREC_TYPE()
        {
            return REC_TYPE != null;
        }

        /// <summary>
        /// XmlElement on a list writes each item as its own repeated CAPACITY element, with no
        /// wrapping element. The same holds for ALLOCATION and WASTE_TYPES.
        /// </summary>
        [XmlElement("CAPACITY")]
        public List<OROCapacityEntity> OROCapacities { set; get; }

        [XmlElement("ALLOCATION")]
        public virtual List<OROAllocationEntity> OROAllocations { set; get; }

        public Decimal? ORO_CAP_SUM_T { set; get; }
        public Boolean ShouldSerializeORO_CAP_SUM_T()
        {
            return ORO_CAP_SUM_T != null;
        }

        public Decimal? ORO_CAP_SUM_M { set; get; }
        public Boolean ShouldSerializeORO_CAP_SUM_M()
        {
            return ORO_CAP_SUM_M != null;
        }

        public Decimal? ORO_ALLOC_SUM_T { set; get; }
        public Boolean ShouldSerializeORO_ALLOC_SUM_T()
        {
            return ORO_ALLOC_SUM_T != null;
        }

        public Decimal? ORO_ALLOC_SUM_M { set; get; }
        public Boolean ShouldSerializeORO_ALLOC_SUM_M()
        {
            return ORO_ALLOC_SUM_M != null;
        }

        [XmlElement("WASTE_TYPES")]
        public List<OrgPollutantEntity> OrgPollutants { set; get; }

        public Decimal? ORO_AREA { set; get; }
        public Boolean ShouldSerializeORO_AREA()
        {
            return ORO_AREA != null;
        }

        public Int32? PRT_SYS { set; get; }
        public Boolean ShouldSerializePRT_SYS()
        {
            return PRT_SYS != null;
        }

        public Int32? MONITOR_KND { set; get; }
        public Boolean ShouldSerializeMONITOR_KND()
        {
            return MONITOR_KND != null;
        }

        /// <summary>
        /// A plain bool has no ShouldSerialize method here, so IS_NVOS is always written, as false
        /// when unset.
        /// </summary>
        public Boolean IS_NVOS { set; get; }

        [XmlElement("ORG_ATTR")]
        public OrgOro Org { set; get; }

        public void GetData(string objId)
        {
            using (MainContext context = new MainContext())
            {
                // Without proxies, the loaded entities are instances of the entity types
                // themselves rather than generated subclasses, and nothing loads lazily after the
                // context closes. That is why each navigation used below, including those on list
                // items, is named in an Include.
                context.Configuration.ProxyCreationEnabled = false;
                // Including OrgPollutants.Waste loads the OrgPollutants collection as well as each
                // item's Waste. FirstOrDefault returns null when no object has this id, and the
                // next line then throws a NullReferenceException, so objId must exist.
                var obj = context.WasteObjects.Include("Organization").
                                               Include("Okato").
                                               Include("Subject").
                                               Include("LICRPN").
                                               Include("OROType").
                                               Include("OROCapacities").
                                               Include("OROCapacities.UnitMeasure").
                                               Include("OROAllocations").
                                               Include("OROAllocations.UnitMeasure").
                                               Include("OrgPollutants.Waste").
                                               Where(t => t.Id == objId).
                                               FirstOrDefault();

                GRORO_NUM = obj.GRORONum;
                GRORO_ORDER_NUM = obj.GROROOrderNum;
                GRORO_DOC_NUM = obj.GRORODocNum;
                // Dates become strings in CommonHelper.XMLDateFormat. A null date leaves the
                // string null, so its element is omitted.
                if (obj.GRORODocDate != null)
                {
                    GRORO_DOC_DATE = obj.GRORODocDate.Value.ToString(CommonHelper.XMLDateFormat);
                }
                UCH_NUM_ORO = obj.UchNumORO;
                ORO_NAME = obj.OROName;
                if (obj.InvDate != null)
                {
                    INV_DATE = obj.InvDate.Value.ToString(CommonHelper.XMLDateFormat);
                }
                // Okato is dereferenced without a check, so the object must have one. Subject, by
                // contrast, may be absent, and SUBJ_CODE then stays null.
                OKATO = obj.Okato.Code;
                if (obj.Subject != null)
                {
                    SUBJ_CODE = obj.Subject.Code;
                }
                NAS_POINT = obj.NasPoint;
                NAS_POINT_DIR = obj.NasPointDir;
                NAS_POINT_DIS = obj.NasPointDis;
                VOD_OBJ = obj.VodObj;
                VOD_OBJ_DIS = obj.VodObjDis;
                ORO_ORDER = obj.OROOrder;
                if (obj.OROType != null)
                {
                    // The type code is stored as a string and parsed to a byte. For example, "3"
                    // gives 3, while a non-numeric code throws FormatException and a value above
                    // 255 throws OverflowException.
                    ORO_TYPE = byte.Parse(obj.OROType.Code);
                }
                PROJ_NAME = obj.ProjName;
                PROJ_NUM = obj.ProjNum;
                if (obj.ProjDate != null)
                {
                    PROJ_DATE = obj.ProjDate.Value.ToString(CommonHelper.XMLDateFormat);
                }
                LIC_NAME = obj.LicName;
                if (obj.LICRPN != null)
                {
                    LIC_ORG = obj.LICRPN.SName;
                }
                LIC_NUM = obj.LicNum;
                if (obj.LicDate != null)
                {
                    LIC_DATE = obj.LicDate.Value.ToString(CommonHelper.XMLDateFormat);
                }
                if (obj.ExplDate != null)
                {
                    EXPL_DATE = obj.ExplDate.Value.ToString(CommonHelper.XMLDateFormat);
                }
                if (obj.RecDate != null)
                {
                    REC_DATE = obj.RecDate.Value.ToString(CommonHelper.XMLDateFormat);
                }
                REC_TYPE = obj.RecType;
                if (obj.OROCapacities != null)
                {
                    // ToList copies each collection while the context is open. The list items
                    // remain the loaded entities and serialize with their own members.
                    OROCapacities = obj.OROCapacities.ToList();
                }
                if (obj.OROAllocations != null)
                {
                    OROAllocations = obj.OROAllocations.ToList();
                }
                ORO_CAP_SUM_T = obj.OROCapSumT;
                ORO_CAP_SUM_M = obj.OROCapSumM;
                ORO_ALLOC_SUM_T = obj.OROAllocSumT;
                ORO_ALLOC_SUM_M = obj.OROAllocSumM;
                if (obj.OrgPollutants != null)
                {
                    OrgPollutants = obj.OrgPollutants.ToList();
                }
                ORO_AREA = obj.OROArea;
                PRT_SYS = obj.PrtSys;
                MONITOR_KND = obj.MonitorKnd;
                IS_NVOS = obj.IsNvos;

                // The organization part is loaded separately by OrgOro.GetData, which goes through
                // OrganizationLogic rather than this context. It takes its id from the
                // Organization navigation included above.
                Org = new OrgOro();
                Org.GetData(obj.Organization.Id);
            }
        }
    }
}
