/*
 * Plain data model for a titled table whose columns carry headers and whose rows hold items with
 * text values.
 */
using System;
using System.Xml.Serialization;

namespace Torvorix.Printing.GenericTable
{
    [Serializable]
    public class GenericTable
    {
        public string Name { get; set; }
        public GenericTableColumn[] Columns { get; set; }
        public GenericTableRow[] Rows { get; set; }
    }

    [Serializable]
    public class GenericTableColumn
    {
        public string Header { get; set; }

        /// <summary>
        /// XmlSerializer skips this, so it stays 0 after deserialization until code sets it; the
        /// printout sizes its columns from it.
        /// </summary>
        [XmlIgnore]
        public float ActualWidth { get; set; }
    }

    [Serializable]
    public class GenericTableItem
    {
        public string Value { get; set; }

        [XmlIgnore]
        public Type Type { get; set; }
    }

    [Serializable]
    public class GenericTableRow
    {
        public GenericTableItem[] Items { get; set; }
    }
}
