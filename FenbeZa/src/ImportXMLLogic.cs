/*
 * Imports a single ORO_DATA block from an XML packet and copies some of its registration fields
 * onto a waste-object record. LoadWasteObj must run first, because it fills the WasteObj field
 * that the other two methods read. CheckWasteObj compares the packet's organization INN and object
 * name with the database and the record. ImportWasteObj then copies the GRORO fields without
 * saving anything itself.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using System.Data.Entity.Migrations;
using System.Data.Entity;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa. BusinessLayer. BusinessLogic. BusinessWorkflow
{
  /// <summary>
  /// ORO data import
  /// </summary>
    public class ImportXMLLogic : IImportXMLLogic
    {
        protected OroData WasteObj;
        /// <summary>
        /// Load XML
        /// </summary>
        /// <param name="fileName">file</param>
        public void  LoadWasteObj(string fileName)
        {
           XmlDocument srcXMLDoc = new XmlDocument();
           // With a null resolver, external resources such as DTDs that the file references are
           // not fetched while loading.
           srcXMLDoc.XmlResolver = null;
           XmlDocument destXMLDoc = new XmlDocument();
           srcXMLDoc.Load(fileName);	   
           MemoryStream memStream = new MemoryStream();
           // The path DATA_PACKET_NI, WASTE_OBJECT, ORO_DATA must exist in full; if a node is
           // missing, SelectSingleNode gives null and the next call throws. The subtree is
           // deep-copied to be the new document's root.
           destXMLDoc.AppendChild(destXMLDoc.ImportNode(srcXMLDoc.SelectSingleNode("DATA_PACKET_NI").SelectSingleNode("WASTE_OBJECT").SelectSingleNode("ORO_DATA"), true));
           destXMLDoc.Save(memStream);//сохранили в поток
           // Rewinds the stream so the deserializer reads from the start of the saved document.
           memStream.Position = 0;
           XmlSerializer xmlSer = new XmlSerializer(typeof(OroData));
           WasteObj = (OroData)xmlSer.Deserialize(memStream);
         }
        /// <summary>
        /// Check WasteObj
        /// </summary>
        /// <param name="objWasteData">objWasteData</param>
        /// <param name="orgId">org</param>
        /// <returns>true if match</returns>
        public bool  CheckWasteObj(IWasteObjectData objWasteData, string orgId)
        {
            using (MainContext ctx = new MainContext())
            {
              // Single throws unless exactly one organization has this id.
              var orgINN = (from t in ctx.Organizations where t.Id == orgId select t.Inn).Single();
              // Both checks must pass: equal INN and an exactly equal object name.
              return ((WasteObj.Org.Inn == orgINN) && (WasteObj.ORO_NAME == objWasteData.OROName));      
            }
        }
        
        /// <summary>
        /// Import XML
        /// </summary>
        /// <param name="objWasteData"></param>
        public void  ImportWasteObj(FenbeZa.BusinessLayer.ApplicationFacade.IWasteObjectData objWasteData)
        {
            objWasteData.GRORONum = WasteObj.GRORO_NUM;
            objWasteData.GROROOrderNum = WasteObj.GRORO_ORDER_NUM;
            objWasteData.GRORODocNum = WasteObj.GRORO_DOC_NUM;
            // A missing date stays null. A present date is parsed with the current culture and
            // throws if it cannot be read.
            objWasteData.GRORODocDate = WasteObj.GRORO_DOC_DATE != null ? (DateTime?)DateTime.Parse(WasteObj.GRORO_DOC_DATE) : null;
         }
    }
}
