/*
 * Maps one waste item of the waste report to RPT_2TP_WASTE_FACT and implements IRpt2TPFactData.
 * The class has no XmlRoot of its own. Its element name comes from the parent's RPT_2TP_WASTE_FACT
 * list, which orders the items by WSType, Code and NoneFKKOName. Each quantity is a nullable
 * decimal with a ShouldSerialize method, so it is written only when set. The row is linked to its
 * parent report through RPT_ID and to an OrgPollutantEntity. Both links are kept out of the XML.
 */
namespace CaltaVia
{
    using CaltaVia.ApplicationFacade;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;
    
    [Table("RPT_2TP_WASTE_FACT")]
    public class Rpt2TPWasteFactEntity : IRpt2TPFactData
    {
        /// <summary>
        /// Primary key of up to 32 characters. It is not written to the XML.
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("TPF_ID")]
        [XmlIgnore]
        public string Id { get; set; }
        
        /// <summary>
        /// Required name of up to 450 characters. It is the last sort key the parent uses when
        /// ordering facts.
        /// </summary>
        [Required]
        [MaxLength(450)]
        [Column("NONE_FKKO_NAME")]
        [XmlElement("NONE_FKKO_NAME")]
        public string NoneFKKOName { get; set; }

        /// <summary>
        /// Optional code of up to 13 characters. It is the second sort key in the parent.
        /// </summary>
        [StringLength(13)]
        [Column("WST_CODE")]
        [XmlElement("WST_CODE")]
        public string Code { get; set; }

        /// <summary>
        /// Byte type value. It is non-nullable and has no ShouldSerialize method, so it is always
        /// written and defaults to 0. The parent orders facts by this value first.
        /// </summary>
        [Required]
        [Column("WSTYPE")]
        [XmlElement("WSTYPE")]
        public byte WSType { get; set; }
      
        [Column("TP2_BP_ACCUM_WASTE")]
        [XmlElement("TP2_BP_ACCUM_WASTE")]
        public decimal? BpAccumWaste { get; set; }

        /// <summary>
        /// Returns false for a null quantity, so XmlSerializer skips TP2_BP_ACCUM_WASTE. Every
        /// ShouldSerialize method in this class works the same way for its own property.
        /// </summary>
        public bool ShouldSerializeBpAccumWaste()
        {
            return BpAccumWaste.HasValue;
        }
    	
        [Column("TP2_FORMING")]
        [XmlElement("TP2_FORMING")]
        public decimal? Forming { get; set; }

        public bool ShouldSerializeForming()
        {
            return Forming.HasValue;
        }
       
        [Column("TP2_ARRIVAL")]
        [XmlElement("TP2_ARRIVAL")]
        public decimal? Arrival { get; set; }

        public bool ShouldSerializeArrival()
        {
            return Arrival.HasValue;
        }
       
        [Column("TP2_IMP_ARRIVAL")]
        [XmlElement("TP2_IMP_ARRIVAL")]
        public decimal? ImpArrival { get; set; }

        public bool ShouldSerializeImpArrival()
        {
            return ImpArrival.HasValue;
        }

        [Column("TP2_ISPOTX")]
        [XmlElement("TP2_ISPOTX")]
        public decimal? ISPOTX { get; set; }

        public bool ShouldSerializeISPOTX()
        {
            return ISPOTX.HasValue;
        }

        [Column("TP2_SOTX")]
        [XmlElement("TP2_SOTX")]
        public decimal? SOTX { get; set; }

        public bool ShouldSerializeSOTX()
        {
            return SOTX.HasValue;
        }
       
        [Column("TP2_TRANSF")]
        [XmlElement("TP2_TRANSF")]
        public decimal? Transf { get; set; }

        public bool ShouldSerializeTransf()
        {
            return Transf.HasValue;
        }
       
        [Column("TP2_TR_ISPOTX")]
        [XmlElement("TP2_TR_ISPOTX")]
        public decimal? TrISPOTX { get; set; }

        public bool ShouldSerializeTrISPOTX()
        {
            return TrISPOTX.HasValue;
        }

