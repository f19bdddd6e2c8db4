using System;


namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>Базовый интерфейс для объекта, оказывающего негативное воздействие на окружающую среду </summary>
    public interface ICObjectBaseData
    {
        /// <summary>
        /// Nothing in this interface says what this key is made of.
        /// </summary>
        string Id { get; set; }

        string Name { get; set; }

        string Location { get; set; }

        /// <summary>1-организованный, 6-неорганизованный</summary>
        byte Type { get; set; }

        /// <summary>
        /// The codes this byte holds are not defined here.
        /// </summary>
        byte Exploitation { get; set; }

        bool UrbanAir { get; set; }

        bool ProtectArea { get; set; }

        bool MedArea { get; set; }

        bool NorthArea { get; set; }

        bool BaikalArea { get; set; }

        bool EcoDisZone { get; set; }

        /// <summary>
        /// Coordinates are nullable, so an object can be stored without a position.
        /// </summary>
        decimal? X { get; set; }

        decimal? Y { get; set; }

        byte? FishCat { get; set; }

        /// <summary>
        /// Nullable: null means "not stated", which differs from false.
        /// </summary>
        bool? PopulLoc { get; set; }

        bool? DrinkWTS { get; set; }

        decimal? MGFon { get; set; }


        string OrganizationId { get; set; }

        string OkatoId { get; set; }

        string WatershedId { get; set; }

        /// <summary>Используется для связи головных и обособленных объектов</summary>
        string ParentId { get; set; }

        /// <summary>1 - объекты размещения отходов, 2 - производственные объекты</summary>
        byte? WsIndType { get; set; }

        /// <summary>Иски первичный ID Объекта путем соединения: код признака вида объекта + код тех процесса + код цеха + код технологич комплекса + код источника </summary>
        string Iski { get; set; }

        DateTime? ExplDate { get; set; }

        string DocName { get; set; }

        string DocNum { get; set; }

        DateTime? DocDate { get; set; }

        string GEENum { get; set; }

        DateTime? GEEDate { get; set; }

        string GEEOrg { get; set; }

        string GEENameZak { get; set; }

        /// <summary>1 - 300 м, 2 - зона влияния подземного водозабора, 
        ///3 - 1000 м, — для морчки зона 1000 м, 4 -  зона влияния подземного водозабора + 300 м, 5 - зона влияния подземного водозабора + 1000 м</summary>
        byte? AreaType { get; set; }

        int? OrdNum { get; set; }

        string Code { get; set; }

        string SeaId { get; set; }

        byte? SeaType { get; set; }
    }
}
