namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Header of a waste payment calculation. Most members are copied from related records, named
    /// in each comment.
    /// </summary>
    public interface ICpWastePaymentData
    {
        /// <summary>
        /// Id
        /// </summary>
        string Id { get; set; }
        /// <summary>
        ///  номер строки
        /// </summary>
        short LineNum { get; set; }
        /// <summary>
        /// Коэффициент за размещение отходов
        /// </summary>
        decimal CfPa { get; set; }
        /// <summary>
        /// Коэффициент за объем размещения в защищенных сооружениях
        /// </summary>
        decimal CfWf { get; set; }
        /// <summary>
        /// CResource.OrgSname
        /// </summary>
        string OrgSname { get; set; }
        /// <summary>
        /// Carries no comment, unlike its neighbours; its source record is not stated here.
        /// </summary>
        string ObjName { get; set; }
        /// <summary>
        /// CResource.RegnumWso
        /// </summary>
        string RegnumWso { get; set; }
        /// <summary>
        /// CResource.OrgAtt.LocAddr через CObject и CObjectWaste
        /// </summary>
        string LocAddr { get; set; }
        /// <summary>
        /// CResource.OrgAtt.IndZone
        /// </summary>
        bool IndZone { get; set; }
        /// <summary>
        /// CResource.OrgAtt.IndSpec
        /// <para>не используется</para>
        /// </summary>
        bool IndSpec { get; set; }
        /// <summary>
        /// Код формы
        /// <para>CalcPayment.FRof</para>
        /// </summary>
        byte FRof { get; set; }
        /// <summary>
        /// CPayment.OrganizationId
        /// </summary>
        string OrganizationId { get; set; }
        /// <summary>
        /// CPayment.CPTotalOkatoId
        /// </summary>
        string CpTotalOkatoId { get; set; }
        /// <summary>
        /// CPayment.CObjectId
        /// </summary>
        string CObjectId { get; set; }
        /// <summary>
        /// CPayment.CObjectTerrId
        /// </summary>
        string CObjectTerrId { get; set; }
        /// <summary>
        ///  Наименование ОТРО
        /// <para>CObject.Name (CObjectTerr)</para>
        /// </summary>
        string ObjTerrName { get; set; }
        /// <summary>
        /// Адрес ОТРО
        /// <para>CObjectTerr.LocAddr через CObject и CObjectWaste</para>
        /// </summary>
        string ObjTerrLocAddr { get; set; }
        /// <summary>
        /// Коэф. эк.сост. в районах Мон
        /// </summary>
        decimal CfEsWs { get; set; }
        /// <summary>
        /// Категория ОПО
        /// </summary>
        byte? ObjCategory { get; set; }
        /// <summary>
        /// Код ОО
        /// </summary>
        string ObjCode { get; set; }
        /// <summary>
        /// Отнесен ли к системе ГОРО
        /// </summary>
        bool InGroro { get; set; }
        /// <summary>
        /// Производство не влияет на состояние окр. среды и здоровье работников
        /// </summary>
        bool NoEffect { get; set; }
        /// <summary>
        /// Примечаение к производству, не влияющему на состояние окружающей среды и здоровье работников
        /// </summary>
        string ResNoEffect { get; set; }
        /// <summary>
        /// Вид объекта по виду деятельности в сфере обращения с отходами 
        /// </summary>
        byte WspTko { get; set; }
        /// <summary>
        /// Ид загруженного отчёта ИО
        /// </summary>
        string RptMspWasteId { get; set; }
    }
}
