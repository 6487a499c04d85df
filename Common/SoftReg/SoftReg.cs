// Stand-in: the registration algorithm that turns a machine code into a registration code is not
// part of these sources. This class gives the real machine code, and a registration number that no
// one can know (a new random value for each instance), so every registration check refuses.
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Common.SoftReg
{
    public class SoftReg
    {
        private readonly string rnum = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");

        /// <summary>
        /// 机器码：由机器名和网卡地址得出，同一台机器每次相同
        /// </summary>
        public string getMNum()
        {
            StringBuilder source = new StringBuilder(Environment.MachineName);
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    source.Append(nic.GetPhysicalAddress().ToString());
                }
            }
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(source.ToString()));
                return BitConverter.ToString(hash, 0, 12).Replace("-", "");
            }
        }

        /// <summary>
        /// 注册码（见文件头：此处无法得出，注册总是失败）
        /// </summary>
        public string getRNum()
        {
            return rnum;
        }
    }
}
