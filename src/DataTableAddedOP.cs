/*
 * Keeps device records in a nine-column table of strings and lets callers add, find, update and
 * delete rows by matching the name, MAC or network column. Each search scans from the top and
 * stops at the first match. Saving rewrites the whole table to a CSV file named after the table,
 * in the executable's folder, through the static ToCSV. ImportToTable reads such a file back into
 * a table that already has its columns. WriteToXml and ReadFromXml store any table as flat XML,
 * one element per row with one attribute per column.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Reflection;

namespace BT_Mesh
{
   public  class DataTableAddedOP
    {
    /*   介绍
        Table.ToCSV 保存为CSV文件
        Table.WriteToXml 保存xml文件
        Table.ImportToTable 从CSV文件读取到table表
        Table.ReadFromXml 从xml文件读取到table表
        xml文档只有一层,如果有多层需要修改
    */
       public DataTable dt;
       /// <summary>
       /// Header line that ToCSV writes as the second line of the file. Its names and order match
       /// the columns DataTableInit adds, so a change to one needs the same change to the other.
       /// </summary>
       public string colume = "DeviceName,DeviceMac,Network,DeviceRssi,Hops,Delay,BackTime,AddTime,UpdateTime";
       /// <summary>
       /// Leaves dt null. Until dt is assigned, the lookup methods return -1, an empty string or a
       /// new DeviceAdded, and the save methods return false.
       /// </summary>
       public DataTableAddedOP()
       {

       }
       /// <summary>
       /// The table name chosen here also becomes the CSV file name used by DataTableSave and
       /// DataTableAddAndSaveRows.
       /// </summary>
       public DataTableAddedOP(string tableName)
       {
           dt = new DataTable(tableName);
           DataTableInit();

       }
       /// <summary>
       /// The order of these Add calls fixes the column indices used by every row[n] access in this
       /// class: 0 name, 1 MAC, 2 network, 3 RSSI, 4 hops, 5 delay, 6 back time, 7 add time, 8
       /// update time. A second call on the same table throws, because the column names already
       /// exist.
       /// </summary>
       public void DataTableInit()
       {
           DataColumn column_Name = new DataColumn("DeviceName", System.Type.GetType("System.String"));
           DataColumn column_Mac = new DataColumn("DeviceMac", System.Type.GetType("System.String"));
           DataColumn column_Network = new DataColumn("Network", System.Type.GetType("System.String"));
           DataColumn column_Rssi = new DataColumn("DeviceRssi", System.Type.GetType("System.String"));
           DataColumn column_Hops = new DataColumn("Hops", System.Type.GetType("System.String"));
           DataColumn column_Delay = new DataColumn("Delay", System.Type.GetType("System.String"));
           DataColumn column_BackTime = new DataColumn("BackTime", System.Type.GetType("System.String"));
           DataColumn column_AddTime = new DataColumn("AddTime", System.Type.GetType("System.String"));
           DataColumn column_UpdateTime = new DataColumn("UpdateTime", System.Type.GetType("System.String"));
           dt.Columns.Add(column_Name);
           dt.Columns.Add(column_Mac);
           dt.Columns.Add(column_Network);
           dt.Columns.Add(column_Rssi);
           dt.Columns.Add(column_Hops);
           dt.Columns.Add(column_Delay);
           dt.Columns.Add(column_BackTime);
           dt.Columns.Add(column_AddTime);
           dt.Columns.Add(column_UpdateTime);
       }
       /// <summary>
       /// Nothing checks for duplicates. Adding the same MAC twice creates two rows, and the find,
       /// update and delete methods only ever reach the first of them.
       /// </summary>
       public void DataTableAddRows(DeviceAdded info)
       {
           if (dt == null) return;
           DataRow row = dt.NewRow();   //创建行
           row[0] = info.Name;
           row[1] = info.Mac;
           row[2] = info.Network;
           row[3] = info.Rssi;
           row[4] = info.Hops;
           row[5] = info.Delay;
           row[6] = info.BackTime;
           row[7] = info.AddTime;
           row[8] = info.UpdateTime;
           dt.Rows.Add(row);  //加入行
       }
       /// <summary>
       /// This is the same as DataTableAddRows, but it then rewrites the whole CSV next to the
       /// executable, named after the table. It returns false when the file could not be written.
       /// </summary>
       public bool DataTableAddAndSaveRows(DeviceAdded info)
       {
           if (dt == null) return false;
           DataRow row = dt.NewRow();   //创建行
           row[0] = info.Name;
           row[1] = info.Mac;
           row[2] = info.Network;
           row[3] = info.Rssi;
           row[4] = info.Hops;
           row[5] = info.Delay;
           row[6] = info.BackTime;
           row[7] = info.AddTime;
           row[8] = info.UpdateTime;
           dt.Rows.Add(row);  //加入行
           // The path is joined with a backslash, so a table named "Devices" beside C:\App\app.exe
           // is saved as C:\App\Devices.csv. The whole file is rewritten each time, not appended
           // to.
           return ToCSV(dt, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + dt.TableName + ".csv",colume);
       }
       public bool DataTableSave()
       {
           if (dt == null) return false;   
           return ToCSV(dt, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + dt.TableName + ".csv",colume);
       }
       /// <summary>
       /// Returns the index of the first row whose MAC cell equals mac exactly (case-sensitive), or
       /// -1. A null or DBNull cell converts to "", so it matches an empty search string.
       /// </summary>
       public int DataTableFindByMac(string mac)
       {
           int pos = -1;
           if (dt == null) return pos;
           for(int i = 0;i<dt.Rows.Count;i++)
           {
               if(dt.Rows[i][1].ToString() == mac )
               {
                   pos = i;
                   break;
               }
           }
           return pos;
       }
       /// <summary>
       /// Same scan as DataTableFindByMac, but on the network column (index 2).
       /// </summary>
       public int DataTableFindByNetwork(string network)
       {
           int pos = -1;
           if (dt == null) return pos;
           for (int i = 0; i < dt.Rows.Count; i++)
           {
               if (dt.Rows[i][2].ToString() == network)
               {
                   pos = i;
                   break;
               }
           }
           return pos;
       }
       /// <summary>
       /// Same scan as DataTableFindByMac, but on the name column (index 0).
       /// </summary>
       public int DataTableFindByName(string name)
       {
           int pos = -1;
           if (dt == null) return pos;
           for (int i = 0; i < dt.Rows.Count; i++)
           {
               if (dt.Rows[i][0].ToString() == name)
               {
                   pos = i;
                   break;
               }
           }
           return pos;
       }
       /// <summary>
       /// Returns "" when no name matches, which looks the same as a matching row whose MAC cell is
       /// empty.
       /// </summary>
       public string DataTableFindMacByName(string name)
       {
           string mac = "";
           if (dt == null) return mac;
           for (int i = 0; i < dt.Rows.Count; i++)
           {
               if (dt.Rows[i][0].ToString() == name)
               {
                   mac = dt.Rows[i][1].ToString();
                   break;
               }
           }
           return mac;
       }
       /// <summary>
       /// When no row matches, the caller gets a new DeviceAdded with its fields left as
       /// constructed. Callers must check its fields to tell that apart from a real match.
       /// </summary>
       public DeviceAdded DataTableInfoByMac(string mac)
       {
           DeviceAdded info = new DeviceAdded();
           if (dt == null) return info;
           for (int i = 0; i < dt.Rows.Count; i++)
           {
               if (dt.Rows[i][1].ToString() == mac)
               {
                   info.Name =  dt.Rows[i][0].ToString();
                   info.Mac = dt.Rows[i][1].ToString();
                   info.Network = dt.Rows[i][2].ToString();
                   info.Rssi = dt.Rows[i][3].ToString();
                   info.Hops = dt.Rows[i][4].ToString();
                   info.Delay = dt.Rows[i][5].ToString();
                   info.BackTime = dt.Rows[i][6].ToString();
                   info.AddTime = dt.Rows[i][7].ToString();
                   info.UpdateTime = dt.Rows[i][8].ToString();
                   break;
               }
           }
           return info;
       }
       public DeviceAdded DataTableInfoByNetwork(string network)
       {
           DeviceAdded info = new DeviceAdded();
           if (dt == null) return info;
           for (int i = 0; i < dt.Rows.Count; i++)
           {
               if (dt.Rows[i][2].ToString() == network)
               {
                   info.Name = dt.Rows[i][0].ToString();
                   info.Mac = dt.Rows[i][1].ToString();
                   info.Network = dt.Rows[i][2].ToString();
                   info.Rssi = dt.Rows[i][3].ToString();
                   info.Hops = dt.Rows[i][4].ToString();
                   info.Delay = dt.Rows[i][5].ToString();
                   info.BackTime = dt.Rows[i][6].ToString();
                   info.AddTime = dt.Rows[i][7].ToString();
                   info.UpdateTime = dt.Rows[i][8].ToString();
                   break;
               }
           }
        return info;
       }
       /// <summary>
       /// All nine cells are overwritten, including the network cell used for the match, so a
       /// different info.Network moves the row to a new key. Only the first match is changed, and
       /// no match leaves the table unchanged.
       /// </summary>
       public void DataTableUpdateRowValueByNetwork(DeviceAdded info,string network)
       {
           if (dt == null) return;
           for (int i = 0; i < dt.Rows.Count; i++)
           {
               if (dt.Rows[i][2].ToString() == network)
               {
                   dt.Rows[i][0] = info.Name;
                   dt.Rows[i][1] = info.Mac;
                   dt.Rows[i][2] = info.Network;
                   dt.Rows[i][3] = info.Rssi;
                   dt.Rows[i][4] = info.Hops;
                   dt.Rows[i][5] = info.Delay;
                   dt.Rows[i][6] = info.BackTime;
                   dt.Rows[i][7] = info.AddTime;
                   dt.Rows[i][8] = info.UpdateTime;
                   break;
               }
           }
       }
       public void DataTableUpdateRowValueByMac(DeviceAdded info,string mac)
       {
           if (dt == null) return;
           for (int i = 0; i < dt.Rows.Count; i++)
           {
               if (dt.Rows[i][1].ToString() == mac)
               {
                   dt.Rows[i][0] = info.Name;
                   dt.Rows[i][1] = info.Mac;
                   dt.Rows[i][2] = info.Network;
                   dt.Rows[i][3] = info.Rssi;
                   dt.Rows[i][4] = info.Hops;
                   dt.Rows[i][5] = info.Delay;
                   dt.Rows[i][6] = info.BackTime;
                   dt.Rows[i][7] = info.AddTime;
                   dt.Rows[i][8] = info.UpdateTime;
                   break;
               }
           }
       }
       /// <summary>
       /// The break matters: RemoveAt shifts the later rows down one place, so only the first
       /// matching row is removed.
       /// </summary>
       public void DataTableDeleteRowByMac(string mac)
       {
           if (dt == null) return;
           for (int i = 0; i < dt.Rows.Count; i++)
           {
               if (dt.Rows[i][1].ToString() == mac)
               {
                   dt.Rows.RemoveAt(i);
                   break;
               }
           }
       }
       /// <summary>
       /// Clears the table passed in, not the dt field (the parameter hides the field). Pass the
       /// field to clear this object's rows.
       /// </summary>
       public void DataTableClearRows(DataTable dt)
       {
           if (dt == null) return;
          dt.Rows.Clear();
       }
       /// <summary>
       /// Writes a root DataTable element with TableName, CountOfRows and CountOfColumns
       /// attributes. Its first child is ClomunName, which holds the column names as attributes
       /// Column0..ColumnN. Then come elements Row0, Row1 and so on, each holding that row's values
       /// in the same attributes: a row ("A","B") becomes &lt;Row0 Column0="A" Column1="B" /&gt;.
       /// The existing file is deleted first, so a failure after that point leaves no old copy
       /// behind.
       /// </summary>
       public bool WriteToXml(DataTable dt, string address)
       {
           System.Xml.XmlTextWriter tw = null;
           try
           {
               if (File.Exists(address))
               {
                   File.Delete(address);
               }

               // The GBK encoding is named in the XML declaration written next, which is how
               // XmlDocument.Load in ReadFromXml picks the same encoding back up.
               tw = new System.Xml.XmlTextWriter(address, System.Text.Encoding.GetEncoding("GBK"));
               tw.Formatting = System.Xml.Formatting.Indented;
               tw.WriteStartDocument();
               tw.WriteComment("DataTable: " + dt.TableName);
               tw.WriteStartElement("DataTable");
               tw.WriteAttributeString("TableName", dt.TableName);
               tw.WriteAttributeString("CountOfRows", dt.Rows.Count.ToString());
               tw.WriteAttributeString("CountOfColumns", dt.Columns.Count.ToString());
               // 写入列结构
               tw.WriteStartElement("ClomunName", "");
               for (int i = 0; i < dt.Columns.Count; i++)
               {
                   tw.WriteAttributeString("Column" + i.ToString(), dt.Columns[i].ColumnName);
               }

               tw.WriteEndElement();

               // 写入数据
               for (int i = 0; i < dt.Rows.Count; i++)
               {
                   tw.WriteStartElement("Row" + i.ToString(), "");
                   for (int j = 0; j < dt.Columns.Count; j++)
                   {
                       tw.WriteAttributeString("Column" + j.ToString(), dt.Rows[i][j].ToString());
                   }
                   tw.WriteEndElement();
               }

               tw.WriteEndElement();
               tw.WriteEndDocument();
               tw.Close();
           }
           catch (Exception e)
           {
               // Any error is printed and reported as false; a partly written file may remain on
               // disk.
               Console.WriteLine(e.Message);
               return false;
           }
           finally
           {
               // A write that throws leaves the file closed, not open and locked.
               if (tw != null) tw.Close();
           }

           return true;

       }

        /// <summary>
        /// 从xml表格文件中读取数据到DataTable
        /// </summary>
        /// <param name="address">xml文件地址</param>
        /// <returns>含数据的DataTable表</returns>
       public DataTable ReadFromXml(string address)
       {
           DataTable dt = new DataTable();

           try
           {
               if (!File.Exists(address))
               {
                   return dt;
               }

               System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
               // With no resolver, Load does not fetch external DTDs or entities the file refers
               // to.
               xDoc.XmlResolver = null;
               xDoc.Load(address);
               // Selects the root element by name. If it is missing, xNode is null, the cast below
               // throws, and the catch returns an empty table.
               System.Xml.XmlNode xNode = xDoc.SelectSingleNode("DataTable");

               dt.TableName = ((System.Xml.XmlElement)xNode).GetAttribute("TableName");
               int rowsCount = 0;
               // The two counts are only checked to be parsable integers. The loops below size
               // themselves from the child nodes, not from these values.
               if (!int.TryParse(((System.Xml.XmlElement)xNode).GetAttribute("CountOfRows"), out rowsCount))
               {
                   return dt;
               }

               int columsCount = 0;
               if (!int.TryParse(((System.Xml.XmlElement)xNode).GetAttribute("CountOfColumns"), out columsCount))
               {
                   return dt;
               }

               // The first child must be the column-name element. Its attributes become columns in
               // document order, each of type string, because Add is given only a name.
               foreach (System.Xml.XmlAttribute aItem in xNode.ChildNodes[0].Attributes)
               {
                   dt.Columns.Add(aItem.Value);
               }

               // Starts at 1 to skip the column-name element. Values are taken by attribute
               // position, not by name, so a row element with fewer attributes than there are
               // columns throws and the whole read fails.
               for (int i = 1; i < xNode.ChildNodes.Count; i++)
               {
                   string[] arrRow = new string[xNode.ChildNodes[0].Attributes.Count];
                   for (int j = 0; j < arrRow.Length; j++)
                   {
                       arrRow[j] = xNode.ChildNodes[i].Attributes[j].Value;
                   }

                   dt.Rows.Add(arrRow);
               }
           }
           catch (Exception e)
           {
               Console.WriteLine(e.Message);
               return new DataTable();
           }

           return dt;

       }



        /// <summary>
        /// 保存CSV表
        /// </summary>
        /// <param name="columname">第一行名称，如 a,b,c,d,e</param>
        public static bool ToCSV(DataTable table, string filePath,string columname)
        {
            try
            {
                if (File.Exists(filePath)) File.Delete(filePath);
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
                    sw.WriteLine(table.TableName);
                    sw.WriteLine(columname);
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        for (int k = 0; k < table.Columns.Count; k++)
                        {
                            // A CRLF inside a value becomes a space so each row stays on one line.
                            // ImportToTable turns spaces back into CRLF only in columns 4, 7 and
                            // 8.
                            sw.Write(table.Rows[i][k].ToString().Replace("\r\n", " "));// 当前行数据写入 
                            sw.Write(",");//当前行数据以‘，’为间隔
                        }
                        sw.WriteLine();
                    }
                    // Closing the writer flushes its buffered text into the file before the using
                    // block disposes the stream.
                    sw.Close();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 读取CSV表到table
        /// </summary>
        public static DataTable ImportToTable(DataTable table,string filePath,int startRowIndex)
        {
            using (StreamReader sr = new StreamReader(filePath, System.Text.Encoding.UTF8, false))
            {
                int n = 0;

                while (sr.Peek() > -1)
                {
                    n++;
                    String lineStr = sr.ReadLine();
                    if (n < startRowIndex + 1)
                        continue;
                    // The trailing comma produces one extra, empty field. Only the first
                    // Columns.Count fields are read, so the extra field is ignored.
                    string[] splitStr = lineStr.Split(',');
                    DataRow dr = table.NewRow();
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        // Indices 4, 7 and 8 are hops, add time and update time in DataTableInit's
                        // order. Every space there becomes CRLF, including spaces that were in the
                        // original value.
                        if (j == 4 || j == 7 || j == 8)
                        {
                            dr[j] = splitStr[j].Replace(" ", "\r\n");
                        }
                        else
                        {
                            dr[j] = splitStr[j];
                        }
                        
                    }
                    table.Rows.Add(dr);
                }
                return table;
            }
  
        }
    }
}
