/*
 * Exercises PrintJson end to end: each test writes a job into a private temporary directory and
 * reads the JSON back with Newtonsoft. ReadJob resolves the returned file name against that
 * directory. ReadRows parses one PrintData entry as XML and collects its row elements, so data
 * checks compare attribute text. NewTable and NewList each supply one known row, and some tests
 * append rows holding control characters. Dispose removes the directory after each test.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrintHelper.Tests
{
    /// <summary>
    /// The list-based tests expect each public property to appear as a row attribute of the same
    /// name, and a null Picture to produce no attribute.
    /// </summary>
    public class ItemRow
    {
        public string Name { get; set; }
        public int Quantity { get; set; }
        public double Price { get; set; }
        public DateTime Made { get; set; }
        public bool Paid { get; set; }
        public string Picture { get; set; }
    }

    public class PrintJsonTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps each test's files apart, since xUnit builds a new class
        /// instance for every test.
        /// </summary>
        private readonly string strTempDirectory = Path.Combine(Path.GetTempPath(), "PrintHelperTests_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs after each test, and the recursive delete removes job files, the report file and
        /// picture folders together.
        /// </summary>
        public void Dispose()
        {
            // The existence check covers tests that never create the directory.
            if (Directory.Exists(strTempDirectory))
            {
                Directory.Delete(strTempDirectory, true);
            }
        }

        /// <summary>
        /// 新建打印对象，报表文件位于临时目录
        /// </summary>
        private PrintJson NewPrintJson()
        {
            // The report path lies inside the temp directory, but only the report-value test
            // creates that file, so the other tests run without it.
            return new PrintJson(strTempDirectory, Path.Combine(strTempDirectory, "r.fr3"));
        }

        /// <summary>
        /// 读回临时目录中写出的JSON文件
        /// </summary>
        private JObject ReadJob(string strReturnFileName)
        {
            // An empty returned name fails here, instead of the directory itself being read as a
            // file.
            Assert.NotEqual("", strReturnFileName);
            return JObject.Parse(File.ReadAllText(Path.Combine(strTempDirectory, strReturnFileName)));
        }

        private static List<XElement> ReadRows(JObject jJob, int iIndex)
        {
            // Each PrintData entry is an XML string, and rows are the descendants named row in the
            // #R namespace in document order, so index 0 is the first data row.
            return XDocument.Parse((string)jJob["PrintData"][iIndex]).Descendants(XName.Get("row", "#R")).ToList();
        }

        private static DataTable NewTable()
        {
            DataTable dtTable = new DataTable("Order");
            dtTable.Columns.Add("Code", typeof(string));
            dtTable.Columns.Add("Quantity", typeof(int));
            dtTable.Columns.Add("Amount", typeof(decimal));
            dtTable.Columns.Add("Rate", typeof(double));
            dtTable.Columns.Add("Made", typeof(DateTime));
            dtTable.Columns.Add("Paid", typeof(bool));
            dtTable.Columns.Add("Note", typeof(string));
            // Note is DBNull so that a missing value can be checked to produce no attribute.
            dtTable.Rows.Add("A1", 3, 2.5m, 0.125, new DateTime(2026, 12, 10, 8, 5, 9), true, DBNull.Value);
            return dtTable;
        }

        private static List<ItemRow> NewList()
        {
            // Picture is null so the list path can be checked for the same rule.
            return new List<ItemRow> { new ItemRow { Name = "pen", Quantity = 4, Price = 1.5, Made = new DateTime(2026, 1, 2, 13, 14, 15), Paid = false, Picture = null } };
        }

        [Fact]
        public void ShowReport_DataTables_WritesJobIntoTempDirectory()
        {
            // Two tables passed together are expected to become two PrintData entries.
            string strReturnFileName = NewPrintJson().ShowReport(NewTable(), NewTable());
            JObject jJob = ReadJob(strReturnFileName);
            Assert.Equal("ShowReport", (string)jJob["Method"]);
            Assert.Equal(2, ((JArray)jJob["PrintData"]).Count);

            // With an empty temp directory the returned name resolves against the working
            // directory, so the file is checked and removed there, because Dispose would not reach
            // it.
            string strCurrentFileName = new PrintJson("", Path.Combine(strTempDirectory, "r.fr3")).ShowReport(NewTable());
            Assert.True(File.Exists(strCurrentFileName));
            File.Delete(strCurrentFileName);
        }

        [Fact]
        public void PrintReport_OneList_WritesJob()
        {
            JObject jJob = ReadJob(NewPrintJson().PrintReport(NewList()));
            Assert.Equal("PrintReport", (string)jJob["Method"]);
            // One list with one item yields exactly one row element.
            Assert.Single(ReadRows(jJob, 0));
        }

        [Fact]
        public void DesignReport_TwoLists_WritesJob()
        {
            JObject jJob = ReadJob(NewPrintJson().DesignReport(NewList(), NewList()));
            Assert.Equal("DesignReport", (string)jJob["Method"]);
            Assert.Equal(2, ((JArray)jJob["PrintData"]).Count);
        }

        [Fact]
        public void ExportReportPdf_AfterAddPrintData_WritesJob()
        {
            PrintJson objPrintJson = NewPrintJson();
            objPrintJson.AddPrintDataTable(NewTable());
            objPrintJson.AddPrintDataIList(NewList());
            // The argumentless export uses the data queued by AddPrintDataTable and
            // AddPrintDataIList, which gives two entries, and the PDF name is stored as given.
            JObject jJob = ReadJob(objPrintJson.ExportReportPdf("out.pdf"));
            Assert.Equal("ExportReportPdf", (string)jJob["Method"]);
            Assert.Equal("out.pdf", (string)jJob["ExportPdfFileName"]);
            Assert.Equal(2, ((JArray)jJob["PrintData"]).Count);
        }

        [Fact]
        public void ArgumentlessMethods_WithoutDataSet_Throw()
        {
            // Each argumentless call on a fresh object with nothing queued must throw a plain
            // Exception with this exact message.
            Func<PrintJson, string>[] aryMethods = { p => p.ShowReport(), p => p.PrintReport(), p => p.DesignReport(), p => p.ExportReportPdf() };
            foreach (Func<PrintJson, string> fnMethod in aryMethods)
            {
                Exception ex = Assert.Throws<Exception>(() => fnMethod(NewPrintJson()));
                Assert.Equal("没有数据集", ex.Message);
            }
            // No job file may be written when the call fails.
            Assert.Empty(Directory.GetFiles(strTempDirectory));
        }

        [Fact]
        public void Data_DataTableRow_KeepsValues()
        {
            DataTable dtTable = NewTable();
            // Adds a second row whose Code mixes a U+0001 control character with a tab, and that
            // row is checked at the end.
            dtTable.Rows.Add("x\u0001y\tz", 1, 0m, 0.0, DateTime.MinValue, false, "n");
            List<XElement> listRows = ReadRows(ReadJob(NewPrintJson().ShowReport(dtTable)), 0);
            XElement xRow = listRows[0];
            Assert.Equal("A1", (string)xRow.Attribute("Code"));
            // Values are expected in invariant form: 2.5m reads as "2.5" and 0.125 as "0.125",
            // dates as seconds-precision ISO text, and booleans as True or False.
            Assert.Equal("3", (string)xRow.Attribute("Quantity"));
            Assert.Equal("2.5", (string)xRow.Attribute("Amount"));
            Assert.Equal("0.125", (string)xRow.Attribute("Rate"));
            Assert.Equal("2026-12-10T08:05:09", (string)xRow.Attribute("Made"));
            Assert.Equal("True", (string)xRow.Attribute("Paid"));
            // A DBNull cell produces no attribute at all, rather than an empty one.
            Assert.Null(xRow.Attribute("Note"));
            // U+0001 becomes a space while the tab survives. XML parsing turns a literal tab in an
            // attribute into a space, so the tab can only come back from a character reference.
            Assert.Equal("x y\tz", (string)listRows[1].Attribute("Code"));
        }

        [Fact]
        public void Data_ListRow_KeepsValues()
        {
            List<ItemRow> listData = NewList();
            // The added item sets only Name, mixing U+001F with CR LF, and its other properties
            // keep their defaults.
            listData.Add(new ItemRow { Name = "a\u001Fb\r\nc" });
            List<XElement> listRows = ReadRows(ReadJob(NewPrintJson().ShowReport(listData)), 0);
            XElement xRow = listRows[0];
            Assert.Equal("pen", (string)xRow.Attribute("Name"));
            Assert.Equal("4", (string)xRow.Attribute("Quantity"));
            Assert.Equal("1.5", (string)xRow.Attribute("Price"));
            Assert.Equal("2026-01-02T13:14:15", (string)xRow.Attribute("Made"));
            Assert.Equal("False", (string)xRow.Attribute("Paid"));
            Assert.Null(xRow.Attribute("Picture"));
            // U+001F becomes a space and CR LF is kept, the same rule as on the table path.
            Assert.Equal("a b\r\nc", (string)listRows[1].Attribute("Name"));
        }

        [Fact]
        public void Report_FileValueIsHexUnlessReportValueSet()
        {
            PrintJson objFilePrintJson = NewPrintJson();
            // The bytes are written after the object is built, so the file is expected to be read
            // when the job is written. Each byte becomes two uppercase hex digits, so 01 AB 7F FF
            // gives 01AB7FFF.
            File.WriteAllBytes(Path.Combine(strTempDirectory, "r.fr3"), new byte[] { 0x01, 0xAB, 0x7F, 0xFF });
            Assert.Equal("01AB7FFF", (string)ReadJob(objFilePrintJson.ShowReport(NewTable()))["ReportFileValue"]);

            PrintJson objPrintJson = NewPrintJson();
            // Setting ReportValue replaces the file contents in ReportFileValue, and the value is
            // kept unchanged.
            objPrintJson.ReportValue = "CAFE";
            Assert.Equal("CAFE", (string)ReadJob(objPrintJson.ShowReport(NewTable()))["ReportFileValue"]);
        }

        [Fact]
        public void Settings_LandUnderTheirKeys()
        {
            PrintJson objPrintJson = NewPrintJson();
            // Every setter is called once on one object, so the single resulting job can be
            // checked key by key.
            objPrintJson.CheckRegister("test-name", "test-code");
            objPrintJson.AddPrintParam("Title", "Orders");
            objPrintJson.SetCookieAndURL("sid=1", "http://localhost/print");
            objPrintJson.SetReportFileName("orders.fr3");
            objPrintJson.SetPostUrl("http://localhost/post");
            objPrintJson.SetPageSetUrl("http://localhost/page");
            objPrintJson.SetPrintUrl("http://localhost/printed");
            objPrintJson.SetPrinter("Office");
            objPrintJson.IsHideButtonPrint();
            objPrintJson.IsHideButtonLoad();
            objPrintJson.IsHideButtonSave();
            objPrintJson.IsHideButtonExport();
            objPrintJson.IsHideButtonZoom();
            objPrintJson.IsHideButtonFind();
            objPrintJson.IsHideButtonOutline();
            objPrintJson.IsHideButtonPageSetup();
            objPrintJson.IsHideButtonNavigator();
            objPrintJson.IsHideButtonExportQuick();
            objPrintJson.SetLeftMargin(1.5);
            objPrintJson.SetRightMargin(2);
            objPrintJson.SetTopMargin(3);
            objPrintJson.SetBottomMargin(4);
            objPrintJson.SetDataSetName1("D1");
            objPrintJson.SetDataSetName2("D2");
            objPrintJson.SetDataSetName3("D3");
            objPrintJson.SetDataSetName4("D4");
            objPrintJson.SetDataSetName5("D5");
            objPrintJson.SetDataSetName6("D6");
            objPrintJson.MasterOptions(1, "Code", false);
            JObject jJob = ReadJob(objPrintJson.ShowReport(NewTable()));

            Assert.Equal("test-name", (string)jJob["RegInfo"]["RegName"]);
            Assert.Equal("test-code", (string)jJob["RegInfo"]["RegValue"]);
            Assert.Equal("Orders", (string)jJob["PrintParam"].Single(j => (string)j["Key"] == "Title")["Value"]);
            Assert.Equal("sid=1", (string)jJob["CookieUrl"]["Cookie"]);
            Assert.Equal("http://localhost/print", (string)jJob["CookieUrl"]["ServerUrl"]);
            Assert.Equal("orders.fr3", (string)jJob["ReportFileName"]);
            Assert.Equal("http://localhost/post", (string)jJob["PostUrl"]);
            Assert.Equal("http://localhost/page", (string)jJob["PageSetUrl"]);
            Assert.Equal("http://localhost/printed", (string)jJob["PrintUrl"]);
            Assert.Equal("Office", (string)jJob["Printer"]);
            string[] aryButtons = { "pbPrint", "pbLoad", "pbSave", "pbExport", "pbZoom", "pbFind", "pbOutline", "pbPageSetup", "pbNavigator", "pbExportQuick" };
            // The ButtonHide object must list the ten keys in exactly this order.
            Assert.Equal(aryButtons, ((JObject)jJob["ButtonHide"]).Properties().Select(p => p.Name));
            // After the IsHideButton calls, each flag reads false.
            Assert.All(aryButtons, s => Assert.False((bool)jJob["ButtonHide"][s]));
            Assert.Equal(1.5, (double)jJob["Margin"]["LeftMargin"]);
            // Whole-number margins read back as integers, and 1.5 keeps its fraction.
            Assert.Equal(2, (int)jJob["Margin"]["RightMargin"]);
            Assert.Equal(3, (int)jJob["Margin"]["TopMargin"]);
            Assert.Equal(4, (int)jJob["Margin"]["BottomMargin"]);
            for (int i = 1; i <= 6; i++)
            {
                Assert.Equal("D" + i, (string)jJob["DataSetName"]["DataSetName" + i]);
            }
            // MasterOptions keeps the data set number, the field name and the IsNumber flag as
            // passed.
            Assert.Equal(1, (int)jJob["MasterOptions"]["MasterDataSeq"]);
            Assert.Equal("Code", (string)jJob["MasterOptions"]["FieldName"]);
            Assert.False((bool)jJob["MasterOptions"]["IsNumber"]);
        }

        [Fact]
        public void SetCookieAndURL_EmptyCookieOrNoHttp_AddsNothing()
        {
            PrintJson objPrintJson = NewPrintJson();
            // An empty cookie and a URL without the http prefix are each expected to be ignored,
            // which leaves CookieUrl as an empty object.
            objPrintJson.SetCookieAndURL("", "http://localhost/print");
            objPrintJson.SetCookieAndURL("sid=1", "localhost/print");
            Assert.Empty((JObject)ReadJob(objPrintJson.ShowReport(NewTable()))["CookieUrl"]);
        }

        [Fact]
        public void Pictures_HexAndSettings_MissingOrEmptySkipped()
        {
            string strPictureDirectory = Path.Combine(strTempDirectory, "pictures");
            Directory.CreateDirectory(Path.Combine(strPictureDirectory, "sub"));
            // One picture sits in the folder and one in a subfolder, each holding two known bytes
            // to match as hex.
            File.WriteAllBytes(Path.Combine(strPictureDirectory, "a.png"), new byte[] { 0x89, 0x50 });
            File.WriteAllBytes(Path.Combine(strPictureDirectory, "sub", "b.png"), new byte[] { 0x0A, 0xFF });

            PrintJson objPrintJson = NewPrintJson();
            objPrintJson.AddPictureSinglePrint("Logo", "a.png", strPictureDirectory);
            // A missing file is dropped from PictureSingle, which leaves only Logo.
            objPrintJson.AddPictureSinglePrint("Stamp", "none.png", strPictureDirectory);
            // The rows cover an existing file, an empty name and a missing file, and only the
            // first should produce a value.
            List<ItemRow> listData = new List<ItemRow> { new ItemRow { Picture = "a.png" }, new ItemRow { Picture = "" }, new ItemRow { Picture = "none.png" } };
            objPrintJson.AddPictureIListToPrint("ItemPicture", listData, 1, "Picture", strPictureDirectory);
            DataTable dtTable = new DataTable();
            dtTable.Columns.Add("Picture", typeof(string));
            // A backtick in the stored name is expected to act as a folder separator and reach
            // sub/b.png, while the blank and missing rows are skipped.
            dtTable.Rows.Add("sub`b.png");
            dtTable.Rows.Add(" ");
            dtTable.Rows.Add("none.png");
            objPrintJson.AddPictureTableToPrint("RowPicture", dtTable, 2, "Picture", strPictureDirectory);
            JObject jJob = ReadJob(objPrintJson.ShowReport(NewTable()));

            JToken jSingle = Assert.Single(jJob["PictureSingle"]);
            Assert.Equal("Logo", (string)jSingle["ReportObjectName"]);
            Assert.Equal("a.png", (string)jSingle["PictureFileName"]);
            Assert.Equal("8950", (string)jSingle["PictureFileValue"]);
            // Values come from both sources in registration order, list first and then table, each
            // keyed by its name as stored.
            Assert.Equal(new[] { "a.png:8950", "sub`b.png:0AFF" }, jJob["PictureTableValue"].Select(j => (string)j["PictureFileName"] + ":" + (string)j["PictureFileValue"]));
            // Both registrations keep their data set index and field, even though some of their
            // rows were skipped.
            Assert.Equal(new[] { "ItemPicture:1:Picture", "RowPicture:2:Picture" }, jJob["PictureTableSet"].Select(j => (string)j["ReportObjectName"] + ":" + (int)j["DataSetIndex"] + ":" + (string)j["FieldName"]));
        }

        [Fact]
        public void EnBase64_EncodesText()
        {
            // Expects standard Base64 of the text, with padding.
            Assert.Equal("UHJpbnRIZWxwZXI=", PrintFunction.EnBase64("PrintHelper"));
        }
    }
}
