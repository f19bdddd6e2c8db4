/*
 * Lazily loads subject codes as id, name and code rows into a static cache.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
	public static class SubjectCodesShared
	{
		static List<RowModelBase> _Data { get; set; }

		public static List<RowModelBase> Data
		{
			get
			{
				// A null result stays uncached, so the next read queries again.
				if (_Data == null)
					_Data = TheBusinessLayer.GeneralLogic.GetSubjectCodes(t => t.Select(a => new RowModelBase
					{
						Id = a.Id,
						Name = a.Name,
						Code = a.Code
					}));

				return _Data;
			}
		}
	}
}
