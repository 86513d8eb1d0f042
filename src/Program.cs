/*
 * Checks whether a recorder is reachable and recording, writing status words to eDVRStatus.sts and
 * the console. When the fifth argument is "S", it logs in through DVR and writes "Ligado" or
 * "Desligado". It then queries channels 0 to 7 for files from ten to one minute ago and writes
 * "Gravando" for each channel whose first file has a non-empty size. Any other value only pings
 * the address and writes a status from the reply. The log file is overwritten on every run and
 * closed at the end.
 */
using System;
using System.Collections.Generic;
using NetSDK;
using System.IO;
using System.Net.NetworkInformation;

namespace eDVRSharp
{
    class Program {
        public static string Endereco, Usuario, Senha, Verificar;
        public static int Porta;
        /// <summary>
        /// Arguments are read by position: address, port, user, password and check mode. When none
        /// are given, the fixed values below are used.
        /// </summary>
        static void Main(string[] args){
            StreamWriter Log = new StreamWriter("eDVRStatus.sts");
            if (args.Length > 0)
            {
                Endereco = args[0];
                Porta = Convert.ToInt32(args[1]);
                Usuario = args[2];
                Senha = args[3];
                Verificar = args[4];
            }
            else
            {
                Endereco = "dvr.example";
                Porta = 37777;
                Usuario = "usuario";
                Senha = "SENHA_AQUI";
                Verificar = "S";
            }
            if (Verificar == "S")
            {
                DVR c_DVR = new DVR(Endereco, Porta, Usuario, Senha);

                if (c_DVR.Conectar() > 0)
                {
                    Log.WriteLine("Ligado");
                    Console.Write("Ligado \r\n");
                    List<Videos> vlstVideo = null;
                    DateTime DataInicio, DataFim;
                    TimeSpan timeInicio = new TimeSpan(0, 10, 0);
                    TimeSpan timeFim = new TimeSpan(0, 1, 0);
                    // Example: a run at 12:00:00 gives the window 11:50:00 to 11:59:00.
                    DataInicio = DateTime.Now.Subtract(timeInicio);
                    DataFim = DateTime.Now.Subtract(timeFim);
                    // Channels 0–7 are queried whatever numCam the recorder reported, and
                    // "Gravando" can be written once per channel.
                    for (int c = 0; c < 8; c++)
                    {
                        try
                        {
                            vlstVideo = c_DVR.ProcurarVideos(c, DataInicio, DataFim);
                        }
                        catch (Exception ex)
                        { Console.WriteLine(ex.Message + " \r\n"); }
                        if (c == 0)
                        {
                            Console.Clear();
                        }
                        try
                        {
                            // Only the first file's size is shown and tested, not a total across
                            // the files.
                            if (vlstVideo.Count > 0)
                            {
                                Console.Write("Canal: " + c + ". Quantidade: " + vlstVideo.Count + " Tamanho: " + vlstVideo[0].Tamanho + " \r\n");
                            }
                        }
                        catch (Exception ex)
                        { Console.WriteLine(ex.Message + " \r\n"); }
                        if (vlstVideo.Count > 0)
                        {
                            if (vlstVideo[0].Tamanho != "")
                            {
                                Log.WriteLine("Gravando");
                                Console.Write("Gravando \r\n");
                            }
                        }
                    }
                    // Logout follows the channel loop. Cleanup runs whenever Verificar is "S",
                    // including after a failed login.
                    NETClient.NETLogout(c_DVR.LoginID);
                }
                else
                {
                    Log.WriteLine("Desligado");
                    Console.Write("Desligado \r\n");
                }
                NETClient.NETCleanup();
            }
            else
            {
                try
                {
                    Ping c_Ping = new Ping();
                    // Waits up to 1000 ms. A non-success status, a null reply or any exception all
                    // result in "Desligado".
                    PingReply PingResposta = c_Ping.Send(Endereco, 1000);
                    if (PingResposta != null)
                    {
                        if (PingResposta.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            Log.WriteLine("Ligado");
                            Console.WriteLine("Ligado \r\n");
                        }
                        else
                        {
                            Log.WriteLine("Desligado");
                            Console.WriteLine("Desligado \r\n");
                        }
                    }
                    else
                    {
                        Log.WriteLine("Desligado");
                        Console.WriteLine("Desligado \r\n");
                    }
                }
                catch
                {
                    Log.WriteLine("Desligado");
                    Console.WriteLine("Desligado \r\n");
                }
            }
            Log.Close();
        }
    }
}
