/*
 * Holds one row of actual waste figures for an МСП report: what the waste is, the received, used,
 * neutralised, placed, buried and accumulated amounts, and the transfers to other organisations.
 * Every property setter goes through the overridden RaisePropertyChanged, which marks the row as
 * changed before notifying. Setting OrgPolId fills the waste name, code and class from the
 * business layer. GetTrFactsData loads the transfer rows and rolls their totals into the Tr*
 * fields. CalcBeforeSave raises derived totals just before saving, and IsValid reports missing or
 * negative values to the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.Shared;

namespace PelveRel.Model.RptWaste
{
	/// <summary>
	/// Модель фактических данных формы МСП (Остатки, образование и движение)
	/// </summary>
	public class RptMSPFactModel : ModelBase, IRptMSPFactData
	{
		/// <summary>
		/// Идентификатор
		/// </summary>
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				// Every setter in this class follows the same pattern: assigning the value it
				// already holds does nothing. Any real change notifies and also sets IsChanged to
				// true through the override at the end of the class.
				if (id != value)
				{
					id = value;
					RaisePropertyChanged("Id");
				}
			}
		}

		private string id;

		/// <summary>
		/// Id записи, к которой относятся данные
		/// </summary>
		public string RptMSPWasteId
		{
			get
			{
				return rptMSPWasteId;
			}
			set
			{
				if (rptMSPWasteId != value)
				{
					rptMSPWasteId = value;
					RaisePropertyChanged("RptMSPWasteId");
				}
			}
		}

		private string rptMSPWasteId;


		/// <summary>
		/// Наименование отхода
		/// </summary>
		public string NoneFKKOName
		{
			get
			{
				return noneFKKOName;
			}
			set
			{
				if (noneFKKOName != value)
				{
					noneFKKOName = value;
					RaisePropertyChanged("NoneFKKOName");
				}
			}

		}

		private string noneFKKOName;

		/// <summary>
		/// Код отхода
		/// </summary>
		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				if (code != value)
				{
					code = value;
					RaisePropertyChanged("Code");
				}
			}
		}

		private string code;

		/// <summary>
		/// Вид отхода (токсичный или опасный)
		/// </summary>
		public byte WSType
		{
			// WSTypeName is not derived from this value on its own; the OrgPolId setter sets both
			// of them together.
			get
			{
				return wsType;
			}
			set
			{
				if (wsType != value)
				{
					wsType = value;
					RaisePropertyChanged("WSType");
				}
			}
		}

		private byte wsType;

		/// <summary>
		/// Группа отхода
		/// </summary>
		public string WSTypeName
		{
			get
			{
				return wsTypeName;
			}
			set
			{
				if (wsTypeName != value)
				{
					wsTypeName = value;
					RaisePropertyChanged("WSTypeName");
				}
			}
		}
		private string wsTypeName;

		/// <summary>
		/// Тип отхода ФККО
		/// </summary>
		public byte FKKOType
		{
			get
			{
				return fkkoType;
			}
			set
			{
				// The OrgPolId setter reads this value to choose which classifier code and name to
				// copy, so it must be set before OrgPolId is assigned.
				if (fkkoType != value)
				{
					fkkoType = value;
					RaisePropertyChanged("FKKOType");
				}
			}
		}
		private byte fkkoType;

		/// <summary>
		/// Образование отхода по лимиту
		/// </summary>
		public decimal? Waste
		{
			get
			{
				return waste;
			}
			set
			{
				if (waste != value)
				{
					waste = value;
					RaisePropertyChanged("Waste");
				}
			}
		}
		private decimal? waste;

		/// <summary>
		/// Поступление отхода из других организаций
		/// </summary>
		public decimal? WRec
		{
			get
			{
				return wRec;
			}
			set
			{
				if (wRec != value)
				{
					wRec = value;
					RaisePropertyChanged("WRec");
				}
			}
		}
		private decimal? wRec;

		/// <summary>
		/// из них: получено для использования
		/// </summary>
		public decimal? WRecUse
		{
			get
			{
				return wRecUse;
			}
			set
			{
				if (wRecUse != value)
				{
					wRecUse = value;
					RaisePropertyChanged("WRecUse");
				}
			}
		}
		private decimal? wRecUse;

		/// <summary>
		/// получено для обезвреживания
		/// </summary>
		public decimal? WRecRh
		{
			get
			{
				return wRecRh;
			}
			set
			{
				if (wRecRh != value)
				{
					wRecRh = value;
					RaisePropertyChanged("WRecRh");
				}
			}
		}
		private decimal? wRecRh;

		/// <summary>
		/// получено для размещения
		/// </summary>

		public decimal? WRecSt
		{
			get
			{
				return wRecSt;
			}
			set
			{
				if (wRecSt != value)
				{
					wRecSt = value;
					RaisePropertyChanged("WRecSt");
				}
			}
		}
		private decimal? wRecSt;

		/// <summary>
		/// получено для захоронения
		/// </summary>
		public decimal? WRecBu
		{
			get
			{
				return wRecBu;
			}
			set
			{
				if (wRecBu != value)
				{
					wRecBu = value;
					RaisePropertyChanged("WRecBu");
				}
			}
		}
		private decimal? wRecBu;

		/// <summary>
		/// Использовано
		/// </summary>
		public decimal? WUse
		{
			get
			{
				return wUse;
			}
			set
			{
				if (wUse != value)
				{
					wUse = value;
					RaisePropertyChanged("WUse");
				}
			}
		}
		private decimal? wUse;

		/// <summary>
		/// Обезврежено
		/// </summary>
		public decimal? Wrh
		{
			get
			{
				return wrh;
			}
			set
			{
				if (wrh != value)
				{
					wrh = value;
					RaisePropertyChanged("Wrh");
				}
			}
		}
		private decimal? wrh;

		/// <summary>
		/// Размещено
		/// </summary>
		public decimal? Oobu
		{
			get
			{
				return oobu;
			}
			set
			{
				if (oobu != value)
				{
					oobu = value;
					RaisePropertyChanged("Oobu");
				}
			}
		}
		private decimal? oobu;

		/// <summary>
		/// в объектах размещения отходов
		/// </summary>
		public decimal? OobuOw
		{
			get
			{
				return oobu_ow;
			}
			set
			{
				if (oobu_ow != value)
				{
					oobu_ow = value;
					RaisePropertyChanged("OobuOw");
				}
			}
		}
		private decimal? oobu_ow;

		/// <summary>
		/// на территории организации
		/// </summary>
		public decimal? OobuTw
		{
			get
			{
				return oobu_tw;
			}
			set
			{
				if (oobu_tw != value)
				{
					oobu_tw = value;
					RaisePropertyChanged("OobuTw");
				}
			}
		}
		private decimal? oobu_tw;

		/// <summary>
		/// Захоронено
		/// </summary>
		public decimal? Oost
		{
			get
			{
				return oost;
			}
			set
			{
				if (oost != value)
				{
					oost = value;
					RaisePropertyChanged("Oost");
				}
			}
		}
		private decimal? oost;

		/// <summary>
		/// в объектах размещения отходов
		/// </summary>
		public decimal? OostOw
		{
			get
			{
				return oost_ow;
			}
			set
			{
				if (oost_ow != value)
				{
					oost_ow = value;
					RaisePropertyChanged("OostOw");
				}
			}
		}
		private decimal? oost_ow;

		/// <summary>
		/// на территории организации
		/// </summary>
		public decimal? OostTw
		{
			get
			{
				return oost_tw;
			}
			set
			{
				if (oost_tw != value)
				{
					oost_tw = value;
					RaisePropertyChanged("OostTw");
				}
			}
		}
		private decimal? oost_tw;

		/// <summary>
		/// Накоплено на конец отчетного периода
		/// </summary>
		public decimal? AccumWaste
		{
			get
			{
				return accumWaste;
			}
			set
			{
				if (accumWaste != value)
				{
					accumWaste = value;
					RaisePropertyChanged("AccumWaste");
				}

			}
		}
		private decimal? accumWaste;

		/// <summary>
		/// Наличие в пробе
		/// </summary>
		public decimal? BpAccumWaste
		{
			get
			{
				return bpAccumWaste;
			}
			set
			{
				if (bpAccumWaste != value)
				{
					bpAccumWaste = value;
					RaisePropertyChanged("BpAccumWaste");
				}
			}
		}
		private decimal? bpAccumWaste;

		/// <summary>
		/// Перемещено всего
		/// </summary>
		public decimal? TrTotal
		{
			get
			{
				return trTotal;
			}
			set
			{
				if (trTotal != value)
				{
					trTotal = value;
					RaisePropertyChanged("TrTotal");
				}
			}
		}
		private decimal? trTotal;

		/// <summary>
		/// Для использования
		/// </summary>
		public decimal? TrUse
		{
			get
			{
				return trUse;
			}
			set
			{
				if (trUse != value)
				{
					trUse = value;
					RaisePropertyChanged("TrUse");
				}
			}
		}
		private decimal? trUse;

		/// <summary>
		/// На обезвреживание
		/// </summary>
		public decimal? TrRh
		{
			get
			{
				return trRh;
			}
			set
			{
				if (trRh != value)
				{
					trRh = value;
					RaisePropertyChanged("TrRh");
				}
			}
		}
		private decimal? trRh;

		/// <summary>
		/// На размещение
		/// </summary>
		public decimal? TrSt
		{
			get
			{
				return trSt;
			}
			set
			{
				if (trSt != value)
				{
					trSt = value;
					RaisePropertyChanged("TrSt");
				}
			}
		}
		private decimal? trSt;

		/// <summary>
		/// На захоронение
		/// </summary>
		public decimal? TrBu
		{
			get
			{
				return trBu;
			}
			set
			{
				if (trBu != value)
				{
					trBu = value;
					RaisePropertyChanged("TrBu");
				}
			}
		}
		private decimal? trBu;

		/// <summary>
		/// Отчет закрыт
		/// </summary>
		public bool RptClose
		{
			// The OrgPolId setter reads this flag to choose where to load the waste details from:
			// the saved report row when it is true, the organisation's waste list otherwise.
			get
			{
				return close;
			}
			set
			{
				if (close != value)
				{
					close = value;
					RaisePropertyChanged("RptClose");
				}
			}
		}
		private bool close;
		/// <summary>
		/// This is a plain auto-property, so setting it raises no notification;
		/// RaisePropertyChanged sets it to true and the copy constructor and GetTrFactsData set it
		/// back to false.
		/// </summary>
		[Cancel]
		[StopNotify]
		public bool IsChanged { get; set; }

		/// <summary>
		/// Отображаемый код отхода
		/// </summary>
		public string Note { get { return Code + " - " + NoneFKKOName + " - " + WSTypeName; } }

		/// <summary>
		/// Assigning a new non-null id fills NoneFKKOName, Code, WSType and WSTypeName from a
		/// lookup, so those four fields follow the selected waste. Assigning null only stores it
		/// and leaves them as they were.
		/// </summary>
		[Cancel]
		[StopNotify]
		public string OrgPolId
		{
			get { return _OrgPolId; }
			set
			{
				if (value != _OrgPolId)
				{
					_OrgPolId = value;
					// The early return comes after the field is stored, so clearing the selection
					// keeps the old name and code but lets IsValid report OrgPolId as missing.
					if (_OrgPolId == null)
					{
						return;
					}
					// In the closed branch the lookup is keyed by this row's Id rather than by the
					// new _OrgPolId. When FKKOType equals FKKOTypes.Wastes, the code comes from
					// Waste and the name is NoneFKKOName. For any other FKKOType, the code comes
					// from Waste2002 and the name falls back from FKKO2002Name to NoneFKKOName; a
					// null waste link gives a null code.
					var w = RptClose 
						? TheBusinessLayer.RptMSPFactLogic.GetRptMSPFact(Id, e => new OrgWastePollutantRowModel
						                                                         {
							                                                         OrgPolId = e.Id,
							                                                         PolCode = e.Code,
							                                                         PolName = e.NoneFKKOName,
																					 Class = e.WSType
						                                                         })
						: TheBusinessLayer.OrganizationLogic.GetOrgWastePol(_OrgPolId, e => new OrgWastePollutantRowModel
						                                                              {
							                                                              OrgPolId = e.Id,
							                                                              PolCode = FKKOType == (byte)FKKOTypes.Wastes 
								                                                              ? (e.WasteId == null ? null : e.Waste.Code) 
																								  : (e.WasteId2002 == null ? null : e.Waste2002.Code),
							                                                              PolName = FKKOType == (byte)FKKOTypes.Wastes ? e.NoneFKKOName : (e.FKKO2002Name ?? e.NoneFKKOName),
							                                                              Class = e.WSType
						                                                              });

					// These assignments go through the public setters, so each one that changes a
					// value notifies and marks the row as changed.
					NoneFKKOName = w.PolName;
					Code = w.PolCode;
					// Class.Value requires the loaded row to carry a class; a null Class throws
					// InvalidOperationException here.
					WSType = w.Class.Value;
					// The name is looked up among the entries for Entype.WSType by the code just
					// stored. Find returns null when nothing matches, so the dereference requires
					// a matching entry.
					WSTypeName = EntypesModel.GetData((byte)Entype.WSType).Find(t => t.Code == WSType).Name;
					ModelBase.Raise();
				}
			}
		}
		private string _OrgPolId;

		public RptMSPFactModel() {}

		public RptMSPFactModel(RptMSPFactModel f)
		{
			Id = f.Id;
			RptMSPWasteId = f.RptMSPWasteId;
			// The backing field is written directly, so copying does not run the OrgPolId lookup;
			// the name, code and class are copied on the following lines instead.
			_OrgPolId = f.OrgPolId;
			NoneFKKOName = f.NoneFKKOName;
			Code = f.Code;
			WSType = f.WSType;
			WSTypeName = f.WSTypeName;
			Waste = f.Waste;
			WRec = f.WRec;
			WRecUse = f.WRecUse;
			WRecRh = f.WRecRh;
			WRecSt = f.WRecSt;
			WRecBu = f.WRecBu;
			WUse = f.WUse;
			Wrh = f.Wrh;
			Oobu = f.Oobu;
			OobuOw = f.OobuOw;
			OobuTw = f.OobuTw;
			Oost = f.Oost;
			OostOw = f.OostOw;
			OostTw = f.OostTw;
			AccumWaste = f.AccumWaste;
			BpAccumWaste = f.BpAccumWaste;
			TrTotal = f.TrTotal;
			TrUse = f.TrUse;
			TrRh = f.TrRh;
			TrSt = f.TrSt;
			TrBu = f.TrBu;
			// This copies the reference, so the new model and the source share one
			// ObservableCollection instance.
			TrFacts = f.TrFacts;
			IsChanged = false;
		}

		/// <summary>
		/// Перемещения отхода (передачи принимающим организациям)
		/// </summary>
		[Cancel]
		public System.Collections.ObjectModel.ObservableCollection<RptMSPTrFactModel> TrFacts { get; private set; } = new System.Collections.ObjectModel.ObservableCollection<RptMSPTrFactModel>();

		/// <summary>
		/// Получить данные о перемещении
		/// </summary>
		public void GetTrFactsData()
		{
			// Loads only Type and Total for each transfer of this row, groups them by Type and
			// sums each group. GroupBy guarantees unique keys, so ToDictionary cannot fail on a
			// duplicate.
			var item = TheBusinessLayer.RptMSPTrFactLogic.GetRptMSPTrFacts(Id, q => q.Select(f => new RptMSPTrFactModel
				{
					Type = f.Type,
					Total = f.Total
				}))
				.GroupBy(t => t.Type)
				.Select(t => new
				{
					t.Key,
					Total = t.Sum(t1 => t1.Total)
				})
				.ToDictionary(t => t.Key, t => t.Total);

			// A transfer type with no rows gets 0 instead of null. For example, Use rows of 2 and
			// 3 plus one Bu row of 1 give TrUse 5, TrRh 0, TrSt 0 and TrBu 1.
			TrUse = item.ContainsKey((byte)MoveAim.Use) ? item[(byte)MoveAim.Use] : 0;
			TrRh = item.ContainsKey((byte)MoveAim.Rh) ? item[(byte)MoveAim.Rh] : 0;
			TrSt = item.ContainsKey((byte)MoveAim.St) ? item[(byte)MoveAim.St] : 0;
			TrBu = item.ContainsKey((byte)MoveAim.Bu) ? item[(byte)MoveAim.Bu] : 0;
			// TrTotal is rebuilt from the four parts rather than read from storage; in the example
			// above it becomes 6.
			TrTotal =  TrUse.GetValueOrDefault() + TrRh.GetValueOrDefault() + TrSt.GetValueOrDefault() + TrBu.GetValueOrDefault();

			// Строки перемещений для таблицы; организация ставится после ссылки на отход, по которой
			// она находит договор.
			TrFacts = new System.Collections.ObjectModel.ObservableCollection<RptMSPTrFactModel>(
				TheBusinessLayer.RptMSPTrFactLogic.GetRptMSPTrFacts(Id, q => q.Select(f => new { f.Id, f.Type, f.Total, f.Apr, f.WApr, f.RptMspTrOrgId }))
				.Select(f => new RptMSPTrFactModel { Id = f.Id, RptMspWasteFactId = Id, Type = f.Type, Total = f.Total, Apr = f.Apr, WApr = f.WApr, RptMspTrOrgId = f.RptMspTrOrgId, IsChanged = false }));
			// TrFacts has a private setter that does not notify, so bound views learn of the
			// replaced collection only through this call.
			RaisePropertyChanged("TrFacts");

			// The property changes above set IsChanged to true. Resetting it here means freshly
			// loaded data does not count as a user edit.
			IsChanged = false;
		}

		/// <summary>
		/// Рассчитать поступление
		/// </summary>
		public Decimal CalcWRec()
		{
			// Recomputed from the four received parts by the business layer; CalcBeforeSave uses
			// the result as a lower bound for WRec.
			return TheBusinessLayer.RptMSPFactLogic.CalcWRec(WRecUse, WRecRh, WRecSt, WRecBu);
		}

		/// <summary>
		/// Рассчитать размещение
		/// </summary>
		public Decimal CalcOobu()
		{
			return TheBusinessLayer.RptMSPFactLogic.CalcOobu(OobuOw, OobuTw);
		}

		/// <summary>
		/// Рассчитать захоронение
		/// </summary>
		public Decimal CalcOost()
		{
			return TheBusinessLayer.RptMSPFactLogic.CalcOost(OostOw, OostTw);
		}

		/// <summary>
		/// Рассчитать накопление в отчетном периоде
		/// </summary>
		public Decimal CalcAccumWaste()
		{
			// Passes Id and the current figures; CalcBeforeSave calls this only after WRec and
			// Oobu have been raised.
			return TheBusinessLayer.RptMSPFactLogic.CalcAccumWaste(Id, Waste, WRec, WUse, Wrh, Oobu, BpAccumWaste);
		}

		/// <summary>
		/// Keyed by the parent report record and the selected waste, unlike the other Calc methods,
		/// which work from this row's own figures.
		/// </summary>
		public Decimal? CalcBpAccumWaste()
		{
			return TheBusinessLayer.RptMSPFactLogic.CalcBpAccumWaste(RptMSPWasteId, OrgPolId);
		}

		/// <summary>
		/// Derived totals are only ever raised, never lowered, and a null stored value counts as 0.
		/// For example, a stored WRec of 10 with parts summing to 12 becomes 12, while a stored 15
		/// stays 15.
		/// </summary>
		public void CalcBeforeSave()
		{
			Decimal wrec = CalcWRec();
			Decimal oobu = CalcOobu();
			Decimal oost = CalcOost();

			if (WRec.GetValueOrDefault() < wrec) WRec = wrec;
			if (Oobu.GetValueOrDefault() < oobu) Oobu = oobu;
			if (Oost.GetValueOrDefault() < oost) Oost = oost;
			// AccumWaste is computed after WRec and Oobu are raised, so it uses the values saved.
			Decimal accum = CalcAccumWaste();
			if (AccumWaste.GetValueOrDefault() < accum) AccumWaste = accum;
		}

		#region IDataErrorInfo Members
		/// <summary>
		/// Проверки формата ввода
		/// </summary>
		public override bool IsValid(DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info = null, String propertyName = null)
		{
			var isValid = true;
			// A null name is replaced so that ErrorInfoBuilder always receives a string to compare
			// against the field names listed in each check.
			if (propertyName == null) propertyName = string.Empty;

			//Проверка заполнности наименования отхода
			if (OrgPolId == null)
			{
				isValid = false;
				// Both checks run even after one fails, so one call can report both errors. The
				// return value depends only on the data, whether or not info is supplied.
				if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OrgPolId" }, propertyName))
					ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
					                               {
						                               ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
						                               ErrorText = "Наименование отхода - обязательное поле."
					                               }, null);
			}
			//Накоплено на конец отчетного периода не должно быть меньше 0
			if (AccumWaste < 0)
			{
				isValid = false;
				if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "AccumWaste" }, propertyName))
					ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
					                               {
						                               ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
						                               ErrorText = "Накоплено на конец отчетного периода не может быть отрицательным."
					                               }, null);
			}
			// True only when a waste is selected and AccumWaste is not negative.
			return isValid;
		}
		#endregion

		/// <summary>
		/// Every notification in this class flags the row as changed. That is why code which loads
		/// or copies data sets IsChanged back to false afterwards.
		/// </summary>
		public override void RaisePropertyChanged(string fieldName)
		{
			if (IsChanged == false)
			{
				IsChanged = true;
			}
			base.RaisePropertyChanged(fieldName);
		}
	}
}
