using System.Windows;
using System.Windows.Input;
using PelveRel.Model.Shared;
using PelveRel.Model.OrganizationEdit;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.Organization
{
    /// <summary>
    /// Интерфейс, описывающий 
    /// 1) загрузку модели организации
    /// 2) команды, отвечающие за взаимодействие с её табличными частями:
    /// - коды ОКВЭД
    /// - переченнь выбросов в атмосферный воздух
    /// - переченнь выбросов в водные объекты
    /// - переченнь отходов
    /// - переченнь норм удельного образования пылегазовых выбросов 
    /// и т.д.
    /// 3) добавление и редактирования строк вышеуказанных табличных частей, а также их проверка.
    /// </summary>
	public interface IViewModelOrganization
    {
        /// <summary>Модель данных организации</summary>
		OrganizationModel Model { get; set; }
        /// <summary>
        /// Индекс ранее выбранной страницы (вкладки) организации
        /// </summary>
        int TabIndexOld { get; set; }
        /// <summary>
        /// Индекс выбранной страницы (вкладки) организации
        /// </summary>
        int TabIndex { get; set; }
		/// <summary>
		/// Команда "Удалить код ОКВЭД"
		/// </summary>
		ICommand DeleteOkved { get; }
        /// <summary>
        /// Команда "Удалить выброс в атмосферный воздух"
        /// </summary>
        ICommand DeleteAeroPollutant { get; }
        /// <summary>
        /// Команда "Удалить выброс в водный объект"
        /// </summary>
        ICommand DeleteAquaPollutant { get; }
        /// <summary>
        /// Команда "Удалить отход"
        /// </summary>
        ICommand DeleteWastePollutant { get; }
        /// <summary>
        /// Команда "Удалить норматив удельного образования пылегазовых выбросов"
        /// </summary>
        ICommand DeleteSpecificEmiss { get; }
        /// <summary>
        /// Команда "Удалить годовой объем производимой продукции"
        /// </summary>
        ICommand DeleteProductionValue { get; }
        /// <summary>
        /// Команда "Удалить процентное содержание серы в топливе"
        /// </summary>
        ICommand DeleteFuelSulfur { get; }
        /// <summary>
        /// Команда "Удалить головную организацию"
        /// </summary>
		ICommand DeleteParentOrgId { get; }
        /// <summary>
        /// Команда "Копировать юридический адрес в фактический"
        /// </summary>
		ICommand CopyJurAddress { get; }
        /// <summary>
        /// Команда "Удалить нормативы"
        /// </summary>
		ICommand DeleteWsIndType { get; }
        /// <summary>
        /// Команда "Копировать полное наименование"
        /// </summary>
		ICommand CopyFullName { get; }
        /// <summary>
        /// Команда "Смена признака принадлежности к категории юридическое лицо/физическое лицо"
        /// </summary>
        ICommand ChangeFindivid { get; }
		/// <summary>
		/// Команда "Смена обособленного подразделения"
		/// </summary>
		ICommand ChangeSepDivision { get; }
		/// <summary>
		/// Команда "Сохранить коды ОКВЭД"
		/// </summary>
        ICommand SaveOkved { get; }
		/// <summary>
        /// Команда "Очистить код Росприроднадзора из строки переченя выбросов в в атмосферный воздух организации"
		/// </summary>
		ICommand ClearPol344IdInOrgAeroPollutant { get; }
		/// <summary>
        /// Команда "Очистить код Росприроднадзора из строки переченя выбросов в в водные объекты организации"
		/// </summary>
		ICommand ClearPol344IdInOrgAquaPollutant { get; }
		/// <summary>
        /// Команда "Выполняется перед сменой выбранной страницы (вкладки) организации"
		/// </summary>
		ICommand BeforeTabIndexChanged { get; }
		/// <summary>
		/// Команда "Вывести форму выбора выбросов в атмосферный воздух"
		/// </summary>
		ICommand OpenAeroFinder { get; }
		/// <summary>
		/// Команда "Вывести форму выбора выбросов в водные объекты"
		/// </summary>
		ICommand OpenAquaFinder { get; }
		/// <summary>
		/// Команда "Вывести форму выбора отходов"
		/// </summary>
		ICommand OpenWasteFinder { get; }
		/// <summary>
		/// Команда "Инициализация таблицы нормативов удельного образования пылегазовых выбросов"
		/// </summary>
		ICommand InitSpecificEmiss { get; }
        /// <summary>
        /// Команда "Инициализация таблицы годовых объемов производимой продукции"
        /// </summary>
        ICommand InitProductionValue { get; }
        /// <summary>
        /// Команда "Инициализация таблицы процентного содержания серы в топливе"
        /// </summary>
        ICommand InitFuelSulfur { get; }
        
        /// <summary>
        /// Текущая строка переченя выбросов в атмосферный воздух
        /// </summary>
		OrgAeroPollutantModel CurrentAeroPollutant { get; set; }
		/// <summary>
		/// Текущая строка переченя выбросов в водные объекты
		/// </summary>
		OrgAquaPollutantModel CurrentAquaPollutant { get; set; }
        /// <summary>
        /// Текущая строка переченя отходов
        /// </summary>
		OrgWastePollutantModel CurrentWastePollutant { get; set; }
		/// <summary>
		/// Текущая строка кодов ОКВЭД
		/// </summary>
		OkvedRowModel CurrentOkved { get; set; }

		/// <summary>
		/// Сохранение данных из модели организации
		/// </summary>
		/// <returns>Результат сохранения</returns>
		string Save();
        /// <summary>
        /// Можно ли сохранять данные организации
        /// </summary>
        /// <returns>Можно/нельзя сохранять</returns>
		bool CanSave();

        /// <summary>
        /// Работа с кодом выброса в атмосферный воздух после его изменения 
        /// </summary>
        /// <param name="aeroCode">Код выброса в атмосферный воздух</param>
		void AeroCodeChanged(int aeroCode);
        /// <summary>
        /// Работа с кодом выброса в водные объекты после его изменения
        /// </summary>
        /// <param name="aquaCode">Код выброса в водные объекты</param>
        void AquaCodeChanged(int aquaCode);
		/// <summary>
		/// Работа с кодом отхода (FKKO/федеральный классификационный каталог отходов) 
		/// после его изменения
		/// </summary>
		/// <param name="wasteCode">Код отхода ФККО</param>
        /// <param name="fkkotype">Тип кода отхода ФККО</param>
        void WasteCodeChanged(string wasteCode, byte fkkotype);

        /// <summary>
        /// Сохранение текущей строки переченя выбросов в атмосферный воздух
        /// </summary>
		/// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
        void SaveAeroPollutant(GridRowValidationEventArgs e);
        /// <summary>
        /// Сохранение текущей строки переченя выбросов в водные объекты
        /// </summary>
        /// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
        void SaveAquaPollutant(GridRowValidationEventArgs e);
        /// <summary>
        /// Сохранение текущей строки переченя отходов
        /// </summary>
        /// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
        void SaveWastePollutant(GridRowValidationEventArgs e);
		/// <summary>
		/// Сохранение текущей строки таблицы нормативов удельного образования пылегазовых выбросов
		/// </summary>
		/// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
		void SaveSpecificEmiss(GridRowValidationEventArgs e);
        /// <summary>
        /// Сохранение текущей строки таблицы годовых объемов производимой продукции
        /// </summary>
        /// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
        void SaveProductionValue(GridRowValidationEventArgs e);
        /// <summary>
        /// Сохранение текущей строки таблицы процентного содержания серы в топливе
        /// </summary>
        /// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
        void SaveFuelSulfur(GridRowValidationEventArgs e);
        /// <summary>
        /// Сохранение текущей строки таблицы нормативов методом непосредственного измерения или РПН
        /// </summary>
        /// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
        /// <param name="type">Тип норматива (0-метод непосредственного измерения, 2-метод РПН, 1 - результаты инвентаризации)</param>
        void SaveObjWaste(GridRowValidationEventArgs e, byte type);
        /// <summary>
        /// Сохранение текущей строки таблицы нормативов методом расчета или РПН
        /// </summary>
        /// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
        /// <param name="type">Тип норматива (0-метод расчета, 2-метод РПН, 1 - результаты инвентаризации)</param>
        void SaveObjWasteOrgPol(GridRowValidationEventArgs e, byte type);

        /// <summary>
        /// Инициализирует таблицу и утсанавливает видимость некоторых элементов данных 
        /// в зависимости от флага TypeInCalcs
        /// </summary>
        void SetWSTypeInCalcs();

        /// <summary>
        /// Выполняется перед фокусированием таблицы (передает таблице ссылки на необходимые справочники - элементы питания)
        /// </summary>
        void BeforeTableFocused();

        /// <summary>
        /// Удаление вложенного файла
        /// </summary>
        /// <param name="param">Параметр</param>
        void delAttach(object param);

        /// <summary>
        /// Raises the change notification for the named property so that bindings on the
        /// organization screen refresh. It is needed after values change in code and not through a
        /// binding, for example after SetWSTypeInCalcs or after a row is saved from a grid handler.
        /// The name must match the property exactly. A wrong or misspelled name raises no error;
        /// the view just shows stale data.
        /// </summary>
        void RaisePropertyChanged(string fieldName);
    }
}
