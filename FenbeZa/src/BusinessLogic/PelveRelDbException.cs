/*
 * Turns an Entity Framework update failure, raised when a still-referenced row is deleted, into a
 * readable error. The three-argument constructor walks the entries being deleted and matches the
 * database error text against known relationship names. For a match it looks up one referencing
 * record in the given context and formats that record's document with
 * CommonHelper.CreateDocNoteForTree. The note is put in front of the message, and the constructor
 * then throws the result as a plain Exception, so callers of that constructor receive a
 * System.Exception carrying the composed text.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Runtime.Serialization;

namespace FenbeZa.BusinessLayer.BusinessLogic
{
    using DalsaZo;
    using CaltaVia;

    /// <summary>
    /// The protected constructor at the bottom supplies the deserialization path that goes with the
    /// Serializable attribute.
    /// </summary>
    [Serializable]
    public class PelveRelDbException : Exception
    {
        public PelveRelDbException() { }

        public PelveRelDbException(string message) : base(message){ }

        public PelveRelDbException(string message, DbUpdateException exception, MainContext context) : base(message, exception)
        {
            // innerNote is the message two InnerException levels down, where the database
            // constraint text is looked for. If either level is missing it stays empty and no
            // lookup is made.
            string note = String.Empty, innerNote = exception.InnerException != null && exception.InnerException.InnerException != null ? exception.InnerException.InnerException.Message : String.Empty;
            string id;
            // Only Deleted entries are examined. If several entries match, each later match
            // overwrites note, so the last one found is reported.
            foreach (var entry in exception.Entries)
            {
                if (entry.State == EntityState.Deleted)
                {
                    object entity = entry.Entity;
                    string type =  entity.GetType().Name;
                    // The type is matched by a substring of the runtime class name, so any class
                    // whose name contains it also matches.
                    if (type.Contains("OrgPollutantEntity"))
                    {
                        id = (entity as OrgPollutantEntity).Id;
                        if(!String.IsNullOrEmpty(innerNote))
                            if (innerNote.Contains("WastePollutantEntity_OrgPollutant"))
                            {
                                // Fetches only one referencing row. FirstOrDefault gives null when
                                // nothing still points at the id, which leaves note unchanged.
                                var find = context.WastePollutants.FirstOrDefault(find1 => find1.OrgPollutant.Id == id);
                                if (find != null)
                                {
                                    // The pollutant row hangs either directly off a document or
                                    // off a document object. Doc is preferred and DocObj.Doc is
                                    // the fallback.
                                    var doc = find.Doc ?? find.DocObj.Doc;
                                    note = CommonHelper.CreateDocNoteForTree(doc.Date
                                        , doc.Number
                                        , doc.IcType);
                                }
                            }
                            else if (innerNote.Contains("EmissPollutantEntity_OrgPollutant"))
                            {
                                var find = context.EmissPollutants.FirstOrDefault(find1 => find1.OrgPollutant.Id == id);
                                if (find != null)
                                {
                                    var doc = find.Doc ?? find.DocObj.Doc;
                                    note = CommonHelper.CreateDocNoteForTree(doc.Date
                                        , doc.Number
                                        , doc.IcType);
                                }
                            }
                            else if (innerNote.Contains("WaterLimitEntity_OrgPollutant"))
                            {
                                var find = context.WaterLimits.FirstOrDefault(find1 => find1.OrgPollutant.Id == id);
                                if (find != null)
                                {
                                    // Water limits are reached only through DocObj.
                                    var doc = find.DocObj.Doc;
                                    note = CommonHelper.CreateDocNoteForTree(doc.Date
                                        , doc.Number
                                        , doc.IcType);
                                }
                            }
                    }
                    else if(type.Contains("OrganizationEntity"))
                    {
                        id = (entity as OrganizationEntity).Id;
                        // For organizations only the document reference is recognised. Any other
                        // constraint name leaves note empty.
                        if (!String.IsNullOrEmpty(innerNote) && innerNote.Contains("DocEntity_Organization"))
                        {
                            var find = context.Docs.FirstOrDefault(find1 => find1.Organization.Id == id);
                            if (find != null)
                            {
                                note = CommonHelper.CreateDocNoteForTree(find.Date
                                                                       , find.Number
                                                                       , find.IcType);
                            }
                        }
                    }
                }
            }
            // Without a note the original message is used unchanged.
            if (!String.IsNullOrEmpty(note))
                message = "Так как имеются ссылки: " + note + Environment.NewLine + message;
            throw new Exception(message);
        }

        /// <summary>
        /// Used by the runtime to rebuild the exception when it is deserialized.
        /// </summary>
        protected PelveRelDbException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
