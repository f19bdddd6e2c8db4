using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Control document data; it is internal and used only through IDocumentCtrlData.
    /// </summary>
    class DocumentCtrlDataFact : IDocumentCtrlData
    {
        public string Id { get; set; }
        public string IcType { get; set; }

        //Номер документа
        public string Number { get; set; }

        //Дата
        public DateTime? Date { get; set; }

        //Дата начала действия
        public DateTime? BeginDate { get; set; }

        //Дата конца действия
        public DateTime? EndDate { get; set; }

        //Актуальный
        public Boolean IsWrk { get; set; }

        //Дата начала отсрочки
        public DateTime? ExtBDate { get; set; }

        //Дата окончания отсрочки
        public DateTime? ExtEDate { get; set; }

        // Дата окончания квартала при досрочном прекращении
        public DateTime? StopDate { get; set; }

        //Выдано
        public string IssuedName { get; set; }

        //Постоянный доступ
        public Boolean Permanent { get; set; }

        //Признак перерасчета
        public Boolean IsReCalc { get; set; }

        //Организация
        public string OrganizationId { get; set; }

        //Орган выдавший
        public string RecOrgId { get; set; }

        //Связанный документ
        public string LnkDocId { get; set; }

        // Ссылка на начисление платы
        public string CpId { get; set; }

        //ОПВВ
        public string CobjectId { get; set; }

        //Документ на ОПВВ
        public string DocCobjId { get; set; }
       
    }
}
