using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.IO;

namespace SybeZa.Utils.Tools
{
    /// <summary>
    /// Reads .xlsx workbooks through ExcelDataReader.
    /// </summary>
    public static class ExcelHelper
    {
        /// <summary>
        /// The names of the workbook's sheets, in order. Throws when the file cannot be read or
        /// holds no sheet named sheetName.
        /// </summary>
        public static string[] GetSheetNames(string path, string sheetName)
        {
            List<string> names = new List<string>();
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    names.Add(reader.Name);
                } while (reader.NextResult());
            }
            if (!names.Contains(sheetName))
            {
                throw new ArgumentException($"{path} has no sheet {sheetName}");
            }
            return names.ToArray();
        }

        /// <summary>
        /// The text of the cell at row and col (both from 1, as the sheet shows them) of the named
        /// sheet; "" for an empty cell or one past the used range. Throws when the sheet is missing.
        /// </summary>
        public static string GetCellSV(string path, string sheetName, int row, int col)
        {
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    if (reader.Name != sheetName)
                    {
                        continue;
                    }
                    for (int r = 1; reader.Read(); r++)
                    {
                        if (r == row)
                        {
                            return col <= reader.FieldCount ? Convert.ToString(reader.GetValue(col - 1)) : "";
                        }
                    }
                    return "";
                } while (reader.NextResult());
            }
            throw new ArgumentException($"{path} has no sheet {sheetName}");
        }
    }
}
