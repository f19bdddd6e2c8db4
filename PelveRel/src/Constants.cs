namespace PelveRel
{
    /// <summary>
    /// Типы объектов (OBJ_TYPE) для конструктора CObjectBaseModel: объект выбросов (участок/цех)
    /// </summary>
    public static class EObjectTypes
    {
        public const byte Emiss = 4;
    }

    /// <summary>
    /// Типы объектов (OBJ_TYPE) для конструктора CObjectBaseModel: объект размещения отходов
    /// </summary>
    public static class CObjectType
    {
        public const byte WasteDump = 3;
    }

    /// <summary>
    /// Виды перечислений (TP_KIND) для объектов: типы источников выбросов
    /// </summary>
    public static class EKindObject
    {
        public const byte OrgEmission = 21;
    }

    /// <summary>
    /// Виды перечислений (TP_KIND)
    /// </summary>
    public enum EntypesConst { CObjectType = 4 }

    /// <summary>
    /// Типы объектов (OBJ_TYPE): 1 - производственная территория, 3 - объект размещения отходов, 4 - участок/цех
    /// </summary>
    public enum CObjectConst { Territory = 1, WasteSite = 3, Shop = 4 }

    /// <summary>
    /// Виды перечислений (TP_KIND) отчетов: класс опасности отхода
    /// </summary>
    public enum Entype { WasteClass = 11, WSType = 11 }

    /// <summary>
    /// Классификатор отходов: 0 - действующий ФККО
    /// </summary>
    public enum FKKOTypes { Wastes = 0 }

    /// <summary>
    /// Тип передачи отходов в отчете МСП (RMTF_TRTYPE): 7 - использование, 8 - обезвреживание, 9 - размещение (хранение), 10 - захоронение
    /// </summary>
    public enum MoveAim { Use = 7, Rh, St, Bu }

    /// <summary>
    /// Тип создания расчета из существующего (CalculateLogic.CreateCorrectedOrFromExistCalculatePayment): 1 - корректирующий, 2 - новый
    /// </summary>
    public enum EntErrDoc { FromExist = 2 }
}
