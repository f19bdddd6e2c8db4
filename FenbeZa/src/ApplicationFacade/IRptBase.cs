using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Базовый интерфейс заявки
    /// </summary>
    public interface IRptBase
    {
        /// <summary>
        /// The identifier is a string, so callers compare and pass it as text rather than as a
        /// number.
        /// </summary>
        string Id { get; set; }
        short DocYear { get; set; }
        /// <summary>
        /// The period is a byte, so it only holds values from 0 to 255.
        /// </summary>
        byte DocPeriod { get; set; }
        string Rosprir { get; set; }
        string EDocId { get; set; }
        string RptRegNum { get; set; }
        DateTime? DocDate { get; set; }
        int? RptPages { get; set; }
        short? AppStr { get; set; }

        string FName { get; set; } // Наименование организации
        string SName { get; set; }
        string AddrStr { get; set; } // Юридический адрес        
        string PostAddr { get; set; } // Почтовый адрес
        string Ogrn { get; set; } // ОГРН
        string Inn { get; set; } // ИНН
        string Kpp { get; set; } // КПП
        string Okpo { get; set; } // Код по ОКПО
        string Phone { get; set; } // Телефон
        string Fax { get; set; } // Факс
        string Email { get; set; } // Эл. почта
        string Chief { get; set; } // Данные руководителя
        string Official { get; set; } // Должн.лицо, ответств. за кадастр.деят.
        string FioOfficial { get; set; } // ФИО ответственного лица
        DateTime? CreateDate { get; set; } // Дата создания резерва
        /// <summary>
        /// This flag is part of the base contract, so every report type built on this interface
        /// carries it.
        /// </summary>
        bool RptClose { get; set; } // Резерв закрыт (суммирован в другой резерв)
        string OkatoName { get; set; } // Окато обособ. подразделения (текст)
        /// <summary>
        /// The type is a byte, so it only holds values from 0 to 255.
        /// </summary>
        byte Type { get; set; } // Тип резерва;
        string RpnId { get; set; } // Головной резерв. Организация будет браться из головного резерва
        string OrganizationId { get; set; } // Головной / Независимый резерв
        string OkatoId { get; set; }
        string RptOkatoId { get; set; } // Обособ. подразделение
        string CObjectId { get; set; } // Головной/Дочерние объекты
    }
}