        [Column("TP2_TR_SOTX")]
        [XmlElement("TP2_TR_SOTX")]
        public decimal? TrSOTX { get; set; }

        public bool ShouldSerializeTrSOTX()
        {
            return TrSOTX.HasValue;
        }
        
        [Column("TP2_TR_STOR")]
        [XmlElement("TP2_TR_STOR")]
        public decimal? TrStor { get; set; }

        public bool ShouldSerializeTrStor()
        {
            return TrStor.HasValue;
        }
        
        [Column("TP2_TR_DISP")]
        [XmlElement("TP2_TR_DISP")]
        public decimal? TrDisp { get; set; }

        public bool ShouldSerializeTrDisp()
        {
            return TrDisp.HasValue;
        }
        
        [Column("TP2_RAZM")]
        [XmlElement("TP2_RAZM")]
        public decimal? Razm { get; set; }

        public bool ShouldSerializeRazm()
        {
            return Razm.HasValue;
        }
       
        [Column("TP2_RAZM_STOR")]
        [XmlElement("TP2_RAZM_STOR")]
        public decimal? RazmStor { get; set; }

        public bool ShouldSerializeRazmStor()
        {
            return RazmStor.HasValue;
        }
        
        [Column("TP2_RAZM_DISP")]
        [XmlElement("TP2_RAZM_DISP")]
        public decimal? RazmDisp { get; set; }

        public bool ShouldSerializeRazmDisp()
        {
            return RazmDisp.HasValue;
        }
        
        [Column("TP2_ACCUM_WASTE")]
        [XmlElement("TP2_ACCUM_WASTE")]
        public decimal? AccumWaste { get; set; }

        public bool ShouldSerializeAccumWaste()
        {
            return AccumWaste.HasValue;
        }
        
        [Column("TP2_PROC")]
        [XmlElement("TP2_PROC")]
        public decimal? Proc { get; set; }

        public bool ShouldSerializeProc()
        {
            return Proc.HasValue;
        }
        
        [Column("TP2_ISPOTX_RECICL")]
        [XmlElement("TP2_ISPOTX_RECICL")]
        public decimal? ISPOTXRecicl { get; set; }

        public bool ShouldSerializeISPOTXRecicl()
        {
            return ISPOTXRecicl.HasValue;
        }
       
        [Column("TP2_ISPOTX_PROC")]
        [XmlElement("TP2_ISPOTX_PROC")]
        public decimal? ISPOTXProc { get; set; }

        public bool ShouldSerializeISPOTXProc()
        {
            return ISPOTXProc.HasValue;
        }
        
        [Column("TP2_SOTX_PROC")]
        [XmlElement("TP2_SOTX_PROC")]
        public decimal? SOTXProc { get; set; }

        public bool ShouldSerializeSOTXProc()
        {
            return SOTXProc.HasValue;
        }
        
        [Column("TP2_TR_PROC")]
        [XmlElement("TP2_TR_PROC")]
        public decimal? TrProc { get; set; }

        public bool ShouldSerializeTrProc()
        {
            return TrProc.HasValue;
        }
        
        /// <summary>
        /// Required foreign key to the parent waste report, stored in RPT_ID.
        /// </summary>
        [Column("RPT_ID")]
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string Rpt2TPWasteId { get; set; }

        /// <summary>
        /// Required link to the pollutant record. It has no Column attribute, so Entity Framework
        /// names the column after the property by convention.
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string OrgPollutantId { get; set; }

        /// <summary>
        /// Parent report navigation, resolved through Rpt2TPWasteId and hidden from the XML.
        /// </summary>
        [ForeignKey("Rpt2TPWasteId")]
        [XmlIgnore]
        public virtual Rpt2TPWasteEntity Rpt2TPWaste { get; set; }

        /// <summary>
        /// Pollutant navigation, resolved through OrgPollutantId.
        /// </summary>
        [ForeignKey("OrgPollutantId")]
        [XmlIgnore]
        public virtual OrgPollutantEntity OrgPollutant { get; set; }

    }
}
