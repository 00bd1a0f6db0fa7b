using System.Windows.Forms;

namespace BT_Mesh
{
    #region 委托类型
    /// <summary>
    /// This is raised when the add dialog closes and passes back the entered mac, network and name.
    /// </summary>
    public delegate void AddClose(string mac, string network,string name);
    public delegate void NetworkParameterClose(string key, string channel, string speed);

    public delegate void SendClose();
    #endregion
}
