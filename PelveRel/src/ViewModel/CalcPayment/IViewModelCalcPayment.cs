using PelveRel.Model.CalcPaymentEdit;

namespace PelveRel.ViewModel.CalcPayment
{
	/// <summary>
	/// Интерфейс, описывающий загрузку данных в модель общего расчета платежей
	/// </summary>
	internal interface IViewModelCalcPayment
	{
		/// <summary>
		/// Модель данных общего расчета платежей
		/// </summary>
		CalcPaymentModel Model { get; set; }
    }
}
