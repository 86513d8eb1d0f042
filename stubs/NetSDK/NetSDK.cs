// Stand-in for the recorder maker's NetSDK and for the recorder behind it; not the real SDK.
// It plays one recorder described by the text file whose path is in NETSDK_DVR:
//   first line: endereco porta usuario senha canais discos tipo
//   each further line, one recorded file: canal inicio fim tamanho (local yyyy-MM-ddTHH:mm:ss, KB)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace NetSDK
{
    public delegate void fDisConnect(int lLoginID, StringBuilder pchDVRIP, int nDVRPort, IntPtr dwUser);

    public enum LANGUAGE_ENCODING { }

    public enum RECORD_FILE_TYPE { ALL }

    public struct NET_DEVICEINFO
    {
        public byte byChanNum;
        public byte byDiskNum;
        public byte byDVRType;
    }

    public struct NET_RECORDFILE_INFO
    {
        public uint ch;
        public uint size;
        public DateTime starttime;
        public DateTime endtime;
    }

    public static class NETClient
    {
        private static fDisConnect disConnect;
        private static int ultimoLogin;
        // Each login handle keeps the recorder file's lines read when it was given.
        private static readonly Dictionary<int, string[]> logins = new Dictionary<int, string[]>();

        public static bool NETInit(fDisConnect cbDisConnect, IntPtr dwUser)
        {
            disConnect = cbDisConnect;
            return true;
        }

        /// <summary>
        /// Empty in this stub, so the encoding argument has no effect; the real SDK call sets the
        /// language encoding the library uses.
        /// </summary>
        public static void NETSetEncoding(LANGUAGE_ENCODING emType)
        {
        }

        public static int NETLogin(string pchDVRIP, ushort wDVRPort, string pchUserName, string pchPassword, out NET_DEVICEINFO lpDeviceInfo, out int error)
        {
            lpDeviceInfo = new NET_DEVICEINFO();
            error = 1;
            string[] linhas, dvr;
            try
            {
                linhas = File.ReadAllLines(Environment.GetEnvironmentVariable("NETSDK_DVR"));
                dvr = linhas[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception)
            {
                return 0;
            }
            if (dvr.Length < 7 || dvr[0] != pchDVRIP || dvr[1] != wDVRPort.ToString() || dvr[2] != pchUserName || dvr[3] != pchPassword)
            {
                return 0;
            }
            lpDeviceInfo.byChanNum = byte.Parse(dvr[4]);
            lpDeviceInfo.byDiskNum = byte.Parse(dvr[5]);
            lpDeviceInfo.byDVRType = byte.Parse(dvr[6]);
            error = 0;
            logins[++ultimoLogin] = linhas;
            return ultimoLogin;
        }

        public static bool NETLogout(int lLoginID)
        {
            return logins.Remove(lLoginID);
        }

        public static void NETCleanup()
        {
            disConnect = null;
            logins.Clear();
        }

        /// <summary>
        /// This stub ignores nRecordFileType, pchCardid, waittime and bTime, and lists only the
        /// lines of the recorder file read at login. The real SDK asks the device for its
        /// recordings and filters them by type.
        /// </summary>
        public static bool NETQueryRecordFile(int lLoginID, int nChannelId, RECORD_FILE_TYPE nRecordFileType, DateTime tmStart, DateTime tmEnd, string pchCardid, ref NET_RECORDFILE_INFO[] nriFileinfo, int maxlen, ref int filecount, int waittime, bool bTime)
        {
            if (!logins.TryGetValue(lLoginID, out string[] linhas))
            {
                return false;
            }
            int max = Math.Min(nriFileinfo.Length, maxlen / Marshal.SizeOf(typeof(NET_RECORDFILE_INFO)));
            filecount = 0;
            for (int i = 1; i < linhas.Length && filecount < max; i++)
            {
                string[] arquivo = linhas[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (arquivo.Length < 4 || int.Parse(arquivo[0]) != nChannelId)
                {
                    continue;
                }
                DateTime inicio = DateTime.ParseExact(arquivo[1], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                DateTime fim = DateTime.ParseExact(arquivo[2], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                if (inicio <= tmEnd && fim >= tmStart)
                {
                    nriFileinfo[filecount++] = new NET_RECORDFILE_INFO { ch = (uint)nChannelId, size = uint.Parse(arquivo[3]), starttime = inicio, endtime = fim };
                }
            }
            return true;
        }
    }
}
