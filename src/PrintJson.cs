/*
 * Builds one JSON request for a report printer and hands it over as a UTF-8 text file in a temp
 * directory. A caller creates a PrintJson with the temp directory and the report file, then calls
 * setters. Each setter adds properties to one of several JObject or JArray sections held in
 * fields. A final ShowReport, PrintReport, DesignReport or ExportReportPdf call records the method
 * name. CallPrint then merges every section into the root object, adds the report text and the
 * registration pair, serializes the result compactly and writes it to a uniquely named file whose
 * name it returns. JObject.Add throws on a repeated property name, so the single-value setters and
 * the terminal call succeed only once per instance, while the Add methods that append to arrays
 * can repeat.
 */
using System;
using System.IO;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace PrintHelper
{
    /// <summary>
    /// Holds the state for exactly one request: after a terminal call the root object already holds
    /// Method and every section, so a second terminal call throws on the repeated names.
    /// </summary>
    public class PrintJson
    {

        /// <summary>
        /// Root object that the single-value setters write into directly; CallPrint later fills it
        /// with every other section under fixed keys such as PrintParam, Margin and PrintData.
        /// </summary>
        private JObject jPrintValue = new JObject();
        /// <summary>
        /// Holds one Key/Value object per AddPrintParam call, in call order; a key added twice is
        /// stored twice, not merged.
        /// </summary>
        private JArray jaryPrintParam = new JArray();
        /// <summary>
        /// Holds named booleans, all false, one per IsHideButton call; a button never named here is
        /// simply absent from the object.
        /// </summary>
        private JObject jButtonHide = new JObject();
        private JObject jMargin = new JObject();
        private JObject jDataSetName = new JObject();
        /// <summary>
        /// Holds single pictures with their file text embedded, one entry per file whose read
        /// returned non-empty text.
        /// </summary>
        private JArray jaryPictureSingle = new JArray();
        /// <summary>
        /// Holds per-row picture contents and is shared by the IList and DataTable picture methods,
        /// so pictures from several calls end up in one flat list.
        /// </summary>
        private JArray jaryPictureTableValue = new JArray();
        /// <summary>
        /// Holds one settings entry (object name, data set index, field name) per picture-table
        /// call, added even when no picture was read.
        /// </summary>
        private JArray jaryPictureTableSet = new JArray();
        /// <summary>
        /// Holds converted data sets as plain strings in the order they were added; the report
        /// methods without data arguments refuse to run while this array is empty.
        /// </summary>
        private JArray jaryPrintData = new JArray();
        private string strRegName;
        private string strRegValue;

        /// <summary>
        /// Read in CallPrint only when ReportValue is null or empty; it is separate from the
        /// ReportFileName property written by SetReportFileName.
        /// </summary>
        private string strReportFileName;
        /// <summary>
        /// Always ends with the directory separator unless it is empty, so CallPrint can append a
        /// bare file name.
        /// </summary>
        private string strReportTempDirectory;
        /// <summary>
        /// Stays an empty object unless SetCookieAndURL accepts its arguments.
        /// </summary>
        private JObject jCookieUrl = new JObject();
        private string strReportValue;

        /// <summary>
        /// 填充JSON参数，NEW填充，这个是必选填充对象
        /// </summary>
        /// <param name="_strReportTempDirectory">报表中转的目录，报表和数据最终会通过此目录中转，建议放在输出目录的子目录中</param>
        /// <param name="_strReportFileName">第一个是报表文件名称</param>
        public PrintJson(string _strReportTempDirectory,string _strReportFileName)
        {
            strReportTempDirectory = _strReportTempDirectory;
            // Appends the separator only when it is missing: on Windows "Temp" becomes "Temp\"
            // while "Temp\" stays as is. An empty string stays empty, so output goes to the
            // working directory, and a null directory fails at Substring.
            if (strReportTempDirectory != "" && strReportTempDirectory.Substring(strReportTempDirectory.Length - 1, 1) != Path.DirectorySeparatorChar.ToString())
            {
                strReportTempDirectory += Path.DirectorySeparatorChar;
            }
            // Creating the folder now keeps CallPrint's FileStream from failing on a missing
            // directory later; an empty path skips this step and uses the working directory.
            if (strReportTempDirectory != "" && !Directory.Exists(strReportTempDirectory))
            {
                Directory.CreateDirectory(strReportTempDirectory);
            }
            // Stored as given and not checked for existence; it is only read when CallPrint runs
            // without a ReportValue.
            strReportFileName = _strReportFileName;
        }

        /// <summary>
        /// 报表内容，设置后不再读取报表文件
        /// </summary>
        public string ReportValue
        {
            set
            {
                // Any non-empty value makes CallPrint embed this text instead of reading
                // strReportFileName; null or an empty string falls back to reading the file.
                strReportValue = value;
            }
            get
            {
                return strReportValue;
            }
        }

        /// <summary>
        /// 注册信息
        /// </summary>
        /// <param name="_strRegName">注册名</param>
        /// <param name="_strRegValue">注册码</param>
        public void CheckRegister(string _strRegName, string _strRegValue)
        {
            // Only stored here; CallPrint writes both values into the RegInfo object, where a
            // value that was never set becomes a JSON null.
            strRegName = _strRegName;
            strRegValue = _strRegValue;
        }

        /// <summary>
        /// 设置COOKIE和URL，这个是提交URL时使用的
        /// </summary>
        /// <param name="strCookie">第一个参数传COOKIE</param>
        /// <param name="strServerGetUrl">第二个参数传URL</param>
        public void SetCookieAndURL(string strCookie, string strServerGetUrl)
        {
            if (strCookie != "" && strServerGetUrl.ToLower().Contains("http"))
            {
                // A second accepted call throws, because Cookie already exists in jCookieUrl.
                jCookieUrl.Add(new JProperty("Cookie", strCookie));
                jCookieUrl.Add(new JProperty("ServerUrl", strServerGetUrl));
            }
        }

        /// <summary>
        /// 添加打印参数
        /// </summary>
        /// <param name="strKey">打印队列的KEY</param>
        /// <param name="strValue">打印队列的VALUE</param>
        public void AddPrintParam(string strKey, string strValue)
        {
            // Each parameter becomes its own object in the array, so call order is kept and
            // repeated keys are not merged.
            JObject jParam = new JObject();
            jParam.Add(new JProperty("Key", strKey));
            jParam.Add(new JProperty("Value", strValue));
            jaryPrintParam.Add(jParam);
        }

        /// <summary>
        /// 报表名称
        /// </summary>
        /// <param name="strReportFileName"></param>
        public void SetReportFileName(string strReportFileName)
        {
            // Only writes the name into the JSON; the file actually read for report content comes
            // from the constructor argument.
            jPrintValue.Add(new JProperty("ReportFileName", strReportFileName));
        }

        /// <summary>
        /// 总是发送处理的URL
        /// </summary>
        /// <param name="strPostUrl"></param>
        public void SetPostUrl(string strPostUrl)
        {
            // Like the other single-value setters, a second call throws because PostUrl already
            // exists in jPrintValue.
            jPrintValue.Add(new JProperty("PostUrl", strPostUrl));
        }

        /// <summary>
        /// 页面设置的URL
        /// </summary>
        /// <param name="strPageSetUrl"></param>
        public void SetPageSetUrl(string strPageSetUrl)
        {
            jPrintValue.Add(new JProperty("PageSetUrl", strPageSetUrl));
        }

        /// <summary>
        /// 总是打印URL处理
        /// </summary>
        /// <param name="strPrintUrl"></param>
        public void SetPrintUrl(string strPrintUrl)
        {
            jPrintValue.Add(new JProperty("PrintUrl", strPrintUrl));
        }

        /// <summary>
        /// 设置打印机打印，不设置是打印默认打印机
        /// </summary>
        /// <param name="strPrinter"></param>
        public void SetPrinter(string strPrinter)
        {
            // If this is never called, the output has no Printer property at all.
            jPrintValue.Add(new JProperty("Printer", strPrinter));
        }

        /// <summary>
        /// 设置隐藏打印按钮
        /// </summary>
        public void IsHideButtonPrint()
        {
            // Stores false under the button's name; each hide method works once, since a repeat
            // throws on the existing name.
            jButtonHide.Add(new JProperty("pbPrint", false));
        }

        /// <summary>
        /// 设置隐藏导入按钮
        /// </summary>
        public void IsHideButtonLoad()
        {
            jButtonHide.Add(new JProperty("pbLoad", false));
        }

        /// <summary>
        /// 设置隐藏保存按钮
        /// </summary>
        public void IsHideButtonSave()
        {
            jButtonHide.Add(new JProperty("pbSave", false));
        }

        /// <summary>
        /// 设置隐藏导出按钮
        /// </summary>
        public void IsHideButtonExport()
        {
            jButtonHide.Add(new JProperty("pbExport", false));
        }

        /// <summary>
        /// 设置隐藏放大缩小按钮
        /// </summary>
        public void IsHideButtonZoom()
        {
            jButtonHide.Add(new JProperty("pbZoom", false));
        }

        /// <summary>
        /// 设置隐藏查找按钮
        /// </summary>
        public void IsHideButtonFind()
        {
            jButtonHide.Add(new JProperty("pbFind", false));
        }

        /// <summary>
        /// 设置隐藏目录按钮
        /// </summary>
        public void IsHideButtonOutline()
        {
            jButtonHide.Add(new JProperty("pbOutline", false));
        }

        /// <summary>
        /// 设置隐藏页面设置按钮
        /// </summary>
        public void IsHideButtonPageSetup()
        {
            jButtonHide.Add(new JProperty("pbPageSetup", false));
        }

        /// <summary>
        /// 设置隐藏页面导航按钮
        /// </summary>
        public void IsHideButtonNavigator()
        {
            jButtonHide.Add(new JProperty("pbNavigator", false));
        }

        /// <summary>
        /// 设置隐藏快速导出按钮
        /// </summary>
        public void IsHideButtonExportQuick()
        {
            jButtonHide.Add(new JProperty("pbExportQuick", false));
        }

        /// <summary>
        /// 设置左边距
        /// </summary>
        /// <param name="dbLeftMargin"></param>
        public void SetLeftMargin(double dbLeftMargin)
        {
            // The left margin keeps a fractional value, while the right, top and bottom setters
            // take int and serialize as whole numbers; 10.5 here stays 10.5 in the JSON.
            jMargin.Add(new JProperty("LeftMargin", dbLeftMargin));
        }

        /// <summary>
        /// 设置右边距
        /// </summary>
        /// <param name="dbRightMargin"></param>
        public void SetRightMargin(int dbRightMargin)
        {
            jMargin.Add(new JProperty("RightMargin", dbRightMargin));
        }

        /// <summary>
        /// 设置上边距
        /// </summary>
        /// <param name="dbTopMargin"></param>
        public void SetTopMargin(int dbTopMargin)
        {
            jMargin.Add(new JProperty("TopMargin", dbTopMargin));
        }

        /// <summary>
        /// 设置下边距
        /// </summary>
        /// <param name="dbBottomMargin"></param>
        public void SetBottomMargin(int dbBottomMargin)
        {
            jMargin.Add(new JProperty("BottomMargin", dbBottomMargin));
        }

        /// <summary>
        /// 设置数据名称，这里是命名数据的唯一标识，必须命名和打印端一致，一些可以不用设置
        /// </summary>
        /// <param name="strDataSetName"></param>
        public void SetDataSetName1(string strDataSetName)
        {
            // Each numbered name goes under its own key, DataSetName1 to DataSetName6; setting the
            // same number twice throws on the duplicate key.
            jDataSetName.Add(new JProperty("DataSetName1", strDataSetName));
        }

        public void SetDataSetName2(string strDataSetName)
        {
            jDataSetName.Add(new JProperty("DataSetName2", strDataSetName));
        }

        public void SetDataSetName3(string strDataSetName)
        {
            jDataSetName.Add(new JProperty("DataSetName3", strDataSetName));
        }

        public void SetDataSetName4(string strDataSetName)
        {
            jDataSetName.Add(new JProperty("DataSetName4", strDataSetName));
        }

        public void SetDataSetName5(string strDataSetName)
        {
            jDataSetName.Add(new JProperty("DataSetName5", strDataSetName));
        }

        public void SetDataSetName6(string strDataSetName)
        {
            jDataSetName.Add(new JProperty("DataSetName6", strDataSetName));
        }

        /// <summary>
        /// 设置主数据的判断标志，建议磁模数据用类似订单编码的标识进行判断，这个主要是影响主数据来渲染的效果而已
        /// </summary>
        /// <param name="iMasterDataSeq"></param>
        /// <param name="strFieldName"></param>
        /// <param name="bIsNumber"></param>
        public void MasterOptions(int iMasterDataSeq, string strFieldName,bool bIsNumber)
        {
            // Groups the three options into one nested MasterOptions object; a second call throws
            // because MasterOptions already exists in jPrintValue.
            JObject joMasterOptions = new JObject();
            joMasterOptions.Add(new JProperty("MasterDataSeq", iMasterDataSeq));
            joMasterOptions.Add(new JProperty("FieldName", strFieldName));
            joMasterOptions.Add(new JProperty("IsNumber", bIsNumber));
            jPrintValue.Add("MasterOptions", joMasterOptions);
        }

        
        /// <summary>
        /// 添加单一图片到打印，这个是用图片打印参数，主要避免打印时空的问题
        /// 注意点：报表设置空格设置为空白，所有图片的宽度高度不同，这个基本能打印的
        /// </summary>
        /// <param name="strReportObjectName">报表中图片的名称</param>
        /// <param name="strPictureFileName">图片文件</param>
        /// <param name="strPictureFilePath">传入第二个参数的图片路径</param>
        public void AddPictureSinglePrint(string strReportObjectName,string strPictureFileName,string strPictureFilePath)
        {
            // Adds the trailing separator before concatenation, so on Windows "img" plus "a.png"
            // reads "img\a.png" rather than "imga.png".
            if (!strPictureFilePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                strPictureFilePath += Path.DirectorySeparatorChar;
            }
            // Only a non-empty result from PrintFunction.FileToString creates an entry; otherwise
            // this report object gets no picture entry and no error is raised.
            string strFileValue = PrintFunction.FileToString(strPictureFilePath + strPictureFileName);
            if (strFileValue != "")
            {
                JObject jFile = new JObject();
                jFile.Add(new JProperty("ReportObjectName", strReportObjectName));
                jFile.Add(new JProperty("PictureFileName", strPictureFileName));
                jFile.Add(new JProperty("PictureFileValue", strFileValue));
                jaryPictureSingle.Add(jFile);
            }
        }

        /// <summary>
        /// 添加传入的数据源到打印，这个方法支持传入泛型的集合
        /// </summary>
        /// <typeparam name="T">通过这个参数能解析数据的类型</typeparam>
        /// <param name="strReportObjectName">报表图片对象的名称</param>
        /// <param name="listData">传入的数据集合</param>
        /// <param name="iDataSetIndex">数据集序号，因为用的泛型数据，所以这里优先传入1</param>
        /// <param name="strFieldName">数据集上实际图片键值所在的字段名称</param>
        /// <param name="strFilePath">图片路径，传入报表中实际图片的路径</param>
        public void AddPictureIListToPrint<T>(string strReportObjectName, IList<T> listData,int iDataSetIndex, string strFieldName, string strFilePath)
        {
            // The settings entry is written before any check, so it is present even when the list
            // is empty or the field is not found.
            JObject jSet = new JObject();
            jSet.Add(new JProperty("ReportObjectName", strReportObjectName));
            jSet.Add(new JProperty("DataSetIndex", iDataSetIndex));
            jSet.Add(new JProperty("FieldName", strFieldName));
            jaryPictureTableSet.Add(jSet);
            if (!strFilePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                strFilePath += Path.DirectorySeparatorChar;
            }

            // With an empty list there is nothing to read, and this return also avoids indexing
            // listData[0].
            if (listData.Count == 0)
            {
                return;
            }
            // Properties come from the first element's runtime type, and that property list is
            // used to read every element.
            Type type = listData[0].GetType();
            int iFieldIndex = -1;
            System.Reflection.PropertyInfo[] propertyInfoArray = type.GetProperties();
            for (int i = 0; i < propertyInfoArray.Length; i++)
            {
                // The match trims both names but is case-sensitive: " Photo " matches a property
                // named Photo, while "photo" does not.
                if (strFieldName.Trim() == propertyInfoArray[i].Name.Trim())
                {
                    iFieldIndex = i;
                    break;
                }
            }
            // When no property matches, the method returns without reading any pictures, leaving
            // only the settings entry.
            if (iFieldIndex < 0)
            {
                return;
            }

            
            for (int i = 0; i < listData.Count; i++)
            {
                object objValue = propertyInfoArray[iFieldIndex].GetValue(listData[i], null);
                // Null and empty values are skipped, so rows without a picture add nothing.
                string strValue = objValue == null ? "" : objValue.ToString();
                if (strValue == "")
                {
                    continue;
                }
                // Unlike the DataTable version, the value is not trimmed and has no backtick form;
                // it is joined straight to the folder path.
                string strFileValue = PrintFunction.FileToString(strFilePath + strValue);
                if (strFileValue != "")
                {
                    JObject jFile = new JObject();
                    // The stored key is the field value itself, so two rows naming the same file
                    // add two identical entries.
                    jFile.Add(new JProperty("PictureFileName", strValue));
                    jFile.Add(new JProperty("PictureFileValue", strFileValue));
                    jaryPictureTableValue.Add(jFile);
                }
            }
            
        }

        /// <summary>
        /// 添加表数据源打印图片
        /// </summary>
        /// <param name="strReportObjectName">报表图片对象的名称</param>
        /// <param name="dtTable">包含图片的表</param>
        /// <param name="iDataSetIndex">数据集序号，因为用的泛型数据，所以这里优先传入1</param>
        /// <param name="strFieldName">数据集上实际图片键值所在的字段名称</param>
        /// <param name="strFilePath">图片路径，传入报表中实际图片的路径</param>
        public void AddPictureTableToPrint(string strReportObjectName,DataTable dtTable, int iDataSetIndex, string strFieldName, string strFilePath)
        {
            JObject jSet = new JObject();
            jSet.Add(new JProperty("ReportObjectName", strReportObjectName));
            jSet.Add(new JProperty("DataSetIndex", iDataSetIndex));
            jSet.Add(new JProperty("FieldName", strFieldName));
            jaryPictureTableSet.Add(jSet);
            if (!strFilePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                strFilePath += Path.DirectorySeparatorChar;
            }

            // Each row is handled on its own. DBNull converts to an empty string and is skipped,
            // and a column name missing from the table throws from the DataRow indexer.
            foreach (DataRow dr in dtTable.Rows)
            {
                string strValue = dr[strFieldName].ToString().Trim();
                if (strValue == "")
                {
                    continue;
                }
                // The first backtick splits the value into a subfolder and a file name:
                // "sub`a.png" gives "sub" and "a.png" and reads strFilePath + "sub//a.png"; any
                // later backticks stay in the file name.
                int iPos = strValue.IndexOf("`");
                if (iPos > -1)
                {
                    string strFilePath1 = strValue.Substring(0, iPos);
                    string strFileName1 = strValue.Substring(iPos + 1, strValue.Length - iPos - 1);
                    // The joint is a literal double forward slash, not
                    // Path.DirectorySeparatorChar.
                    string strFileValue1 = PrintFunction.FileToString(strFilePath + strFilePath1 + "//" + strFileName1);
                    if (strFileValue1 != "")
                    {
                        JObject jFile1 = new JObject();
                        // The stored name is the whole original value, backtick included, not the
                        // split file name.
                        jFile1.Add(new JProperty("PictureFileName", strValue));
                        jFile1.Add(new JProperty("PictureFileValue", strFileValue1));
                        jaryPictureTableValue.Add(jFile1);
                    }
                    // Skips the plain-path read below, so a backtick value is never also tried as
                    // a file name directly.
                    continue;
                }
                string strFileValue = PrintFunction.FileToString(strFilePath + strValue);
                if (strFileValue != "")
                {
                    JObject jFile = new JObject();
                    jFile.Add(new JProperty("PictureFileName", strValue));
                    jFile.Add(new JProperty("PictureFileValue", strFileValue));
                    jaryPictureTableValue.Add(jFile);
                }
            }

        }

        /// <summary>
        /// 添加填充数据，用泛型
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <param name="listData">数据集</param>
        public void AddPrintDataIList<T>(IList<T> listData)
        {
            // PrintFunction.ListToXml does the conversion, and only a non-empty result is stored;
            // a list that converts to nothing adds no data set, so every later set moves up one
            // position.
            string strJsonValue = PrintFunction.ListToXml<T>(listData);
            if (strJsonValue != "")
            {
                // The converted text is added as a JSON string element and not parsed, so it
                // appears escaped inside PrintData.
                jaryPrintData.Add(strJsonValue);
            }
        }

        /// <summary>
        /// 添加数据集，传入表
        /// </summary>
        /// <param name="dtTable"></param>
        public void AddPrintDataTable(DataTable dtTable)
        {
            // Same rule as the list version: an empty conversion result is dropped rather than
            // stored as an empty set.
            string strJsonValue = PrintFunction.TableToXml(dtTable);
            if (strJsonValue != "")
            {
                jaryPrintData.Add(strJsonValue);
            }
        }


        /// <summary>
        /// 显示报表
        /// </summary>
        /// <returns></returns>
        public string ShowReport()
        {
            // The no-argument form depends on earlier AddPrintData calls; with none it throws
            // before anything is written.
            if (jaryPrintData.Count == 0)
            {
                throw new Exception("没有数据集");
            }
            // Method must be in place before CallPrint, which serializes jPrintValue exactly as it
            // stands.
            jPrintValue.Add(new JProperty("Method", "ShowReport"));
            return CallPrint();
        }

        /// <summary>
        /// 显示报表，传入类型为IList<T>的数据集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listData"></param>
        /// <returns></returns>
        public string ShowReport<T>(IList<T> listData)
        {
            // Appends to any data sets added earlier; this overload has no emptiness check before
            // CallPrint.
            AddPrintDataIList(listData);
            jPrintValue.Add(new JProperty("Method", "ShowReport"));
            return CallPrint();
        }

        /// <summary>
        /// 显示报表，传入类型为IList<T>的数据集合，最多指接收两个数据集
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="S"></typeparam>
        /// <param name="listData1"></param>
        /// <param name="listData2"></param>
        /// <returns></returns>
        public string ShowReport<T, S>(IList<T> listData1, IList<S> listData2)
        {
            // listData1 is added first, so it comes before listData2 in PrintData.
            AddPrintDataIList<T>(listData1);
            AddPrintDataIList<S>(listData2);
            jPrintValue.Add(new JProperty("Method", "ShowReport"));
            return CallPrint();
        }

        /// <summary>
        /// 显示报表，传入DataTable数据表，最多支持6个表（数据集）
        /// </summary>
        /// <param name="dtTable1"></param>
        /// <param name="dtTable2"></param>
        /// <param name="dtTable3"></param>
        /// <param name="dtTable4"></param>
        /// <param name="dtTable5"></param>
        /// <param name="dtTable6"></param>
        /// <returns></returns>
        public string ShowReport(DataTable dtTable1,DataTable dtTable2=null, DataTable dtTable3 = null , DataTable dtTable4 = null , DataTable dtTable5 = null , DataTable dtTable6 = null)
        {
            // dtTable1 is always converted, and later tables only when non-null, in their
            // parameter order; passing tables 1 and 3 yields two data sets, with table 3 second.
            AddPrintDataTable(dtTable1);
            if(dtTable2!=null)
            {
                AddPrintDataTable(dtTable2);
            }
            if (dtTable3 != null)
            {
                AddPrintDataTable(dtTable3);
            }
            if (dtTable4 != null)
            {
                AddPrintDataTable(dtTable4);
            }
            if (dtTable5 != null)
            {
                AddPrintDataTable(dtTable5);
            }
            if (dtTable6 != null)
            {
                AddPrintDataTable(dtTable6);
            }
            jPrintValue.Add(new JProperty("Method", "ShowReport"));
            return CallPrint();
        }

        /// <summary>
        /// 打印报表
        /// </summary>
        /// <returns></returns>
        public string PrintReport()
        {
            if (jaryPrintData.Count == 0)
            {
                throw new Exception("没有数据集");
            }
            // Differs from ShowReport only in this Method value.
            jPrintValue.Add(new JProperty("Method", "PrintReport"));
            return CallPrint();
        }

        /// <summary>
        /// 打印报表，传入类型为IList<T>的数据集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listData"></param>
        /// <returns></returns>
        public string PrintReport<T>(IList<T> listData)
        {
            AddPrintDataIList(listData);
            jPrintValue.Add(new JProperty("Method", "PrintReport"));
            return CallPrint();
        }

        /// <summary>
        /// 打印报表，传入类型为IList<T>的数据集合，最多指接收两个数据集
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="S"></typeparam>
        /// <param name="listData1"></param>
        /// <param name="listData2"></param>
        /// <returns></returns>
        public string PrintReport<T, S>(IList<T> listData1, IList<S> listData2)
        {
            AddPrintDataIList<T>(listData1);
            AddPrintDataIList<S>(listData2);
            jPrintValue.Add(new JProperty("Method", "PrintReport"));
            return CallPrint();
        }

        /// <summary>
        /// 打印报表，传入DataTable数据表，最多支持6个表（数据集）
        /// </summary>
        /// <param name="dtTable1"></param>
        /// <param name="dtTable2"></param>
        /// <param name="dtTable3"></param>
        /// <param name="dtTable4"></param>
        /// <param name="dtTable5"></param>
        /// <param name="dtTable6"></param>
        /// <returns></returns>
        public string PrintReport(DataTable dtTable1, DataTable dtTable2 = null, DataTable dtTable3 = null, DataTable dtTable4 = null, DataTable dtTable5 = null, DataTable dtTable6 = null)
        {
            // Follows the same null-skipping order as the ShowReport table overload.
            AddPrintDataTable(dtTable1);
            if (dtTable2 != null)
            {
                AddPrintDataTable(dtTable2);
            }
            if (dtTable3 != null)
            {
                AddPrintDataTable(dtTable3);
            }
            if (dtTable4 != null)
            {
                AddPrintDataTable(dtTable4);
            }
            if (dtTable5 != null)
            {
                AddPrintDataTable(dtTable5);
            }
            if (dtTable6 != null)
            {
                AddPrintDataTable(dtTable6);
            }
            jPrintValue.Add(new JProperty("Method", "PrintReport"));
            return CallPrint();
        }

        /// <summary>
        /// 设计报表
        /// </summary>
        /// <returns></returns>
        public string DesignReport()
        {
            // Design mode also needs at least one data set before it runs.
            if (jaryPrintData.Count == 0)
            {
                throw new Exception("没有数据集");
            }
            jPrintValue.Add(new JProperty("Method", "DesignReport"));
            return CallPrint();
        }

        /// <summary>
        /// 设计报表，传入类型为IList<T>的数据集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listData"></param>
        /// <returns></returns>
        public string DesignReport<T>(IList<T> listData)
        {
            AddPrintDataIList(listData);
            jPrintValue.Add(new JProperty("Method", "DesignReport"));
            return CallPrint();
        }

        /// <summary>
        /// 设计报表，传入类型为IList<T>的数据集合，最多指接收两个数据集
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="S"></typeparam>
        /// <param name="listData1"></param>
        /// <param name="listData2"></param>
        /// <returns></returns>
        public string DesignReport<T, S>(IList<T> listData1, IList<S> listData2)
        {
            AddPrintDataIList<T>(listData1);
            AddPrintDataIList<S>(listData2);
            jPrintValue.Add(new JProperty("Method", "DesignReport"));
            return CallPrint();
        }

        /// <summary>
        /// 设计报表，传入DataTable数据表，最多支持6个表（数据集）
        /// </summary>
        /// <param name="dtTable1"></param>
        /// <param name="dtTable2"></param>
        /// <param name="dtTable3"></param>
        /// <param name="dtTable4"></param>
        /// <param name="dtTable5"></param>
        /// <param name="dtTable6"></param>
        /// <returns></returns>
        public string DesignReport(DataTable dtTable1, DataTable dtTable2 = null, DataTable dtTable3 = null, DataTable dtTable4 = null, DataTable dtTable5 = null, DataTable dtTable6 = null)
        {
            AddPrintDataTable(dtTable1);
            if (dtTable2 != null)
            {
                AddPrintDataTable(dtTable2);
            }
            if (dtTable3 != null)
            {
                AddPrintDataTable(dtTable3);
            }
            if (dtTable4 != null)
            {
                AddPrintDataTable(dtTable4);
            }
            if (dtTable5 != null)
            {
                AddPrintDataTable(dtTable5);
            }
            if (dtTable6 != null)
            {
                AddPrintDataTable(dtTable6);
            }
            jPrintValue.Add(new JProperty("Method", "DesignReport"));
            return CallPrint();
        }

        /// <summary>
        /// 导出PDF报表
        /// </summary>
        /// <param name="strExportPdfFileName">默认不用填充，用默认的导出地址</param>
        /// <returns></returns>
        public string ExportReportPdf(string strExportPdfFileName="")
        {
            if (jaryPrintData.Count == 0)
            {
                throw new Exception("没有数据集");
            }
            // The export file name is always written, as an empty string when the default is used.
            jPrintValue.Add(new JProperty("ExportPdfFileName", strExportPdfFileName));
            jPrintValue.Add(new JProperty("Method", "ExportReportPdf"));
            return CallPrint();
        }

        /// <summary>
        /// 导出PDF文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listData"></param>
        /// <param name="strExportPdfFileName"></param>
        /// <returns></returns>
        public string ExportReportPdf<T>(IList<T> listData, string strExportPdfFileName="")
        {
            // Unlike the no-argument form, this overload does not check that any data set exists.
            jPrintValue.Add(new JProperty("ExportPdfFileName", strExportPdfFileName));
            AddPrintDataIList(listData);
            jPrintValue.Add(new JProperty("Method", "ExportReportPdf"));
            return CallPrint();
        }

        /// <summary>
        /// 导出PDF文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="S"></typeparam>
        /// <param name="listData1"></param>
        /// <param name="listData2"></param>
        /// <param name="strExportPdfFileName"></param>
        /// <returns></returns>
        public string ExportReportPdf<T,S>(IList<T> listData1, IList<S> listData2, string strExportPdfFileName = "")
        {
            jPrintValue.Add(new JProperty("ExportPdfFileName", strExportPdfFileName));
            AddPrintDataIList<T>(listData1);
            AddPrintDataIList<S>(listData2);
            jPrintValue.Add(new JProperty("Method", "ExportReportPdf"));
            return CallPrint();
        }

        /// <summary>
        /// 导出PDF文件，传入DataTable数据表，最多支持6个表（数据集）
        /// </summary>
        /// <param name="dtTable1"></param>
        /// <param name="dtTable2"></param>
        /// <param name="dtTable3"></param>
        /// <param name="dtTable4"></param>
        /// <param name="dtTable5"></param>
        /// <param name="dtTable6"></param>
        /// <param name="strExportPdfFileName"></param>
        /// <returns></returns>
        public string ExportReportPdf(DataTable dtTable1, DataTable dtTable2 = null, DataTable dtTable3 = null, DataTable dtTable4 = null, DataTable dtTable5 = null, DataTable dtTable6 = null, string strExportPdfFileName = "")
        {
            // strExportPdfFileName comes after six table parameters, so a caller passing fewer
            // tables must use a named argument to set it.
            jPrintValue.Add(new JProperty("ExportPdfFileName", strExportPdfFileName));
            AddPrintDataTable(dtTable1);
            if (dtTable2 != null)
            {
                AddPrintDataTable(dtTable2);
            }
            if (dtTable3 != null)
            {
                AddPrintDataTable(dtTable3);
            }
            if (dtTable4 != null)
            {
                AddPrintDataTable(dtTable4);
            }
            if (dtTable5 != null)
            {
                AddPrintDataTable(dtTable5);
            }
            if (dtTable6 != null)
            {
                AddPrintDataTable(dtTable6);
            }
            jPrintValue.Add(new JProperty("Method", "ExportReportPdf"));
            return CallPrint();
        }

        //调用打印
        private string CallPrint()
        {
            // Stays empty until the file is written, so any failure inside the try makes the
            // method return an empty string.
            string strReturnFileName = "";
            string strReportFileValue = "";
            // ReportValue wins when it has content; otherwise the report file is read through
            // PrintFunction.FileToString.
            if (!string.IsNullOrEmpty(ReportValue))
            {
                strReportFileValue = strReportValue;
            }
            else
            {
                strReportFileValue = PrintFunction.FileToString(strReportFileName);
            }
            // Everything from here to the try block runs outside the catch, so a duplicate
            // property name from a repeated call throws to the caller instead of giving an empty
            // return.
            jPrintValue.Add(new JProperty("ReportFileValue", strReportFileValue));
           
            // The registration values are written even when CheckRegister was never called, as
            // nulls.
            JObject jReg = new JObject();
            jReg.Add(new JProperty("RegName", strRegName));
            jReg.Add(new JProperty("RegValue", strRegValue));
            jPrintValue.Add("RegInfo", jReg);
            // Each section is attached under a fixed key whether or not it is empty, so the output
            // always carries RegInfo and every section listed below.
            jPrintValue.Add("PrintParam", jaryPrintParam);
            jPrintValue.Add("ButtonHide", jButtonHide);
            jPrintValue.Add("Margin", jMargin);
            jPrintValue.Add("DataSetName", jDataSetName);
            jPrintValue.Add("PictureSingle", jaryPictureSingle);
            jPrintValue.Add("PictureTableValue", jaryPictureTableValue);
            jPrintValue.Add("PictureTableSet", jaryPictureTableSet);
            jPrintValue.Add("PrintData", jaryPrintData);
            jPrintValue.Add("CookieUrl", jCookieUrl);
            try
            {
                // Formatting.None writes the whole request as one compact line with no
                // indentation.
                string strPrintValue= jPrintValue.ToString(Newtonsoft.Json.Formatting.None);
                // The name is "PrintTemp", a 14-digit local timestamp, an underscore, a new GUID
                // and ".txt", so two requests in the same second still get different names.
                strReturnFileName = "PrintTemp" +  DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + Guid.NewGuid().ToString() + ".txt";
                string strFullFilePath = strReportTempDirectory + strReturnFileName;
                // FileMode.CreateNew throws if the file already exists, so a same-named file is
                // deleted first.
                if (File.Exists(strFullFilePath))
                {
                    File.Delete(strFullFilePath);
                }
                FileStream objFileStream = new FileStream(strFullFilePath, FileMode.CreateNew);
                // Encoding.UTF8.GetBytes emits no byte order mark, so the file holds only the JSON
                // bytes.
                byte[] bValue = System.Text.Encoding.UTF8.GetBytes(strPrintValue);
                objFileStream.Write(bValue, 0, bValue.Length);
                bValue = null;
                objFileStream.Flush();
                objFileStream.Close();
                objFileStream.Dispose();
            }
            catch
            {
                // Any I/O or serialization error inside the try is swallowed, and callers can
                // detect failure only by the empty return.
                strReturnFileName = "";
            }
            // Returns only the file name, not the directory; the caller must combine it with the
            // temp directory given to the constructor.
            return strReturnFileName;
        }

        
    }
}
