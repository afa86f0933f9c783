/*
 * Serializes data for printing into text. ListToXml and TableToXml write the same XML layout: a
 * root element with namespace declarations, an s:Schema block listing one s:AttributeType per
 * supported column, then an rs:data block with one z:row element per record, where each non-null
 * value becomes an attribute named after its column. Both build the XML in memory through an
 * XmlWriter and return it as a string without an XML declaration. FileToString turns a file's
 * bytes into an uppercase hex string, and EnBase64 Base64-encodes text. The methods are static,
 * share no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace PrintHelper
{
    public class PrintFunction
    {
        /// <summary>
        /// 将List/IList转换为XML
        /// </summary>
        /// <param name="listData">list</param>
        /// <returns>转换后的XML</returns>
        public static string ListToXml<T>(IList<T> listData)
        {
            // The XML is written into this StringBuilder, which is returned after the writer has
            // been disposed.
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings setting = new XmlWriterSettings();
            // The column set comes from the runtime type of the first element, so derived types
            // contribute their extra properties; an empty list or a null first element falls back
            // to T.
            Type entType = listData.Count > 0 && listData[0] != null ? listData[0].GetType() : typeof(T);
            setting.Indent = true;
            // Indented output with no <?xml ...?> header, so the string starts directly with the
            // root element.
            setting.OmitXmlDeclaration = true;
            // The same PropertyInfo array drives both the schema and every row, so each element
            // must be an instance of entType for GetValue below to work.
            PropertyInfo[] proInfos = entType.GetProperties();
            // Disposing the writer at the end of this block flushes any buffered output into sb,
            // which is why the return comes after the block.
            using (XmlWriter writer = XmlWriter.Create(sb, setting))
            {
                int i;
                string strDataType;
                writer.WriteStartElement("xml");
                // These prefix declarations must come first: the prefixed elements and attributes
                // below pass a null namespace and depend on these prefixes already being in scope
                // on the root.
                writer.WriteAttributeString("xmlns", "s", null, "u");
                writer.WriteAttributeString("xmlns", "dt", null, "u");
                writer.WriteAttributeString("xmlns", "rs", null, "u");
                writer.WriteAttributeString("xmlns", "z", null, "#R");
                writer.WriteStartElement("s", "Schema", null);
                writer.WriteAttributeString("id", "RowsetSchema");
                writer.WriteStartElement("s", "ElementType", null);
                writer.WriteAttributeString("name", "row");
                writer.WriteAttributeString("content", "eltOnly");
                writer.WriteAttributeString("rs", "updatable", null, "true");
                // Each supported property gets one AttributeType entry, and rs:number is its index
                // in the full property array plus one. With properties Name (string), Tags (a
                // list) and Age (int), only Name and Age are listed, numbered 1 and 3.
                for (i = 0; i < proInfos.Length; i++)
                {
                    strDataType = proInfos[i].PropertyType.ToString();
                    // The match uses the full type name, so Nullable<int>
                    // ("System.Nullable`1[System.Int32]") and every other type not listed here are
                    // left out of both the schema and the row data.
                    if (strDataType == "System.String" || strDataType == "System.DateTime" || strDataType == "System.Int" || strDataType == "System.Double" || strDataType == "System.Boolean" || strDataType == "System.Int32" || strDataType == "System.Int64")
                    {
                        writer.WriteStartElement("s", "AttributeType", null);
                        writer.WriteAttributeString("name", proInfos[i].Name);
                        writer.WriteAttributeString("rs", "number", null, (i + 1).ToString());
                        writer.WriteAttributeString("rs", "nullable", null, "true");
                        writer.WriteAttributeString("rs", "maydefer", null, "true");
                        writer.WriteAttributeString("rs", "writeunknown", null, "true");
                        // A list has no source table, so basetable is written as an empty string;
                        // basecolumn repeats the property name.
                        writer.WriteAttributeString("rs", "basetable", null, "");
                        writer.WriteAttributeString("rs", "basecolumn", null, proInfos[i].Name);
                        //判断类型
                        if (strDataType == "System.String")
                        {
                            // Each branch nests one s:datatype child that holds the type name and
                            // a fixed maxLength; the WriteEndElement after the chain closes the
                            // enclosing AttributeType.
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "string");
                            writer.WriteAttributeString("dt", "maxLength", null, "8000");
                            writer.WriteEndElement();
                        }
                        else if (strDataType == "System.DateTime")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "dateTime");
                            writer.WriteAttributeString("dt", "maxLength", null, "16");
                            writer.WriteEndElement();
                        }
                        else if (strDataType == "System.Double")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "float");
                            writer.WriteAttributeString("dt", "maxLength", null, "8");
                            writer.WriteEndElement();
                        }
                        else if (strDataType == "System.Int" || strDataType == "System.Int32" || strDataType == "System.Int64")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "int");
                            writer.WriteAttributeString("dt", "maxLength", null, "4");
                            writer.WriteEndElement();
                        }
                        else if (strDataType == "System.Boolean")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "boolean");
                            writer.WriteAttributeString("dt", "maxLength", null, "2");
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                }
                // Closes s:ElementType, then s:Schema, so rs:data becomes a sibling of the schema
                // under the root.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("rs", "data", null);
                //单行数据写入
                for (i = 0; i < listData.Count; i++)
                {
                    // Writes one z:row per list item, even when none of its values end up written,
                    // so the row count always equals listData.Count.
                    writer.WriteStartElement("z", "row", null);
                    for (int j = 0; j < proInfos.Length; j++)
                    {
                        object objVal = proInfos[j].GetValue(listData[i], null);
                        // A null or DBNull value writes no attribute at all, so a missing
                        // attribute in a row means no value.
                        if (objVal != null && !Convert.IsDBNull(objVal))
                        {
                            strDataType = proInfos[j].PropertyType.ToString();
                            //判断类型
                            if (strDataType == "System.String" || strDataType == "System.DateTime" || strDataType == "System.Int" || strDataType == "System.Double" || strDataType == "System.Boolean" || strDataType == "System.Int32" || strDataType == "System.Int64")
                            {
                                if (strDataType == "System.DateTime")
                                {
                                    DateTime dVal = Convert.ToDateTime(proInfos[j].GetValue(listData[i], null));
                                    // The date is written as date, a literal T, then 24-hour time,
                                    // with no fractional seconds or offset.
                                    string strVal = dVal.ToString("yyyy-MM-dd") + "T" + dVal.ToString("HH:mm:ss");
                                    writer.WriteAttributeString(proInfos[j].Name, strVal);
                                }
                                else
                                {
                                    string strVal = proInfos[j].GetValue(listData[i], null).ToString();

                                    // XML 1.0 forbids most control characters, and XmlWriter
                                    // rejects them by default. The backspace and the regex range
                                    // turn each one into a space while keeping tab, line feed and
                                    // carriage return. For example, "A\x01B" is written as "A B".
                                    strVal = strVal.Replace("\b", " ");
                                    strVal = Regex.Replace(strVal, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", " ");
                                    writer.WriteAttributeString(proInfos[j].Name, strVal);
                                }
                            }
                        }
                    }
                    writer.WriteEndElement();
                }
                // Closes rs:data, then the root xml element.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return sb.ToString();
        }
        /// <summary>
        /// 将Table转换为XML
        /// </summary>
        /// <param name="pTable">Table</param>
        /// <returns>转换后的XML</returns>
        public static string TableToXml(DataTable pTable)
        {
            // Produces the same layout as ListToXml, but the columns come from the table's
            // DataColumn list and the rows from its DataRow list.
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.Indent = true;
            setting.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(sb, setting))
            {
                writer.WriteStartElement("xml");
                writer.WriteAttributeString("xmlns", "s", null, "u");
                writer.WriteAttributeString("xmlns", "dt", null, "u");
                writer.WriteAttributeString("xmlns", "rs", null, "u");
                writer.WriteAttributeString("xmlns", "z", null, "#R");
                writer.WriteStartElement("s", "Schema", null);
                writer.WriteAttributeString("id", "RowsetSchema");
                writer.WriteStartElement("s", "ElementType", null);
                writer.WriteAttributeString("name", "row");
                writer.WriteAttributeString("content", "eltOnly");
                writer.WriteAttributeString("rs", "updatable", null, "true");
                // Columns are matched by the short type name (DataType.Name), and columns of any
                // other type are left out of the schema and the rows.
                foreach (DataColumn dc in pTable.Columns)
                {
                    if (dc.DataType.Name == "Int64" ||
                        dc.DataType.Name == "Boolean" ||
                        dc.DataType.Name == "String" ||
                        dc.DataType.Name == "DateTime" ||
                        dc.DataType.Name == "Decimal" ||
                        dc.DataType.Name == "Double" ||
                        dc.DataType.Name == "Int32" ||
                        dc.DataType.Name == "Single" ||
                        dc.DataType.Name == "Int16" ||
                        dc.DataType.Name == "Byte")
                    {
                        writer.WriteStartElement("s", "AttributeType", null);
                        writer.WriteAttributeString("name", dc.ColumnName);
                        // Numbering uses the column's ordinal plus one, so skipped columns leave
                        // gaps. For example, supported columns at ordinals 0 and 2 are numbered 1
                        // and 3.
                        writer.WriteAttributeString("rs", "number", null, (dc.Ordinal + 1).ToString());
                        writer.WriteAttributeString("rs", "nullable", null, "true");
                        writer.WriteAttributeString("rs", "maydefer", null, "true");
                        writer.WriteAttributeString("rs", "writeunknown", null, "true");
                        // Unlike the list version, this records the DataTable's name as the base
                        // table for every column.
                        writer.WriteAttributeString("rs", "basetable", null, pTable.TableName);
                        writer.WriteAttributeString("rs", "basecolumn", null, dc.ColumnName);
                        if (dc.DataType.Name == "Int64")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "i8");
                            writer.WriteAttributeString("dt", "maxLength", null, "8");
                            writer.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Boolean")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "boolean");
                            writer.WriteAttributeString("dt", "maxLength", null, "2");
                            writer.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "String")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "string");
                            // The string length comes from DataColumn.MaxLength. A column with no
                            // limit set reports -1, and that value is written as it stands.
                            writer.WriteAttributeString("dt", "maxLength", null, dc.MaxLength.ToString());
                            writer.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "DateTime")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "dateTime");
                            writer.WriteAttributeString("dt", "maxLength", null, "16");
                            writer.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Decimal")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "number");
                            writer.WriteAttributeString("dt", "maxLength", null, "19");
                            writer.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Double")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "float");
                            writer.WriteAttributeString("dt", "maxLength", null, "8");
                            writer.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Int32")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "int");
                            writer.WriteAttributeString("dt", "maxLength", null, "4");
                            writer.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Single")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "r4");
                            writer.WriteAttributeString("dt", "maxLength", null, "4");
                            writer.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Int16")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "i2");
                            writer.WriteAttributeString("dt", "maxLength", null, "2");
                            writer.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Byte")
                        {
                            writer.WriteStartElement("s", "datatype", null);
                            writer.WriteAttributeString("dt", "type", null, "ui1");
                            writer.WriteAttributeString("dt", "maxLength", null, "1");
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("rs", "data", null);
                // Each DataRow becomes one z:row, in the order of the table's Rows collection.
                foreach (DataRow dr in pTable.Rows)
                {
                    writer.WriteStartElement("z", "row", null);
                    foreach (DataColumn dc in pTable.Columns)
                    {
                        // IsNull is true for DBNull, so null cells are omitted from the row.
                        if (!dr.IsNull(dc))
                        {
                            if (dc.DataType.Name == "Int64" ||
                            dc.DataType.Name == "Boolean" ||
                            dc.DataType.Name == "String" ||
                            dc.DataType.Name == "DateTime" ||
                            dc.DataType.Name == "Decimal" ||
                            dc.DataType.Name == "Double" ||
                            dc.DataType.Name == "Int32" ||
                            dc.DataType.Name == "Single" ||
                            dc.DataType.Name == "Int16" ||
                            dc.DataType.Name == "Byte")
                            {
                                if (dc.DataType.Name == "DateTime")
                                {
                                    DateTime dVal = Convert.ToDateTime(dr[dc]);
                                    string strVal = dVal.ToString("yyyy-MM-dd") + "T" + dVal.ToString("HH:mm:ss");
                                    writer.WriteAttributeString(dc.ColumnName, strVal);
                                }
                                else
                                {
                                    // Non-date values use their default ToString, for example
                                    // "True" or "False" for Boolean columns.
                                    string strVal = dr[dc].ToString();
                                    strVal = strVal.Replace("\b", " ");
                                    strVal = Regex.Replace(strVal, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", " ");
                                    writer.WriteAttributeString(dc.ColumnName, strVal);
                                }
                            }
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // sb holds the complete document, because disposing the writer has flushed it.
            return sb.ToString();
        }
        /// <summary>
        /// 将文件转换为字符串
        /// </summary>
        /// <param name="strFileName">文件名</param>
        /// <returns>转换后的字符串</returns>
        public static string FileToString(string strFileName)
        {
            // Builds a lookup of every byte value to a two-character uppercase hex string, so each
            // byte is converted by a single array index.
            string[] strHEXTable = new string[256];
            for (int i = 0; i < 256; i++)
            {
                if (i == 0)
                {
                    strHEXTable[i] = "00";
                }
                else if (i < 16)
                {
                    // Values below 16 get a leading zero to keep every entry two characters long.
                    // For example, 10 becomes "0A" and 255 becomes "FF".
                    strHEXTable[i] = "0" + Convert.ToString(i, 16).ToUpper();
                }
                else
                {
                    strHEXTable[i] = Convert.ToString(i, 16).ToUpper();
                }
            }
            // A missing file returns an empty string, so callers cannot tell it apart from an
            // existing empty file.
            if (!File.Exists(strFileName))
            {
                return "";
            }
            // The whole file is read into memory at once, and the result is twice as many
            // characters as the file has bytes.
            byte[] binFile = File.ReadAllBytes(strFileName);
            StringBuilder strBuilder = new StringBuilder();
            for (int i = 0; i < binFile.Length; i++)
            {
                // Bytes are appended in file order, so the bytes 0x01 0xAB produce "01AB".
                strBuilder.Append(strHEXTable[binFile[i]]);
            }
            binFile = null;
            return strBuilder.ToString();
        }
        /// <summary>
        /// 将字符串B64编码
        /// </summary>
        /// <param name="strValue">字符串</param>
        ///返回处理的值
        public static string EnBase64(string strValue)
        {
            // The text is turned into bytes with Encoding.Default, which depends on the platform
            // and runtime, so whoever decodes the result must use the same encoding to get the
            // original string back.
            return Convert.ToBase64String(Encoding.Default.GetBytes(strValue));
        }
    }
}
