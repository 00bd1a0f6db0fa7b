/*
 * Tests DataTableAddedOP on a table named DeviceAdded: lookups by MAC, network and name, updates
 * and deletes, and round trips through the CSV beside the assembly and through XML. The assembly
 * attribute below turns off parallel running for every test class. This keeps these tests and the
 * form tests from overlapping on that shared CSV or on BT_Mesh's static fields.
 */
using System.Data;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BT_Mesh.Tests
{
    public class DataTableAddedOPTests
    {
        /// <summary>
        /// Lamp is row 0 and fan is row 1; fan's add time holds a CRLF like the ones BT_Mesh
        /// writes.
        /// </summary>
        static DataTableAddedOP TwoDevices()
        {
            var op = new DataTableAddedOP("DeviceAdded");
            op.DataTableAddRows(new DeviceAdded { Name = "lamp", Mac = "AA:01", Network = "1000" });
            op.DataTableAddRows(new DeviceAdded { Name = "fan", Mac = "AA:02", Network = "2000", AddTime = "2026-12-13\r\n10:00:00" });
            return op;
        }

        [Fact]
        public void FindsDevicesByMacNetworkAndName()
        {
            var op = TwoDevices();
            // The Find methods return the row index, or -1 when nothing matches. The name-to-MAC
            // lookup returns "", and the Info lookups return a DeviceAdded with empty fields.
            Assert.Equal(1, op.DataTableFindByMac("AA:02"));
            Assert.Equal(1, op.DataTableFindByNetwork("2000"));
            Assert.Equal(0, op.DataTableFindByName("lamp"));
            Assert.Equal(-1, op.DataTableFindByMac("AA:09"));
            Assert.Equal("AA:02", op.DataTableFindMacByName("fan"));
            Assert.Equal("", op.DataTableFindMacByName("door"));
            Assert.Equal("fan", op.DataTableInfoByMac("AA:02").Name);
            Assert.Equal("2026-12-13\r\n10:00:00", op.DataTableInfoByNetwork("2000").AddTime);
            Assert.Equal("", op.DataTableInfoByNetwork("9000").Mac);
        }

        [Fact]
        public void UpdatesDeletesAndClearsRows()
        {
            var op = TwoDevices();
            // An update replaces every column, including the key column. The rows are then found
            // by the new network 1001 and the new MAC AA:03.
            op.DataTableUpdateRowValueByMac(new DeviceAdded { Name = "lamp2", Mac = "AA:01", Network = "1001" }, "AA:01");
            Assert.Equal("lamp2", op.DataTableInfoByNetwork("1001").Name);
            op.DataTableUpdateRowValueByNetwork(new DeviceAdded { Name = "fan2", Mac = "AA:03", Network = "2000" }, "2000");
            Assert.Equal("fan2", op.DataTableInfoByMac("AA:03").Name);
            op.DataTableDeleteRowByMac("AA:01");
            Assert.Equal(1, op.dt.Rows.Count);
            Assert.Equal(-1, op.DataTableFindByName("lamp2"));
            op.DataTableClearRows(op.dt);
            Assert.Equal(0, op.dt.Rows.Count);
        }

        [Fact]
        public void SavedCsvImportsToTheSameRows()
        {
            var op = new DataTableAddedOP("DeviceAdded");
            op.DataTableAddAndSaveRows(new DeviceAdded { Name = "lamp", Mac = "AA:01", Network = "1000", AddTime = "2026-12-13\r\n10:00:00", UpdateTime = "2026-12-14\r\n11:00:00" });
            string csv = Path.Combine(Path.GetDirectoryName(typeof(Send).Assembly.Location), "DeviceAdded.csv");
            DataTable read = DataTableAddedOP.ImportToTable(new DataTableAddedOP("DeviceAdded").dt, csv, 2);
            Assert.Single(read.Rows);
            // Equal item arrays show that the CRLF in both time columns comes back after the CSV
            // round trip.
            Assert.Equal(op.dt.Rows[0].ItemArray, read.Rows[0].ItemArray);
        }

        [Fact]
        public void XmlReadsBackTheWrittenTable()
        {
            var op = TwoDevices();
            string xml = Path.Combine(Path.GetTempPath(), "DeviceAdded.xml");
            Assert.True(op.WriteToXml(op.dt, xml));
            DataTable read = op.ReadFromXml(xml);
            Assert.Equal("DeviceAdded", read.TableName);
            Assert.Equal(9, read.Columns.Count);
            Assert.Equal(op.dt.Rows[1].ItemArray, read.Rows[1].ItemArray);
            File.Delete(xml);
            // Once the file is gone, ReadFromXml gives a table with no columns.
            Assert.Empty(op.ReadFromXml(xml).Columns);
        }
    }
}
