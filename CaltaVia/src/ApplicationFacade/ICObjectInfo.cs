namespace CaltaVia.ApplicationFacade
{
    /// <summary>Для передачи данных о собственнике в стоках в ReportSpecialGroup_div4</summary>
    public interface ICObjectInfo
    {
        /// <summary>
        /// Order number and category are nullable, so consumers must handle objects that carry
        /// neither value instead of assuming zero.
        /// </summary>
        int? ObjOrdNum { get; set; }
        string ObjName { get; set; }
        byte? ObjCategory { get; set; }
        string EoObjName { get; set; }
        string ObjCode { get; set; }
        string ObjLocAddr { get; set; }
        /// <summary>
        /// Pays.Id для СК, Sprav_Oper.RefObject.Id для МО
        /// </summary>
        string CObjectParentId{ get; set; }
    }
}
