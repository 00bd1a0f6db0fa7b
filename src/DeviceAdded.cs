namespace BT_Mesh
{
    /// <summary>
    /// One device entry, in the column order of DataTableAddedOP. Every field starts as "",
    /// because a DataRow refuses null.
    /// </summary>
    public class DeviceAdded
    {
        public string Name = "";
        public string Mac = "";
        public string Network = "";
        public string Rssi = "";
        public string Hops = "";
        public string Delay = "";
        public string BackTime = "";
        public string AddTime = "";
        public string UpdateTime = "";
    }
}
