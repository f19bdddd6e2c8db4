/*
 * Plain data holder that pairs a document's type and number with its date.
 */
using System;

namespace BelneVia.Model
{
    public class Doc
    {
        public  string Type { get; set; }
        public  string Number { get; set; }
        public  DateTime Date { get; set; }
    }
}
