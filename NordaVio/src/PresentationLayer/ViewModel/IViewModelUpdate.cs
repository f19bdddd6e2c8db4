/*
 * Declares the update view model: the UpdateModel it binds to and the call that starts the
 * database update.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Windows;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using CaltaVia;
using CaltaVia.Migrations;
using NordaVio.BusinessLayer.BusinessLogic;
using DevExpress.Xpf.Core;
using NordaVio.PresentationLayer.Model;

namespace NordaVio.PresentationLayer.ViewModel
{
	/// <summary>
	///  ClassName: IViewModelUpdate
	///  Description: 
	/// </summary>
	public interface IViewModelUpdate
	{
		UpdateModel Model { get; set; }
		void UpdateDb();
	}
}
