// Plain stand-in for Microsoft Excel's interop (Microsoft.Office.Interop.Excel): Excel is a host
// program and there is no COM here. Only the members that src/MsOffice calls; the cells are kept in
// memory, and SaveAs writes them to the named file, one row a line, cells separated by tabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat
    {
        xlWorkbookNormal = -4143
    }

    public enum XlSaveAsAccessMode
    {
        xlExclusive = 3
    }

    public class Application
    {
        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
            Workbooks.Close();
        }
    }

    public class Workbooks
    {
        private readonly List<Workbook> open = new List<Workbook>();

        public Workbook Add(object Template)
        {
            Workbook workbook = new Workbook(open);
            open.Add(workbook);
            return workbook;
        }

        public void Close()
        {
            open.Clear();
        }
    }

    public class Workbook
    {
        private readonly List<Workbook> openWorkbooks;

        internal Workbook(List<Workbook> openWorkbooks)
        {
            this.openWorkbooks = openWorkbooks;
        }

        public object ActiveSheet { get; } = new Worksheet { Name = "Sheet1" };

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            File.WriteAllLines((string)Filename, ((Worksheet)ActiveSheet).Cells.Rows());
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            openWorkbooks.Remove(this);
        }
    }

    public class Worksheet
    {
        public string Name { get; set; }
        public Range Cells { get; } = new Range();
    }

    public class Font
    {
        public bool Bold { get; set; }
    }

    /// <summary>
    /// A sheet's Cells, or one cell of them. As in the real interop, the [row, column] indexer is dynamic:
    /// assigning to it stores a value, reading it gives the cell.
    /// </summary>
    public class Range
    {
        private readonly Dictionary<Tuple<int, int>, Range> cells = new Dictionary<Tuple<int, int>, Range>();

        public object Value { get; set; }
        public Font Font { get; } = new Font();

        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get
            {
                Tuple<int, int> key = Tuple.Create(Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex));
                Range cell;
                if (!cells.TryGetValue(key, out cell))
                {
                    cell = new Range();
                    cells[key] = cell;
                }
                return cell;
            }
            set
            {
                ((Range)this[RowIndex, ColumnIndex]).Value = value;
            }
        }

        internal IEnumerable<string> Rows()
        {
            int lastRow = cells.Keys.Select(k => k.Item1).DefaultIfEmpty(0).Max();
            for (int row = 1; row <= lastRow; row++)
            {
                int lastColumn = cells.Keys.Where(k => k.Item1 == row).Select(k => k.Item2).DefaultIfEmpty(0).Max();
                yield return string.Join("\t", Enumerable.Range(1, lastColumn).Select(column => Convert.ToString(((Range)this[row, column]).Value)));
            }
        }
    }
}
