/*
 * Tests MyExcel and MyExcelSerializer against the in-memory Excel stub. A test checks either the
 * tab-separated file that the stub's SaveAs writes, or the open sheet itself. That sheet is read
 * by reflection from the private field myExcelWorkSheet of the object under test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GalveVel.MsOffice;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace GalveVel.Tests
{
    public class ExcelTests
    {
        // The open sheet, as Excel's window would show it.
        static Worksheet OpenSheet(object owner) =>
            (Worksheet)owner.GetType().GetField("myExcelWorkSheet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// The indexer is dynamic, so the cast is needed; reading a cell the code never wrote gives
        /// an empty cell with a null Value rather than an error.
        /// </summary>
        static Range Cell(Worksheet sheet, int row, int column) => (Range)sheet.Cells[row, column];

        [Fact]
        public void Constructor_SavesHeaderAndDataRows()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            // The first index picks the column, so data[1,0] = "30" lands under "Age" in the first
            // data row and data[0,1] = "Bob" starts the second one.
            string[,] data = { { "Ann", "Bob" }, { "30", "40" } }; // [column, row]

            new MyExcel("People", new[] { "Name", "Age" }, data, path, false);

            // The header row comes first, then one line per data row, with the cells joined by
            // tabs.
            Assert.Equal(new[] { "Name\tAge", "Ann\t30", "Bob\t40" }, File.ReadAllLines(path));
        }

        [Fact]
        public void OpenSheet_AddLineAddCellNewLine_PlaceCellsAndMakeLineBold()
        {
            MyExcel excel = new MyExcel(true);

            excel.AddLine(new[] { "a", "b" });
            excel.AddLine(new[] { "c" });
            excel.NewLine();
            excel.AddCell("d");
            excel.AddCell("e");
            // The assertions only check that cell (1,2) turns bold and that cell (2,1) stays
            // plain.
            excel.MakeLineBold(1, 2);

            Worksheet sheet = OpenSheet(excel);
            // Each AddLine fills its own row from column 1. The cells added after NewLine sit side
            // by side on row 3.
            Assert.Equal(new object[] { "a", "b", "c", "d", "e" },
                new[] { Cell(sheet, 1, 1).Value, Cell(sheet, 1, 2).Value, Cell(sheet, 2, 1).Value, Cell(sheet, 3, 1).Value, Cell(sheet, 3, 2).Value });
            Assert.True(Cell(sheet, 1, 2).Font.Bold);
            Assert.False(Cell(sheet, 2, 1).Font.Bold);
        }

        /// <summary>
        /// The default values give Seriliaze a fixed object: two string properties and a list of
        /// two items.
        /// </summary>
        public class Order
        {
            public string Customer { get; set; } = "Ann";
            public string City { get; set; } = "Bern";
            public List<OrderLine> Lines { get; set; } = new List<OrderLine> { new OrderLine { Item = "Pen" }, new OrderLine { Item = "Ink" } };
        }

        public class OrderLine
        {
            public string Item { get; set; }
        }

        [Fact]
        public void Seriliaze_WritesBoldNamesAboveValuesAndListBelow()
        {
            MyExcelSerializer serializer = new MyExcelSerializer();

            serializer.Seriliaze(new Order(), "unused.xls");

            Worksheet sheet = OpenSheet(serializer);
            // Traced layout: the names (row 1) sit above their values (row 2). The list's element
            // property name "Item" is on row 3, its values on rows 4–5, then "Count" at (6,2) and
            // its value "2" at (7,2).
            Assert.Equal(new object[] { "Customer", "City", "Ann", "Bern", "Item", "Pen", "Ink", "Count", "2" },
                new[] { Cell(sheet, 1, 1).Value, Cell(sheet, 1, 2).Value, Cell(sheet, 2, 1).Value, Cell(sheet, 2, 2).Value,
                    Cell(sheet, 3, 1).Value, Cell(sheet, 4, 1).Value, Cell(sheet, 5, 1).Value, Cell(sheet, 6, 2).Value, Cell(sheet, 7, 2).Value });
            Assert.True(Cell(sheet, 1, 1).Font.Bold && Cell(sheet, 3, 1).Font.Bold);
            Assert.False(Cell(sheet, 2, 1).Font.Bold);

            MyExcelSerializer listSerializer = new MyExcelSerializer();
            // A plain list writes each element down column 1, with the number 3 stored as the
            // string "3".
            listSerializer.Seriliaze(new List<object> { "Pen", 3 }, "unused.xls");
            Worksheet listSheet = OpenSheet(listSerializer);
            Assert.Equal(new object[] { "Pen", "3" }, new[] { Cell(listSheet, 1, 1).Value, Cell(listSheet, 2, 1).Value });
        }
    }
}
