/*
 * Holds and edits the data of an emission source object. Both constructors fill EOTypeList with
 * the emission source kinds, and GetData builds a model from the business layer, copies in its
 * first coordinate, loads its facts and then clears IsChanged. Each property setter assigns and
 * raises PropertyChanged only when the new value differs from the stored one. Facts and
 * ListOrgAeroPollutant are loaded on first read and cached after that. IsValid extends the base
 * validation with an upper bound on PercPng.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelveRel.Model.Shared;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.CObjectEdit
{
    public class EmissObjectModel : CObjectBaseModel, IEmissObjectData
    {
      #region constructors

      public EmissObjectModel(string orgId) : base(orgId, EObjectTypes.Emiss)
      {
					 Init();
      }

	    public EmissObjectModel() : base(EObjectTypes.Emiss)
	    {
		    Init();
	    }

	    private void Init()
	    {
		    // Keeps only rows whose kind is OrgEmission and whose Code is below 3, so a row with
		    // code 2 stays and a row with code 3 is dropped. The list is assigned through the
		    // property, so a change notification is raised.
		    EOTypeList = EntypesModel.DataAll.Where(t => t.Kind == EKindObject.OrgEmission && t.Code < 3).ToList();
	    }


	    #endregion

	    /// <summary>
        /// Получаем данные по идентификатору объекта
        /// </summary>
        public static EmissObjectModel GetData(string objId)
        {
            // The projection uses the parameterless constructor, so Init has already filled
            // EOTypeList before the initializer copies each field through its setter.
            EmissObjectModel model = TheBusinessLayer.EmissObjectLogic.GetEmissObject(objId, o => new EmissObjectModel
            {
                Id = o.Id,
                OrganizationId = o.OrganizationId,
                Type = o.Type,
                Name = o.Name,
                OkatoId = o.OkatoId,
                Location = o.Location,
                Exploitation = o.Exploitation,
                UrbanAir = o.UrbanAir,
                ProtectArea = o.ProtectArea,
                MedArea = o.MedArea,
                NorthArea = o.NorthArea,
                BaikalArea = o.BaikalArea,
                EcoDisZone = o.EcoDisZone,
                Iski = o.Iski,
                ParentId = o.ParentId,
                SeaId = o.SeaId,
                SeaType = o.SeaType,
                AreaType = o.AreaType,
                OrdNum = o.OrdNum,
                Code = o.Code,

                EOType = o.EOType,
                Height = o.Height,
                Diameter = o.Diameter,
                Length = o.Length,
                Width = o.Width,
                TempGVS = o.TempGVS,
                SpeedGVS = o.SpeedGVS,
                VolumeGVS = o.VolumeGVS,
                PercPng = o.PercPng,
                MogCO2 = o.MogCO2
            });
            // Only the first returned coordinate is used. When there are none, X and Y keep the
            // values they had after construction.
            var coords = TheBusinessLayer.CObjectLogic.GetCoords(model.Id, p => p.Select(a => new CoordModel { X = a.X, Y = a.Y }));
            var coord = coords.FirstOrDefault();
            if (coord != null)
            {
                model.X = coord.X;
                model.Y = coord.Y;
            }

            // Id is already set at this point, so the facts are loaded now. A later read of Facts
            // returns this collection without querying again.
            model.RefreshFacts();
            // Clearing the flag after every field and the facts are loaded makes a freshly fetched
            // model start out unchanged.
            model.IsChanged = false;

			return model;
        }

        /// <summary>
        /// Like every setter here, this one compares the old and new value first, so assigning the
        /// same value (null to null, say) raises no notification.
        /// </summary>
        private int? _Diameter;
	    public int? Diameter
	    {
				get { return _Diameter; }
				set
				{
					if (_Diameter != value)
					{
						_Diameter = value;
						RaisePropertyChanged("Diameter");
					}
				}
	    }
        private int? _Length;
	    public int? Length
	    {
				get { return _Length; }
				set
				{
					if (_Length != value)
					{
						_Length = value;
						RaisePropertyChanged("Length");
					}
				}
			}
        private int? _Width;
        public int? Width
	    {
				get { return _Width; }
				set
				{
					if (_Width != value)
					{
						_Width = value;
						RaisePropertyChanged("Width");
					}
				}
			}

        #region facts

        private ObservableCollection<ORegFactModel> _Facts;
        public ObservableCollection<ORegFactModel> Facts
        {
            // Loads the facts on first read. After that, the cached collection is returned until
            // RefreshFacts runs again.
            get
            {
                if (_Facts == null)
                    RefreshFacts();
                return _Facts;
            }
            
        }

        private void RefreshFacts()
        {
            // A null or empty Id, as on a new unsaved object, gives an empty collection without
            // calling the business layer. Otherwise each fact row maps MOG to p1 and EmissPower to
            // p2.
            _Facts = string.IsNullOrEmpty(Id)
                ? new ObservableCollection<ORegFactModel>()
                : new ObservableCollection<ORegFactModel>(TheBusinessLayer.EmissObjectLogic.GetEmissFacts(Id,
                    t => t.Select(a => new ORegFactModel
                    {
                        Id = a.Id,
                        OrgPolId = a.OrgPollutantId,
                        p1 = a.MOG,
                        p2 = a.EmissPower
                    })));
        }

        private OrgAeroPollutantShared _ListOrgAeroPollutant;

        /// <summary>
        /// Built on first read from the owning organization's data. Later reads return the same
        /// instance without reloading.
        /// </summary>
        public OrgAeroPollutantShared ListOrgAeroPollutant
        {
            get
            {
                if (_ListOrgAeroPollutant == null)
                {
                    RefreshOrgAeroPollutant();
                }
                return _ListOrgAeroPollutant;
            }
        }

        /// <summary>
        /// Creates the holder only if it is missing. The existing instance is then reloaded in
        /// place for the current OrganizationId, so anything already bound to it keeps the same
        /// object.
        /// </summary>
        private void RefreshOrgAeroPollutant()
        {
            if (_ListOrgAeroPollutant == null)
                _ListOrgAeroPollutant = new OrgAeroPollutantShared();

            _ListOrgAeroPollutant.GetDataInEmiss(OrganizationId);
        }

        #endregion

        #region EmissObject

        /// <summary>
        /// Holds the chosen emission source kind. Its candidate values come from EOTypeList.
        /// </summary>
        private byte? _EOType;

        public byte? EOType
        {
            get { return _EOType; }
            set
            {
                if (_EOType != value)
                {
                    _EOType = value;
                    RaisePropertyChanged("EOType");
                }
            }
        }

        private decimal? _Height;

        public decimal? Height
        {
            get { return _Height; }
            set
            {
                if (_Height != value)
                {
                    _Height = value;
                    RaisePropertyChanged("Height");
                }
            }
        }

				private decimal? _TempGVS;
        public decimal? TempGVS
        {
            get { return _TempGVS; }
            set
            {
                if (_TempGVS != value)
                {
                    _TempGVS = value;
                    RaisePropertyChanged("TempGVS");
                }
            }
        }

				private decimal? _SpeedGVS;
        public decimal? SpeedGVS
        {
            get { return _SpeedGVS; }
            set
            {
                if (_SpeedGVS != value)
                {
                    _SpeedGVS = value;
                    RaisePropertyChanged("SpeedGVS");
                }
            }
        }

				private decimal? _VolumeGVS;
        public decimal? VolumeGVS
        {
            get { return _VolumeGVS; }
            set
            {
                if (_VolumeGVS != value)
                {
                    _VolumeGVS = value;
                    RaisePropertyChanged("VolumeGVS");
                }
            }
        }

				private decimal? _PercPng;
        public decimal? PercPng
        {
            get { return _PercPng; }
            set
            {
                if (_PercPng != value)
                {
                    _PercPng = value;
                    RaisePropertyChanged("PercPng");
                }
            }
        }

				private decimal? _MogCO2;
        public decimal? MogCO2
        {
            get { return _MogCO2; }
            set
            {
                if (_MogCO2 != value)
                {
                    _MogCO2 = value;
                    RaisePropertyChanged("MogCO2");
                }
            }
        }

        private List<EntypesRowModel> _EOTypeList;
        /// <summary>
        /// Виды источников выбросов
        /// </summary>
        public List<EntypesRowModel> EOTypeList
        {
            get { return _EOTypeList; }
            set
            {
                // The comparison is by reference, so assigning a different list with the same rows
                // still raises a notification.
                if (_EOTypeList != value)
                {
                    _EOTypeList = value;
                    RaisePropertyChanged("EOTypeList");
                }
            }
        }

        #endregion

        /// <summary>
        /// Starts from the base result and can only turn it false. With maxNum 100, a PercPng of
        /// 100 passes and 100.5 fails, while a null PercPng passes because the lifted comparison
        /// with null is false.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            const int maxNum = 100;
            var bIsValid = base.IsValid(info, propertyName);

            // A null property name is turned into an empty string before it is matched by
            // ErrorInfoBuilder.
            if (propertyName == null)
                propertyName = string.Empty;
            
            if (this.PercPng > maxNum)
            {
                bIsValid = false;
                // The message is added only when IsNeedToWriteInfo allows it for this property
                // name, checked against an empty name and "PercPng". The false result is returned
                // either way.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "PercPng" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = String.Format("'Доля сжигаемого ПНГ' не может быть больше {0}.", maxNum) }, null);

            }
            // Returns the combined result: false if either the base check or the PercPng bound
            // failed.
            return bIsValid;
        }
    }
}
