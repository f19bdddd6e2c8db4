/*
 * Drives a dialog that creates a new calculation or report from an existing source document chosen
 * in the model. The command validates the model, and for nonzero type codes first builds a report
 * from the source and stops if a matching one already exists. It then dispatches on the type code
 * to the matching business-layer creation call and stores the returned id in Id. When Id is
 * non-empty it shows a summary and closes the window passed as the command parameter with a
 * positive dialog result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using PelveRel.Model;
using CaltaVia;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using PelveRel.Model.Shared;
using System.Diagnostics;

namespace PelveRel.ViewModel.CalcPaymentFunctions
{
	public class ViewModelCalcPaymentCreationFromExist : ViewModelBase
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CalcPaymentCreationFromExistModel _Model;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _Id;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ICommand _CreateCalcPaymentFromExist;

		public CalcPaymentCreationFromExistModel Model
		{
			get
			{
				return _Model;
			}

			set
			{
				if (_Model != value)
				{
					_Model = value;
					RaisePropertyChanged("Model");
				}
			}
		}

		public string Id
		{
			get
			{
				return _Id;
			}

			set
			{
				if (_Id != value)
				{
					_Id = value;
					RaisePropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// True only when Type is 0; Title and DescrTitle switch their wording on the same test, so
		/// all three need Model to be set.
		/// </summary>
		public bool IsCP
		{
			get
			{
				return Model.Type == 0;
			}
		}

		public string Title
		{
			get
			{
				return Model.Type == 0 ? "Создать расчет" : "Создать отчет";
			}
		}

		public string DescrTitle
		{
			get
			{
				return Model.Type == 0 ? "Описание выбранного расчета" : "Описание выбранного отчета";
			}
		}

		public ViewModelCalcPaymentCreationFromExist(CalcPaymentCreationFromExistModel model)
		{
			Model = model;
			CreateCalcPaymentFromExist = new RelayCommand(createCalcPaymentFromExist);
		}

		/// <summary>
		/// Chains to the main constructor with a new empty model, so the command is wired either
		/// way.
		/// </summary>
		public ViewModelCalcPaymentCreationFromExist()
			: this(new CalcPaymentCreationFromExistModel())
		{
		}

		public ICommand CreateCalcPaymentFromExist
		{
			get
			{
				return _CreateCalcPaymentFromExist;
			}

			protected set
			{
				if (_CreateCalcPaymentFromExist != value)
				{
					_CreateCalcPaymentFromExist = value;
					RaisePropertyChanged("CreateCalcPaymentFromExist");
				}
			}
		}

		/// <summary>
		/// Expects the dialog window as the parameter: the cursor, the dialog result and the close
		/// all go through it.
		/// </summary>
		private void createCalcPaymentFromExist(object param)
		{
			if (!Model.IsValid())
			{
				DXMessageBox.Show(Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			(param as Window).Cursor = Cursors.Wait;
			try
			{
				string newDocId = string.Empty;
				string info = string.Empty;

				if (Model.Type > 0)
				{
					// Projection that GetRpt uses to copy the source's identifying fields into a
					// report model, with the target year taken from Model.Year (0 when null)
					// instead of the source's year, so the duplicate check looks for a report in
					// the new year.
					var r = new Func<BaseRptEntity, PelveRel.Model.RptWaste.Rpt2TPModel>(a =>
					{
						PelveRel.Model.RptWaste.Rpt2TPModel model = new PelveRel.Model.RptWaste.Rpt2TPModel();
						model.Type = a.Type;
						model._DocYear = Model.Year ?? default(short);
						model.OrganizationId = a.OrganizationId;
						model.CObjectId = a.CObjectId;
						model.OkatoId = a.OkatoId;
						model.RptOkatoId = a.RptOkatoId;
						model.RpnId = a.RPNId;
						return model;
					});

					var nr = ApplicationFacade.TheBusinessLayer.RptBaseLogic.GetRpt<PelveRel.Model.RptWaste.Rpt2TPModel>(Model.SrcId, r);
					// A non-empty result means a matching report exists; returning here skips any
					// creation, and the finally block still restores the cursor.
					if (!string.IsNullOrEmpty(ApplicationFacade.TheBusinessLayer.RptBaseLogic.IsSameRptExists(nr)))
					{
						DXMessageBox.Show("Такой отчет уже есть!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
				}

				switch (Model.Type)
				{
					case 0:
						// Success comes back as the bool, with the new id in newDocId; on failure
						// Id keeps its previous value.
						if (ApplicationFacade.TheBusinessLayer.CalculateLogic.CreateCorrectedOrFromExistCalculatePayment(Model.SrcId, (byte)EntErrDoc.FromExist, Model.Period, Model.Year, out newDocId))
						{
							// The period's display name is found by matching each ListRptPeriod
							// entry's Code to Model.Period.
							info = "Расчет создан:\n" + CommonHelper.Concat(" ", Model.OrgName, Model.Year.ToString() + " г. ", Model.ListRptPeriod.Where(period => period.Code == Model.Period).FirstOrDefault().Name, Model.CalcNumbCorRpt, Model.RpnName) + ".";
							Id = newDocId;
						}
						break;
					case 3:
						Id = ApplicationFacade.TheBusinessLayer.Rpt2TPLogic.CreateFromExist(Model.SrcId, (short)Model.Year);
						info = "Отчет 2-ТП (отходы) создан:\n" + Model.OrgName + " " + Model.Year.ToString() + " г. " + Model.RpnName + ".";
						break;
					case 4:
						Id = ApplicationFacade.TheBusinessLayer.RptMSPLogic.CreateFromExist(Model.SrcId, (short)Model.Year);
						info = "Отчет МСП создан:\n" + Model.OrgName + " " + Model.Year.ToString() + " г. " + Model.RpnName + ".";
						break;
					case 25:
						Id = ApplicationFacade.TheBusinessLayer.Rpt2TPRecultLogic.CreateFromExist(Model.SrcId, (short)Model.Year);
						info = "Отчет 2-ТП (рекультивация) создан:\n" + Model.OrgName + " " + Model.Year.ToString() + " г. " + Model.RpnName + ".";
						break;
				}
				// A type code that no case handles leaves Id unchanged, so no summary is shown.
				if (!string.IsNullOrEmpty(Id))
				{
					DXMessageBox.Show(info, "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
					(param as Window).DialogResult = true;
					(param as Window).Close();
				}
			}
			catch (Exception ex)
			{
				// Failures from the business layer are shown here and leave the window open for
				// another attempt.
				DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				(param as Window).Cursor = Cursors.Arrow;
			}
		}
	}
}
