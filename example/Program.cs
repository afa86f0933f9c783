/*
 * Builds a three-row order table, configures a PrintJson job with the export button hidden and a
 * left margin, writes the job through ShowReport and prints the full path of the written file.
 */
using System;
using System.IO;
using System.Data;
using PrintHelper;

namespace PrintHelperExample
{
    public class Program
    {
        /// <summary>
        /// 示例：填充一个打印任务，写出JSON文件并输出其完整路径
        /// </summary>
        /// <param name="args">第一个参数为报表中转目录，第二个参数为报表文件名称</param>
        public static void Main(string[] args)
        {
            // Both arguments are optional, and missing ones fall back to a relative directory and
            // report name.
            string strReportTempDirectory = args.Length > 0 ? args[0] : "print-temp";
            string strReportFileName = args.Length > 1 ? args[1] : "report.fr3";

            DataTable dtOrder = new DataTable("Order");
            dtOrder.Columns.Add("Code", typeof(string));
            dtOrder.Columns.Add("Quantity", typeof(int));
            dtOrder.Columns.Add("Amount", typeof(decimal));
            dtOrder.Rows.Add("A1", 3, 2.5m);
            dtOrder.Rows.Add("B2", 1, 10m);
            dtOrder.Rows.Add("C3", 12, 0.75m);

            PrintJson objPrintJson = new PrintJson(strReportTempDirectory, strReportFileName);
            objPrintJson.IsHideButtonExport();
            objPrintJson.SetLeftMargin(10);
            string strReturnFileName = objPrintJson.ShowReport(dtOrder);
            // ShowReport returns a file name rather than a path, so it is joined to the temp
            // directory here.
            Console.WriteLine(Path.Combine(strReportTempDirectory, strReturnFileName));
        }
    }
}
