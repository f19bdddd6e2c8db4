using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Представление данных таблицы EMISS_POLLUTANT
	/// </summary>
	[Table("EMISS_POLLUTANT")]
	[XmlRoot("EMISS_POLLUTANT")]
	public class EmissPollutantEntity
	{
			
		#region Public\protected properties

		/// <summary>
		/// Первичный ключ (GUID)
		/// </summary>
		[Key]
		[Column("EP_ID")]
		[StringLength(32)]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// LineNum is required in the table but never written to XML, so a report cannot supply or
		/// keep row order through LINE_NUM.
		/// </summary>
		[XmlIgnore]
		[Column("LINE_NUM")]
		[Required]
		public short LineNum { get; set; }

		/// <summary>
		/// Код загрязняющего вещества
		/// </summary>
		[NotMapped]
		public int? KDZV 
		{ 
			// OrgPollutant must be loaded or lazily loadable before serialization; if it is null
			// this getter throws NullReferenceException rather than returning null.
			get 
			{
				// A pollutant without an AeroPollution link yields null, and ShouldSerializeKDZV
				// then leaves KDZV out of the XML.
				if (OrgPollutant.AeroPollution != null)
                {
                   return OrgPollutant.AeroPollution.CodeSpb;
                }
               return null;
            }
           // The throwing setter exists only so XmlSerializer accepts the property; deserializing
           // XML that contains KDZV will throw here.
           set
            {
                // Метод добавлен, т.к. свойство KDZV использует только геттер,
                // поэтому без этого метода будет падать исключение при вызове десериализации
                // "Свойство KDZV не имеет сеттера"
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
		}
        public bool ShouldSerializeKDZV()
        {
            return KDZV.HasValue;
        }

		/// <summary>
		/// Наименование загрязняющего вещества
		/// </summary>
		[NotMapped]
		public string KZW_REFNAME
        {
			// No ShouldSerialize method exists here, so KZW_REFNAME is always written, and it also
			// needs OrgPollutant to be non-null.
			get 
			{
               return OrgPollutant.NoneFKKOName;
			}
            set
            {
                // Метод добавлен, т.к. свойство KZW_REFNAME использует только геттер,
                // поэтому без этого метода будет падать исключение при вызове десериализации
                // "Свойство KZW_REFNAME не имеет сеттера"
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
		}

		/// <summary>
		/// Тип загрязняющего вещества
		/// </summary>
		[NotMapped]
		public byte? WTYPE
        {
			// Like the other derived values, this reads through OrgPollutant and throws if that
			// navigation is null.
			get 
			{
				return OrgPollutant.WType;
			}
			set
			{
                // Метод добавлен, т.к. свойство WTYPE использует только геттер,
                // поэтому без этого метода будет падать исключение при вызове десериализации
                // "Свойство WTYPE не имеет сеттера"
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
			}
		}
         public bool ShouldSerializeWTYPE()
        {
            return WTYPE.HasValue;
        }


		/// <summary>
		/// ПДВ валовый [т/год]
		/// </summary>
		[XmlElement("PDVGS")]
		[Column("EPDV_GS")]
		public decimal? EPDV_GS { get; set; }
         /// <summary>
         /// Each limit is written only when it has a value, so zero is written but null is omitted.
         /// </summary>
         public bool ShouldSerializeEPDV_GS()
        {
            return EPDV_GS.HasValue;
        }

		/// <summary>
		/// ПДВ [т/год]
		/// </summary>
		[XmlElement("PDV")]
		[Column("EPDV_TY")]
		public decimal? EPDV_TY { get; set; }
         public bool ShouldSerializeEPDV_TY()
        {
            return EPDV_TY.HasValue;
        }

		/// <summary>
		/// Временно согласованный выброс валовый [т/год]
		/// </summary>
		[XmlElement("VSVGS")]
		[Column("EVSV_GS")]
		public decimal? EVSV_GS { get; set; }
         public bool ShouldSerializeEVSV_GS()
        {
            return EVSV_GS.HasValue;
        }

		/// <summary>
		/// Временные выбросы [т/год]
		/// </summary>
		[XmlElement("VSV")]
		[Column("EVSV_TY")]
		public decimal? EVSV_TY { get; set; }
         public bool ShouldSerializeEVSV_TY()
        {
            return EVSV_TY.HasValue;
        }

		/// <summary>
		/// Величина временного выброса по варианту 1, [т/год]
		/// </summary>
		[XmlElement("VSV1")]
		[Column("EVSV1")]
		public decimal? EVSV1 { get; set; }
         public bool ShouldSerializeEVSV1()
        {
            return EVSV1.HasValue;
        }

		/// <summary>
		/// Величина временного выброса по варианту 2, [т/год]
		/// </summary>
		[XmlElement("VSV2")]
		[Column("EVSV2")]
		public decimal? EVSV2 { get; set; }
         public bool ShouldSerializeEVSV2()
        {
            return EVSV2.HasValue;
        }

		/// <summary>
		/// Величина временного выброса по варианту 3, [т/год]
		/// </summary>
		[XmlElement("VSV3")]
		[Column("EVSV3")]
		public decimal? EVSV3 { get; set; }
         public bool ShouldSerializeEVSV3()
        {
            return EVSV3.HasValue;
        }

		/// <summary>
		/// Величина временного выброса по варианту 4, [т/год]
		/// </summary>
		[XmlElement("VSV4")]
		[Column("EVSV4")]
		public decimal? EVSV4 { get; set; }
         public bool ShouldSerializeEVSV4()
        {
            return EVSV4.HasValue;
        }

		/// <summary>
		/// Ссылка на ORG_POLLUTANT
		/// </summary>
		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }
		/// <summary>
		/// Ссылка на ORG_POLLUTANT
		/// </summary>
		[ForeignKey("OrgPollutantId")]
		[XmlIgnore]
		public virtual OrgPollutantEntity OrgPollutant { get; set; }

		/// <summary>
		/// Ссылка на DOC.
		/// </summary>
		[StringLength(32)]
		[XmlIgnore]
		public string DocId { get; set; }
		/// <summary>
		/// DocId and DocObjId are optional, so either navigation may be null and nothing here may
		/// assume a document.
		/// </summary>
		[ForeignKey("DocId")]
		[XmlIgnore]
		public virtual DocEntity Doc { get; set; }
		/// <summary>
		/// Ссылка на DOC_OBJ.
		/// </summary>
		[StringLength(32)]
		[XmlIgnore]
		public string DocObjId { get; set; }
		[ForeignKey("DocObjId")]
		[XmlIgnore]
		public virtual DocObjEntity DocObj { get; set; }

		/// <summary>
		/// The year rows are exported through EmissPDVYearsXML as repeated PDV_YEAR elements; the
		/// entity collection itself is never serialized.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<EmissPDVYearEntity> EmissPDVYears { get; set; }
		[NotMapped]
		[XmlElement("PDV_YEAR")]
		public virtual List<EmissPDVYearEntity> EmissPDVYearsXML
		{
			// The copy is taken at serialization time, so with lazy loading this triggers a
			// database query for the year rows.
			get
			{
				if (EmissPDVYears != null)
				{
					return EmissPDVYears.ToList();
				}
				return null;
			}
			// Reading XML that holds PDV_YEAR elements throws here, so incoming year data has to
			// be imported some other way.
			set
			{
				// Метод добавлен, т.к. свойство EmissPDVYearsXML является List, а не ICollection 
				// поэтому без этого метода будет падать исключение при вызове десериализации
				// "Свойство EmissPDVYearsXML не имеет сеттера"
				throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
			}
		}

		#endregion
	}
}
