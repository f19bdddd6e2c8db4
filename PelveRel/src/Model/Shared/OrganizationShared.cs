/*
 * Loads organizations through ApplicationFacade.TheBusinessLayer.OrganizationLogic and projects
 * each entity into an OrganizationRowModel. GetData fills Data as a flat list sorted by short
 * name. GetDataTree fills the same list with parent links and a composed Note, sorted by that
 * note. GetOrganization returns one organization with the full set of fields. GetNoteTree composes
 * the note for a single id into the Note property. DataForUI reads Data, so GetData or GetDataTree
 * must run first.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;


namespace PelveRel.Model.Shared
{
	public class OrganizationShared
	{
		public List<OrganizationRowModel> Data { get; set; }

		public ObservableCollection<OrganizationRowModel> DataForUI
		{
			get
			{
				// Each read builds a new collection from Data. Edits to it do not reach Data, and
				// later changes to Data need a fresh read.
				return new ObservableCollection<OrganizationRowModel>(Data);
			}
		}
		public string SelectedId { get; set; }
		public string SelectedName { get; set; }
		public string Note { get; set; }

		/// <summary>
		/// Простое перечисление организаций без учета филиалов и подразделений
		/// </summary>
		public void GetData()
		{
			// The existing list instance is kept and cleared, so repeated calls do not accumulate
			// duplicate rows. GetDataTree instead replaces Data with a new list.
			if (Data == null)
				Data = new List<OrganizationRowModel>();
			Data.Clear();
			// Only Id, Sname, Inn and Kpp are filled here. Sorting by Sname happens after the
			// projection is returned.
			Data.AddRange(ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetOrganizations(t => t.Select(a => new OrganizationRowModel
			{
				Id = a.Id,
				Sname = a.Sname,
				Inn = a.Inn,
                Kpp = a.Kpp,
			})).OrderBy(t => t.Sname));
		}
		public OrganizationRowModel GetOrganization(string orgId)
		{
			// Unlike the list loaders, this fills the full field set, including the composed
			// addresses and the OKATO name.
			return ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetOrganization(orgId, a => new OrganizationRowModel
			{
				Id = a.Id,
				Sname = a.Sname,
				Fname = a.Fname,
				Inn = a.Inn,
				Kpp = a.Kpp,
				FIndivid = a.Findivid,
				SepDivision = a.SepDivision,
				OkatoJurId = a.OkatoJurId,
				OkatoPhisId = a.OkatoPhisId,
				AddressJur = CommonHelper.Concat(", ", a.AddjIndex, a.AddrJur, a.AddjStreet),
				OkatoName = (a.OkatoPhis ?? a.OkatoJur).Name,

                //Новые поля.
				Phone = a.Phone,
				Fax = a.Fax,
				Email = a.Email,
				Ogrn = a.Ogrn,
				Okpo = a.Okpo,
				Chief = a.Chief,
				AddressPhis = CommonHelper.Concat(", ", a.AddfIndex, a.AddrFact, a.AddfStreet),
			});
		}

		/// <summary>
		/// Простое перечисление организаций с учетом филиалов
		/// </summary>
		public void GetDataTree()
		{

			Data = ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetOrganizations(t => t.Select(a => new OrganizationRowModel
			{
				Id = a.Id,
				Sname = a.Sname,
				Inn = a.Inn,
				Kpp = a.Kpp,
                ParentId = a.ParentId,
				MergeCpm = a.MergeCpm,
			}));

			// Every row gets its note before sorting, because the sort below orders rows by that
			// note.
			Data.ForEach(o => o.Note = CreateNoteForTree(o.Inn, o.Kpp, o.Sname));
			// The note starts with Sname, so rows sort by name first. Rows with the same name are
			// then ordered by their INN and KPP suffixes.
			Data = Data.OrderBy(o => o.Note).ToList();
		}

		/// <summary>
		/// Формирование примечания для редактора для древовидного отображения организаций.
		/// </summary>
		public void GetNoteTree(string id)
		{
			OrganizationRowModel model = ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetOrganization(id, a => new OrganizationRowModel
			{
				Id = a.Id,
				Sname = a.Sname,
				Inn = a.Inn,
				Kpp = a.Kpp,
			});
			
			// The result goes to the Note property rather than to any row in Data.
			Note = CreateNoteForTree(model.Inn, model.Kpp, model.Sname);
		}

        /// <summary>
        /// создание примечания для редактора для древовидного отображения организаций и филиалов.
        /// </summary>
        /// <param name="inn">инн организации или филиала</param>
        /// <param name="kpp">кпп организации или филиала</param>
        /// <param name="sname">краткое название организации или филиала (компонента)</param>
        private string CreateNoteForTree(string inn, string kpp, string sname)
        {
            // Empty or null INN and KPP are skipped. For example, sname "Alpha", inn "123" and an
            // empty kpp give "Alpha - ИНН 123".
            var note = sname;
            if (!string.IsNullOrEmpty(inn))
                note += " - ИНН " + inn;

            if (!string.IsNullOrEmpty(kpp))
                note += " - КПП " + kpp;

            return note;
        }
	}

	/// <summary>
	/// Each loader fills a different subset of these properties. Properties that a loader does not
	/// set keep their defaults: null for strings and false for the flags.
	/// </summary>
	public class OrganizationRowModel
	{
		public string Id { get; set; }
		public string Sname { get; set; }

		/// <summary>
		/// Код ИНН
		/// </summary>
		public string Inn { get; set; }

		/// <summary>
		/// КПП.
		/// </summary>
		public string Kpp { get; set; }
		public bool FIndivid { get; set; }
		public bool SepDivision { get; set; }
		public string Note { get; set; }

		public string OrganizationId { get; set; }
		public string Fname { get; set; }
		public string OkatoPhisId { get; set; }
		public string OkatoJurId { get; set; }
		public string AddressJur { get; set; }
		public string OkatoName { get; set; }

        //новые поля.
		public string Fax { get; set; }
		public string Email { get; set; }
		public string AddressPhis { get; set; }
		public string Phone { get; set; }
		public string Ogrn { get; set; }
		public string Okpo { get; set; }
		public string Chief { get; set; }

        /// <summary>
        /// Идентификатор родительской организации.
        /// </summary>
        public string ParentId { get; set; }

		/// <summary>
		/// Признак объедения кадастровых округов.
		/// </summary>
		public bool MergeCpm { get; set; }
	}
}
