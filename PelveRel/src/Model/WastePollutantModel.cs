/*
 * Holds one waste entry of a document and checks that its waste type, hazard class and annual norm
 * are filled in. Setting OrgPolId on a new record that has no class yet fetches the class through
 * the business layer and writes it to _WSType directly. The public WSType setter only takes a new
 * class when PolCode ends in '0'. IsValid reports each missing field as a critical error.
 */
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model
{
	/// <summary>
	/// Модель для документа либо для документов.
	/// </summary>
	public class WastePollutantModel : ModelBase
	{
		#region public properties

		/// <summary>
		/// Идентификатор записи. 
		/// </summary>
		[StopNotify]
		[Cancel]
		public string WastePollutantId { get; set; }

		/// <summary>
		/// Идентификатор документа.
		/// </summary>
		[StopNotify]
		[Cancel]
		public string DocId { get; set; }

		/// <summary>
		/// Идентификатор объекта документа.
		/// </summary>
		[StopNotify]
		[Cancel]
		public string DocObjId { get; set; }

		/// <summary>
		/// Номер записи в таблице Организации.
		/// </summary>
		[StopNotify]
		[Cancel]
		public short LineNum { get; set; }

		string _OrgPolId { get; set; }

		[Cancel]
		[StopNotify]
		public string OrgPolId
		{
			get
			{
				return _OrgPolId;
			}

			set
			{
				// Setting the same value again skips the lookup below.
				if (value != _OrgPolId)
				{
					_OrgPolId = value;
					// The lookup runs only for an unsaved record (empty WastePollutantId) with no
					// class yet, and it writes through _WSType, so the PolCode rule in the WSType
					// setter does not apply.
					if (string.IsNullOrEmpty(WastePollutantId) && !WSType.HasValue)
						_WSType = TheBusinessLayer.OrganizationLogic.GetOrgWastePollutantWSType(_OrgPolId);
				}
			}
		}
		

		/// <summary>
		/// Годовой норматив образования отхода.
		/// </summary>
		[StopNotify]
		[Cancel]
		public decimal? WsNormY { get; set; }

		/// <summary>
		/// Классификационный код отхода.
		/// </summary>
		[Cancel]
		[StopNotify]
		public string WasteId { get; set; }

		/// <summary>
		/// Код вида отхода.
		/// </summary>
		[StopNotify]
		[Cancel]
		public string PolCode { get; set; }

		/// <summary>
		/// Наименование вида отхода.
		/// </summary>
		[StopNotify]
		[Cancel]
		public string PolName { get; set; }

        private byte? _wsTypeValue;
        public byte? _WSType
        {
			get { return _wsTypeValue; }

			set 
			{
				if (_wsTypeValue != value)
				{
					_wsTypeValue = value;
				    // Notification is raised under the name "_WSType", not "WSType", and only when
				    // the value really changes.
				    RaisePropertyChanged("_WSType");
				}
            }
        }

		/// <summary>
		/// Класс опасности отхода.
		/// </summary>
		[StopNotify]
		[Cancel]
		public byte? WSType
		{
			get { return _WSType; }

			set 
			{
				// Nulls compare as -1, so setting null over null counts as no change. For example,
				// with PolCode "1234560" and class 3, a value of 4 is accepted, while with
				// "1234561" any value is ignored without an error.
				if (((int?)_WSType ?? -1) != ((int?)value ?? -1) && (!string.IsNullOrEmpty(PolCode) && PolCode.Last() == '0'))
					_WSType = value;
            }
		}
		#endregion



		#region public methods

		public override bool IsValid(ErrorInfo info = null, string propertyName = null)
		{
			bool result = true;

			// Each message is offered under the empty name and under the field name, and
			// IsNeedToWriteInfo decides whether it is added. Every check still clears result.
			if (propertyName == null)
				propertyName = string.Empty;

			if (string.IsNullOrEmpty(OrgPolId))
			{
				result = false;
				if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OrgPolId" }, propertyName))
				{
					ErrorInfoBuilder.AddInfo(info, new ErrorInfo {ErrorType = ErrorType.Critical, ErrorText = "Наименование вида отхода - обязательное поле."}, null);
				}
			}

			if (!WSType.HasValue)
			{
				result = false;
				if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "WSType" }, propertyName))
				{
					ErrorInfoBuilder.AddInfo(info, new ErrorInfo {ErrorType = ErrorType.Critical, ErrorText = "Класс опасности отхода - обязательное поле."}, null);
				}
			}

			if (!WsNormY.HasValue)
			{
				result = false;
				if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "WsNormY" }, propertyName))
				{
					ErrorInfoBuilder.AddInfo(info, new ErrorInfo {ErrorType = ErrorType.Critical, ErrorText = "Годовой норматив образования отхода - обязательное поле."}, null);
				}
			}

			return result;
		}

		/// <summary>
		/// The edit hooks override the base ones without calling them and do nothing.
		/// </summary>
		public override void BeginEdit()
		{
			
		}

		public override void CancelEdit()
		{
			
		}

		public override void EndEdit()
		{
			
		}
		
		#endregion
	}
}
