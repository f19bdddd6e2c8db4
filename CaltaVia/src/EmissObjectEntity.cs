using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Источник выброса
	/// </summary>
	[Table("EMISS_OBJECT")]
	public class EmissObjectEntity : CObjectEntity
	{

		#region Properties

		/// <summary>
		/// Тип Выброса
		/// </summary>
		[Column("EO_TYPE")]
		[XmlElement("EO_TYPE")]
		public byte? EOType { get; set; }
		/// <summary>
		/// XmlSerializer calls ShouldSerializeX by name convention, so a null type omits EO_TYPE
		/// instead of writing an empty or nil element; renaming the property requires renaming this
		/// method.
		/// </summary>
		public bool ShouldSerializeEOType(){ 
			return EOType.HasValue; 
		}

		/// <summary>
		/// Высота выброса (м.)
		/// </summary>
		[Column("EO_HEIGHT")]
		[XmlElement("EO_HEIGHT")]
		public decimal? Height { get; set; }
		public bool ShouldSerializeHeight(){ 
			return Height.HasValue; 
		}

		/// <summary>
		/// Диаметр (мм.)
		/// </summary>
		[Column("EO_DIAMETER")]
		[XmlElement("EO_DIAMETER")]
		public int? Diameter { get; set; }
		public bool ShouldSerializeDiameter(){ 
			return Diameter.HasValue; 
		}

		/// <summary>
		/// Длина (мм.)
		/// </summary>
		[Column("EO_LENGTH")]
		[XmlElement("EO_LENGTH")]
		public int? Length { get; set; }
		public bool ShouldSerializeLength(){ 
			return Length.HasValue; 
		}

		/// <summary>
		/// Ширина (мм.)
		/// </summary>
		[Column("EO_WIDTH")]
		[XmlElement("EO_WIDTH")]
		public int? Width { get; set; }
		public bool ShouldSerializeWidth(){ 
			return Width.HasValue; 
		}

		/// <summary>
		/// Средн.темп. отходящих газов в устье (град. С.)
		/// </summary>
		[Column("EO_TEMP_GVS")]
		[XmlElement("EO_TEMP_GVS")]
		public decimal? TempGVS { get; set; }
		/// <summary>
		/// Omitted values read back as null on deserialization, so a missing element and a null
		/// column mean the same thing.
		/// </summary>
		public bool ShouldSerializeTempGVS(){ 
			return TempGVS.HasValue; 
		}

		/// <summary>
		/// Скорость выхода дымовых газов из устья источника выбросов (м/с.)
		/// </summary>
		[Column("EO_SPEED_GVS")]
		[XmlElement("EO_SPEED_GVS")]
		public decimal? SpeedGVS { get; set; }
		public bool ShouldSerializeSpeedGVS(){ 
			return SpeedGVS.HasValue; 
		}

		/// <summary>
		/// Объем отходящих газов (куб.м/сек.)
		/// </summary>
		[Column("EO_VOLUME_GVS")]
		[XmlElement("EO_VOLUME_GVS")]
		public decimal? VolumeGVS { get; set; }
		public bool ShouldSerializeVolumeGVS(){ 
			return VolumeGVS.HasValue; 
		}

		/// <summary>
		/// Процент очистки ПНГ
		/// </summary>
		[Column("EO_PERC_PNG")]
		[XmlElement("EO_PERC_PNG")]
		public decimal? PercPng { get; set; }
		public bool ShouldSerializePercPng(){ 
			return PercPng.HasValue; 
		}

		/// <summary>
		/// Содержание CO2
		/// </summary>
		[Column("EO_MOG_CO2")]
		[XmlElement("EO_MOG_CO2")]
		public decimal? MogCO2 { get; set; }
		public bool ShouldSerializeMogCO2(){ 
			return MogCO2.HasValue; 
		}
		 
		/// <summary>
		/// The mapped collection is hidden from XML because XmlSerializer cannot set an ICollection
		/// interface property; the List copy below carries it instead.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<ORegEmissFactEntity> ORegEmissFacts { get; set; }
		/// <summary>
		/// The getter returns a fresh list each time, so adding to it never changes ORegEmissFacts;
		/// null stays null, so no element is written when the collection is not loaded.
		/// </summary>
		[NotMapped]
		[XmlElement("OREG_EMISS_FACT")]
		public virtual List<ORegEmissFactEntity> ORegEmissFactsXml
		{
			get
			{
				if (ORegEmissFacts != null)
				{
					return ORegEmissFacts.ToList();
				}
				return null;
			}
			// Deserializing a document that contains OREG_EMISS_FACT elements reaches this setter
			// and throws, so this class only supports writing reports, not reading them back.
			set
			{
				// Метод добавлен, т.к. свойство ORegEmissFactsXml является List, а не ICollection 
				// поэтому без этого метода будет падать исключение при вызове десериализации
				// "Свойство ORegEmissFactsXml не имеет сеттера"
				throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
			}
		}

		#endregion

	}
}
