/*
 * Builds Excel worksheets through COM interop, either as an empty workbook held open or as a
 * complete table saved to a file. A cursor made of a row counter and a column counter is shared by
 * the methods: AddLine and NewLine advance the row, and AddCell advances the column within it. The
 * table constructor writes a header row, makes it bold, then writes one data row per
 * NewLine/AddCell pass before saving or leaving Excel open. Errors are caught and shown in a
 * message box, and execution then carries on.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace GalveVel.MsOffice
{
    public class MyExcel
    {
        private Excel.Application myExcelApplication;
        private Excel.Workbook myExcelWorkbook;
        private Excel.Worksheet myExcelWorkSheet;
        /// <summary>
        /// Row last written, 1-based like Excel; it is 0 before any row exists.
        /// </summary>
        private int currentLineNo;
        /// <summary>
        /// Column last written by AddCell in the current row; NewLine resets it to 0.
        /// </summary>
        private int currentCoulmnNo;
        //##########################################################
        public MyExcel(bool showExcel)
        {
            try
            {
#pragma warning disable 618
                myExcelApplication = new Excel.Application();
                #pragma warning restore 618
                // Visibility and screen updating both follow showExcel.
                myExcelApplication.Visible = showExcel;
                myExcelApplication.ScreenUpdating = showExcel;

                //Workbook anlegen
                myExcelWorkbook = myExcelApplication.Workbooks.Add(Missing.Value);
                myExcelWorkSheet = (Excel.Worksheet)myExcelWorkbook.ActiveSheet;


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (myExcelApplication != null)
                {
                    // Excel is quit here whenever showExcel is false, whether creation succeeded
                    // or threw.
                    if (!showExcel)
                    {
                        myExcelApplication.Quit();
                    }
                }
            }
        }
        //##########################################################
        public MyExcel(string sheetNamePar, string[] headerPar, string[,] dataPar, string fileName, bool letItOpenPar)
        {
            try
            {
                #pragma warning disable 618
                myExcelApplication = new Excel.Application();
                #pragma warning restore 618

                // Excel stays hidden and does not redraw while the table is filled; the real
                // choice is applied only after all cells are written.
                myExcelApplication.Visible = false;
                myExcelApplication.ScreenUpdating = false;


                //Workbook anlegen
                myExcelWorkbook = myExcelApplication.Workbooks.Add(Missing.Value);
                myExcelWorkSheet = (Excel.Worksheet)myExcelWorkbook.ActiveSheet;
                // The new sheet is renamed to the caller's name.
                myExcelWorkSheet.Name = sheetNamePar;


                //Überschriften schreiben

                   AddLine(headerPar);

                    // AddLine has just moved the cursor to row 1, so that row is bolded across as
                    // many columns as there are header entries.
                    MakeLineBold(1, headerPar.Count());

                //die übrigen Daten schreiben

                for (int i = 0; i < dataPar.GetLength(1); i++)
                {
                    // Moves to the next row and resets the column, so the first AddCell of each
                    // row lands in column 1.
                    NewLine();
                    // The first dimension of dataPar is the column and the second is the row. For
                    // example, a [3,5] array gives 5 rows, sheet rows 2 to 6, of 3 cells each.
                    for (int ii = 0; ii < dataPar.GetLength(0); ii++)
                    {
                        AddCell(dataPar[ii, i]);
                    }
                }


                myExcelApplication.Visible = letItOpenPar;
                myExcelApplication.ScreenUpdating = letItOpenPar;

                if (!letItOpenPar)
                {
                    // The workbook is saved with exclusive access only when it is not left open,
                    // and then closed without saving again.
                    myExcelWorkbook.SaveAs(fileName, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    myExcelWorkbook.Close(false, fileName, Type.Missing);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (myExcelApplication != null)
                {
                    if (!letItOpenPar)
                    {
                        // Closes the workbooks, quits Excel, drops all three references and forces
                        // a garbage collection.
                        myExcelApplication.Workbooks.Close();
                        myExcelApplication.Quit();
                        myExcelWorkSheet = null;
                        myExcelWorkbook = null;
                        myExcelApplication = null;
                        System.GC.Collect();


                    }
                }
            }
        }
        //##########################################################
        //##########################################################
        public void AddLine(string[] cellsPar)
        {
            int i = 0;
            // The row always advances before writing, and cells are written from column 1.
            // currentCoulmnNo is not touched, so a later AddCell continues from its old column.
            currentLineNo++;
            try
            {
                foreach (string cell in cellsPar)
                {
                    i++;
                    myExcelWorkSheet.Cells[currentLineNo, i] = cell;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        //##########################################################
        //##########################################################
        public void AddCell(string cellPar)
        {
            try
            {
                
                // The counter is incremented before writing, so after NewLine the first cell goes
                // to column 1.
                currentCoulmnNo++;
                myExcelWorkSheet.Cells[currentLineNo,currentCoulmnNo] = cellPar;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        //##########################################################
        public void NewLine()
        {
            currentLineNo++;
            currentCoulmnNo = 0;

        }
        //##########################################################
        //##########################################################
        public void MakeLineBold(int lineNoPar, int lastCellNoPar)
        {
            int i;
            try
            {
                for (i = 1; i <= lastCellNoPar; i++)
                {

                    // Cells is 1-based, so columns 1 through lastCellNoPar are bolded. A value of
                    // 0 or less bolds nothing.
                    myExcelWorkSheet.Cells[lineNoPar, i].Font.Bold = true;

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        //##########################################################
        //##########################################################
    }
}
