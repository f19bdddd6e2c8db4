/*
 * Shared helpers for the business layer: date minimum, maximum and overlap, activity checks on
 * date ranges, digit-position tests on 11-character territorial codes, reflection-based property
 * copying, XML node renaming, waste class extraction and a database-backed flag lookup. The
 * methods do not call one another. Only UseConstLimit touches the database, opening its own
 * MainContext on each call and also reading CommonHelper.CalcConstLimit. CLMain is a mutable
 * static field shared by every caller.
 */
using DalsaZo;

namespace FenbeZa.BusinessLayer
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Text.RegularExpressions;
    using BelteVo;
    using CaltaVia;

    /// <summary>
    /// Common Business layer components and data-structures
    /// </summary>
    public static class Common
    {
        public static CLMain CLMain;

        public static string NewGuid()
        {
            // Format "N" yields 32 hex digits with no hyphens or braces.
            return System.Guid.NewGuid().ToString("N");
        }

        public static DateTime Min(DateTime first, DateTime second)
        {
            // On equal values Min returns first and Max returns second.
            if (DateTime.Compare(first, second) <= 0)
            {
                return first;
            }
            else
            {
                return second;
            }
        }

        public static DateTime Max(DateTime first, DateTime second)
        {
            if (DateTime.Compare(first, second) <= 0)
            {
                return second;
            }
            else
            {
                return first;
            }
        }

        public static bool IsPeriodsIntersect(DateTime b1, DateTime e1, DateTime b2, DateTime e2)
        {
            // Both ends are inclusive. For example, 1–5 and 5–9 intersect because b2=5 falls
            // within b1..e1. Whether each begin comes before its end is not checked.
            return ((b1 >= b2) && (b1 <= e2)) ||
                   ((b2 >= b1) && (b2 <= e1));
        }

        public static bool IsWrk(DateTime? beginDate, DateTime? endDate, DateTime? extBDate, DateTime? extEDate, DateTime? stopDate)
        {
            // A comparison with a null date is false, so a missing begin or end date skips that
            // branch. The main period counts regardless of stopDate. The extended period counts
            // only while today is strictly before stopDate, so a stopDate equal to today gives
            // false.
            if (beginDate <= DateTime.Now.Date && endDate >= DateTime.Now.Date)
            { return true; }
            if (extBDate <= DateTime.Now.Date && extEDate >= DateTime.Now.Date)
            {
                if (stopDate != null) { return DateTime.Now.Date < stopDate; }
                else { return true; }
            }
            return false;
        }

        public static bool IsSubject(string code)
        {
            // True when nine consecutive zeros appear anywhere in the code, not only at a fixed
            // position.
            var reg = new Regex("0{9}");
            return reg.IsMatch(code);
        }

        public static bool CheckOKATOCity(string Code)
        {
            // The digit groups by zero-based position are: k1 at 0–1, k2 at 2, k4 at 3–4, k3 at 5
            // and k6 at 6–7. Any non-digit in a parsed group throws FormatException, and a null
            // Code throws before that.
            if (Code.Length != 11)
            {
                return false;
            }
            int k1 = int.Parse(Code.Substring(0, 2));
            if ((k1 == 45) || (k1 == 40))
            {
                return true;
            }
            // Example: k2=2, k4=70 and k3=0 pass the first test. k3=5 with k6=10 passes the
            // switch, while k3=5 with k6=00 fails.
            int k2 = int.Parse(Code.Substring(2, 1)), k3 = int.Parse(Code.Substring(5, 1)), k4 = int.Parse(Code.Substring(3, 2)), k6 = int.Parse(Code.Substring(6, 2));
            if ((k2 != 0) && (k3 == 0))
            {
                if (((k2 == 2) && (k4 > 64) && (k4 < 100)) || ((k2 == 4) && (k4 > 0) && (k4 < 50)))
                {
                    return true;
                }
            }
            switch (k3)
            {
                case 3:
                    return true;
                case 5:
                case 6:
                    if ((k6 > 0) && (k6 < 50))
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        public static bool CheckOKATOPopPlace(string Code)
        {
            if (Code.Length != 11)
            {
                return false;
            }
            int k1 = int.Parse(Code.Substring(0, 2));
            if ((k1 == 45) || (k1 == 40))
            {
                return true;
            }
            // Same layout as CheckOKATOCity, but k2=4 passes for any k4. In the switch, k3 values
            // 3, 5, 6, 8 and 9 pass with no further test.
            int k2 = int.Parse(Code.Substring(2, 1)), k3 = int.Parse(Code.Substring(5, 1)), k4 = int.Parse(Code.Substring(3, 2));
            // The result is discarded. The parse only makes non-digits at positions 6–7 throw, as
            // they do in CheckOKATOCity.
            int.Parse(Code.Substring(6, 2));
            if ((k2 != 0) && (k3 == 0))
            {
                if (((k2 == 2) && (k4 > 64) && (k4 < 100)) || (k2 == 4))
                {
                    return true;
                }
            }
            switch (k3)
            {
                case 3:
                case 5:
                case 6:
                case 8:
                case 9:
                    return true;
            }
            return false;
        }

        public static void CopyTo(object source, object recepient)
        {
            // Shallow copy by matching property name, so references are copied as they are.
            // Skipped are properties marked NotMapped, the key and merge properties named here,
            // and any property whose type name contains ICollection. A same-named target property
            // of an incompatible type, or one without a setter, makes SetValue throw.
            foreach (System.Reflection.PropertyInfo prop in source.GetType().GetProperties())
            {
                if (prop.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.Schema.NotMappedAttribute), true).Count() == 0 &&
                    prop.Name != "Id" && prop.Name != "MergeCpmId" && prop.Name != "MergeCpm" && !prop.PropertyType.Name.Contains("ICollection"))
                {
                    System.Reflection.PropertyInfo TargetField = recepient.GetType().GetProperty(prop.Name);
                    if (TargetField != null)
                    {
                        TargetField.SetValue(recepient, prop.GetValue(source, null), null);
                    }
                }
            }
        }

        public static System.Xml.XmlNode XmlNodeRename(System.Xml.XmlNode node, string newName)
        {
            // The replacement gets no namespace URI. The node must have both a parent and an owner
            // document.
            System.Xml.XmlNode newNode = node.OwnerDocument.CreateNode(node.NodeType, newName, null);
            while (node.HasChildNodes)
                newNode.AppendChild(node.FirstChild); // the parent automatically removes the child..

            System.Xml.XmlAttributeCollection attrColl = node.Attributes;
            // This loop follows the same pattern as the children loop above: it ends only because
            // each Append takes the attribute off the old node.
            while (attrColl.Count > 0)
                newNode.Attributes.Append(attrColl[0]);

            node.ParentNode.ReplaceChild(newNode, node);
            return newNode;
        }

        public static byte GetWasteClass(string wasteCode)
        {
            // The last character is the class, so a code ending in 3 gives 3, while a trailing 0
            // maps to 5. An empty code throws from Last().
            if (!wasteCode.EndsWith("0"))
                return byte.Parse(wasteCode.Last().ToString());
            else //wasteCode.EndsWith("0")
                return 5;
        }

        public static bool UseConstLimit(string cobjectId)
        {
            using (MainContext wcontext = new MainContext())
            {
                wcontext.Configuration.AutoDetectChangesEnabled = false;
                // The check short-circuits: a false CalcConstLimit or an empty id returns false
                // before any query. Find returns null for an unknown id, which then throws on
                // OROOrder. Change tracking is switched off because the context is only read.
                return CommonHelper.CalcConstLimit && !string.IsNullOrEmpty(cobjectId) &&
                    wcontext.WasteObjects.Find(cobjectId).OROOrder != 4;
            }
        }
    }
}
