/*
 * Writes an object graph into a new, visible Excel worksheet by reflection, keeping one row and
 * column cursor shared across recursive calls. Lists, recognised by an Item indexer and an int
 * Count, have each element written in turn. A plain property becomes a bold header cell with its
 * value beneath, one property per column. A property whose value exposes Count starts a new block
 * two rows lower. Every call ends by moving the cursor to column 1 of the next free row, so
 * consecutive list elements stack as table rows under one header.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace GalveVel.MsOffice
{
    public class MyExcelSerializer
    {
        Application myExcelApplication;
        Workbook myExcelWorkbook;
        Worksheet myExcelWorkSheet;

        /// <summary>
        /// One-based worksheet cursor shared by all recursive calls; each call leaves it at column
        /// 1 of a fresh row.
        /// </summary>
        int currentLineNo = 1;
        int currentCoulmnNo = 1;
        public MyExcelSerializer()
        {
            //Open Excel;
            try
            {
                myExcelApplication = new Application();
                myExcelApplication.Visible = true;
                myExcelApplication.ScreenUpdating = true;

                myExcelWorkbook = myExcelApplication.Workbooks.Add(Missing.Value);

                myExcelWorkSheet = (Worksheet)myExcelWorkbook.ActiveSheet;
            }
            catch (Exception)
            {
                throw;
            }
        }


        public void Seriliaze(object objectToSerialize, string FilePath)
        {
            // The outermost object is written with a header row.
            WriteElements(objectToSerialize, true);
        }

        private void WriteElements(object objectToSerialize, bool writeHeader)
        {
            //List
            Type type = objectToSerialize.GetType();

            // An Item property together with an int Count is treated as an indexable list; without
            // such a Count the count stays -1 and no elements are read.
            if (type.GetProperty("Item") != null)
            {
                PropertyInfo ItemPropertyinfo = type.GetProperty("Item"); ;
                int itemCount = -1;

                if (type.GetProperty("Count") != null && type.GetProperty("Count").PropertyType == (typeof(int)))
                {
                    itemCount = (int)type.GetProperty("Count").GetValue(objectToSerialize, null);
                }

                if (itemCount > 0)
                {
                    for (int j = 0; j < itemCount; j++)
                    {
                        object objectInList = ItemPropertyinfo.GetValue(objectToSerialize, new object[] { j });
                        if (objectInList is IConvertible)
                        {
                            // A string or number is written as its value, one item a row.
                            myExcelWorkSheet.Cells[currentLineNo++, currentCoulmnNo] = objectInList.ToString();
                        }
                        else if (j == 0)
                        {
                            // Only the first non-convertible element writes headers, so later
                            // elements of the same list fill the rows beneath them.
                            WriteElements(objectInList, true);
                        }
                        else
                        {
                            WriteElements(objectInList, false);
                        }
                    }
                }
            }

            //object
            PropertyInfo[] propertyInfos = objectToSerialize.GetType().GetProperties();

            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                if (propertyInfo.GetIndexParameters().Length > 0)
                {
                    //write no element!
                }
                else
                {
                    if (propertyInfo.GetValue(objectToSerialize, null).GetType().GetProperty("Count") != null)
                    {
                        // A nested collection starts two rows down at column 1, leaving a blank
                        // row before its block.
                        currentLineNo++;
                        currentLineNo++;
                        currentCoulmnNo = 1;
                        WriteElements(propertyInfo.GetValue(objectToSerialize, null), true);
                    }
                    else
                    {

                        if (writeHeader == true)
                        {
                            //write name of header
                            myExcelWorkSheet.Cells[currentLineNo, currentCoulmnNo] = propertyInfo.Name;
                            myExcelWorkSheet.Cells[currentLineNo, currentCoulmnNo].Font.Bold = true;
                            currentLineNo++;
                        }

                        //write value
                        myExcelWorkSheet.Cells[currentLineNo, currentCoulmnNo] = propertyInfo.GetValue(objectToSerialize, null).ToString();
                    }

                    if (writeHeader == true)
                    {
                        // In header mode each property writes across two rows, then steps back
                        // here so the next property's header lands in the same row, one column to
                        // the right.
                        currentLineNo--;
                    }

                    currentCoulmnNo++;
                }
            }

            // Trace for an object with properties A and B, starting at row 1 with headers: headers
            // go to (1,1) and (1,2) and values to (2,1) and (2,2), and the cursor ends at row 3,
            // column 1. A following headerless element writes its values in row 3 and ends at row
            // 4.
            if (writeHeader == true)
            {
                currentLineNo++;
            }
            currentLineNo++;
            currentCoulmnNo = 1;

        }

    }
}
