/*
 * Extends the shared ICObjectBaseData contract with the fields of a waste object.
 * IWasteObjectLogic.Create, Update and CreateOrUpdate take it as their input, so a field added
 * here must also be handled there. Most members are nullable, so they can stay unset.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface IWasteObjectData : ICObjectBaseData
    {
        string RegNumWSO { get; set; }
        /// <summary>
        /// IndZone and IndSpec are plain bools with no unset state, so an implementation always
        /// reports true or false.
        /// </summary>
        bool IndZone { get; set; }
        bool IndSpec { get; set; }
        string GRORONum { get; set; }
        int? GROROOrderNum { get; set; }
        string GRORODocNum { get; set; }
        DateTime? GRORODocDate { get; set; }
        string UchNumORO { get; set; }
        string OROName { get; set; }
        DateTime? InvDate { get; set; }
        string NasPoint { get; set; }
        byte? NasPointDir { get; set; }
        decimal? NasPointDis { get; set; }
        string VodObj { get; set; }
        decimal? VodObjDis { get; set; }
        byte? OROOrder { get; set; }
        DateTime? RecDate { get; set; }
        int? RecType { get; set; }
        decimal? OROArea { get; set; }
        int? PrtSys { get; set; }
        string SubjectId { get; set; }
        string OROTypeId { get; set; }
        string ProjName { get; set; }
        string ProjNum { get; set; }
        DateTime? ProjDate { get; set; }
        decimal? OROCapSumM { get; set; }
        decimal? OROCapSumT { get; set; }
        decimal? OROAllocSumM { get; set; }
        decimal? OROAllocSumT { get; set; }
        int? MonitorKnd { get; set; }
        /// <summary>
        /// Like IndZone and IndSpec, IsNvos is non-nullable and always holds a value.
        /// </summary>
        bool IsNvos { get; set; }
        string LicNum { get; set; }
        DateTime? LicDate { get; set; }
        string LICRPNId { get; set; }
        string LicName { get; set; }
    }
}
