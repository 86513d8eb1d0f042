/*
 * Wraps a recorder session in the NetSDK client library. Conectar initializes the library, logs
 * in, and stores the returned login handle and the channel count on the instance. ProcurarVideos
 * then uses that handle to query one channel's recorded files in a time window, so Conectar has to
 * run first. Both methods catch any exception, print a message, and return 0 or an empty list
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NetSDK;
using System.Runtime.InteropServices;

namespace eDVRSharp
{
    public class DVR    {
        public string Endereco { get; set; }
        public int Porta { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public int LoginID { get; set; }
        public int numCam { get; set; }
        /// <summary>
        /// Holding the delegate in a field keeps it from being garbage collected while the native
        /// library may still call it.
        /// </summary>
        private NetSDK.fDisConnect disConnect;
        public DVR(String Endereco, int Porta, string Usuario, string Senha) 
        {
            this.Endereco = Endereco;
            this.Porta = Porta;
            this.Usuario = Usuario;
            this.Senha = Senha;
        }
        /// <summary>
        /// Returns the login handle from NETLogin, or 0 when an exception is thrown; the caller
        /// treats any value above 0 as connected.
        /// </summary>
        public int Conectar()
        {
            int blnLogin = 0, Retorno;
            try
            {
                disConnect = new NetSDK.fDisConnect(DisConnectEvent);
                NetSDK.NETClient.NETInit(disConnect, IntPtr.Zero);
                NetSDK.NETClient.NETSetEncoding((NetSDK.LANGUAGE_ENCODING)936);
                NetSDK.NET_DEVICEINFO m_DeviceInfo = new NetSDK.NET_DEVICEINFO();
                // ushort.Parse throws for ports outside 0–65535 (for example 70000), which lands
                // in the catch and yields 0. The device info filled here supplies the channel
                // count stored in numCam.
                LoginID = NetSDK.NETClient.NETLogin(Endereco, ushort.Parse(Porta.ToString()), Usuario, Senha, out m_DeviceInfo, out blnLogin);
                numCam = m_DeviceInfo.byChanNum;
                Console.Write("HD: " + m_DeviceInfo.byDiskNum + " \r\n");
                Console.Write("DVR Tipo: " + m_DeviceInfo.byDVRType + " \r\n");
                Console.Write("Número de Canais: " + numCam + " \r\n");
                Retorno = LoginID;
            }catch (Exception)
            {
                Console.Write("Não foi possível conectar no DVR");
                Retorno = 0;
            }
            return Retorno;
        }
        /// <summary>
        /// Queries all record file types with a 5000 timeout. On success it converts the first
        /// outtotalCount entries to Videos, turning each field into a string. When the query
        /// reports failure or throws, it returns an empty list.
        /// </summary>
        public List<Videos> ProcurarVideos(int Canal, DateTime DataInicio, DateTime DataFim)
        {
            try
            {
                // The buffer holds up to 1000 records, the channel's files in the window, not one
                // per channel of the recorder.
                int num = 1000;
                int nMaxlen = num * Marshal.SizeOf(typeof(NetSDK.NET_RECORDFILE_INFO));
                int outtotalCount = 0;
                NetSDK.NET_RECORDFILE_INFO[] files = new NetSDK.NET_RECORDFILE_INFO[num];
                Console.Write("VideoInfo.  \r\n");
                // files and outtotalCount are passed by ref: the SDK fills the array and writes
                // back how many entries are valid.
                bool blnQueryRecordFile = NetSDK.NETClient.NETQueryRecordFile(LoginID, Canal, NetSDK.RECORD_FILE_TYPE.ALL, DataInicio, DataFim, null, ref files, nMaxlen, ref outtotalCount, 5000, false);
                Console.Write("blnQueryRecordFile.  \r\n");
                if (blnQueryRecordFile)
                {
                    List<Videos> vlstVideo = new List<Videos>();
                    for (int i = 0; i < outtotalCount; ++i)
                    {
                        Videos video = new Videos();
                        video.Canal = files[i].ch.ToString();
                        video.DataInicioGravacao = files[i].starttime.ToString();
                        video.DataFimGravacao = files[i].endtime.ToString();
                        video.Tamanho = files[i].size.ToString();
                        vlstVideo.Add(video);
                        Console.Write("video. \r\n");
                    }
                    return vlstVideo;
                }
                return new List<Videos>();
            }catch (Exception)
            {
                Console.Write("Erro na procura de vídeos.");
                return new List<Videos>();
            }
        }
        /// <summary>
        /// Callback registered through NETInit; it only prints a message and leaves LoginID
        /// unchanged.
        /// </summary>
        private void DisConnectEvent(int lLoginID, StringBuilder pchDVRIP, int nDVRPort, IntPtr dwUser)
        {
            Console.Write("Desconectado");
        }
    }
}
