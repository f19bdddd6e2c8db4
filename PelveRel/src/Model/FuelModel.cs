using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.Shared;

namespace PelveRel.Model
{
	/// <summary>
	/// Модель для справочника "Топливо".
	/// </summary>
	public class FuelModel
	{
		#region public properties

		/// <summary>
		/// Основная модель для отображения в гриде-справочнике.
		/// </summary>
		static IEnumerable<RowModelBase> _Data { get; set; }

		/// <summary>
		/// The fuel list is cached on first read as an enumerable of the projection. Whether it is
		/// re-run on each enumeration depends on what GetAllFuel returns.
		/// </summary>
		public static IEnumerable<RowModelBase> Data
		{
			get
			{
				if (_Data == null)
					_Data = TheBusinessLayer.GeneralLogic.GetAllFuel(t => t.Select(a => new RowModelBase { Id = a.Id, Name = a.Name, Code = a.Code }));

				return _Data;
			}
		}

		#endregion
	}
}
