namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Production and emission-capture figures of an object, used to work out the cost level of
    /// capture.
    /// </summary>
    public interface IApgFactorData
    {
        /// <summary>
        /// Key of the record. Nothing in this interface says what it is made of.
        /// </summary>
        string Id { get; set; }
        /// <summary>
        /// Выпуск годовой продукции, усл. ед.
        /// </summary> 
        decimal? Output { get; set; }

        /// <summary>
        /// Сжигание на предприятии, т
        /// </summary> 
        decimal? Burning { get; set; }

        /// <summary>
        /// Автономное теплоснабжение, Гкал
        /// </summary> 
        decimal? ScopeSupp { get; set; }
        
        /// <summary>
        /// Плановая остановка, дней в год (Стоп)
        /// </summary> 
        short? PlanStop { get; set; }

        /// <summary>
        /// Flag with no description.
        /// </summary>
        bool InitialDev { get; set; }

        /// <summary>
        /// Оборудование физически изношено, коэффициент износа > 0,8, % (Кизн)
        /// </summary> 
        decimal? VcNonHc { get; set; }

        /// <summary>
        /// На предприятии действует полная или выборочная система улавливания и обеспечения наличия
        /// </summary> 
        bool RegSys { get; set; }

        /// <summary>
        /// Фактический коэффициент загрузки производственного оборудования, % (Кзг)
        /// </summary> 
        decimal? FactFactor { get; set; }
        
        /// <summary>
        /// потенциальный потенциал выброба
        /// </summary> 
        decimal? STotal { get; set; }

        /// <summary>
        /// потенциальный потенциал выброба КЗГ
        /// </summary> 
        decimal? Stk { get; set; }

        /// <summary>
        /// потенциальный потенциал выброба
        /// </summary> 
        decimal? STotalI { get; set; }

        /// <summary>
        /// потенциальный потенциал выброба КЗГ
        /// </summary> 
        decimal? StkI { get; set; }

        /// <summary>
        /// ежегодные затраты на очистку
        /// </summary> 
        decimal? BurningZle { get; set; }

        /// <summary>
        /// ежегодные затраты на очистку с учетом КЗГ
        /// </summary> 
        decimal? BurningZm { get; set; }

        /// <summary>
        /// уровень затрат, %
        /// </summary> 
        decimal? DeplLev { get; set; }

        /// <summary>
        /// ежегодные затраты аппарата - сумма не включая ΣПn сверх
        /// </summary> 
        decimal? SumExpenses { get; set; }

        /// <summary>
        /// выпуск годовой продукции, тыс. руб
        /// </summary> 
        decimal? YearOutput { get; set; }

        /// <summary>
        /// Потенциальный объем выброса загрязняющих веществ
        /// </summary> 
        decimal? STotalWoRegSys { get; set; }

        /// <summary>
        /// Фактический объем выброса загрязняющих веществ
        /// </summary> 
        decimal? Using { get; set; }

        /// <summary>
        /// Объем выбросов загрязняющих веществ, недоулавливаемых из-за технологических аварий
        /// </summary> 
        decimal? TechLosses { get; set; }

        /// <summary>
        /// ID платежа за размещение отходов
        /// </summary> 
        string CalcPaymentId { get; set; }

        /// <summary>
        /// ID объекта, оказывающего негативное воздействие на ОС
        /// </summary> 
        string CObjectId { get; set; }

        /// <summary>
        /// ID организации
        /// </summary> 
        string OrganizationId { get; set; }
    }
}
