/*
 * Checks Send.CRC16 on the nine ASCII digits, the usual CRC check input, and that an empty range
 * gives two zero bytes.
 */
using Xunit;

namespace BT_Mesh.Tests
{
    public class CRC16Tests
    {
        [Fact]
        public void CheckValueAndZeroLength()
        {
            byte[] data = System.Text.Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(new byte[] { 0xBB, 0x3D }, Send.CRC16(data, 0, data.Length));
            Assert.Equal(new byte[] { 0, 0 }, Send.CRC16(data, 0, 0));
        }
    }
}
