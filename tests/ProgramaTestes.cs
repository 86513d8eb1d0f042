/*
 * These xUnit tests mostly start the built eDVRSharp.dll with dotnet in a fresh temporary folder
 * and compare the lines of the eDVRStatus.sts it leaves there. Before each run, a recorder
 * description is written to dvr.txt in that folder, and NETSDK_DVR is pointed at it. Times come
 * from Hora, so recordings are placed relative to the moment the test runs. The last test instead
 * calls DVR directly in the test process, after setting NETSDK_DVR for that process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using eDVRSharp;
using Xunit;

namespace eDVRSharp.Tests
{
    public class ProgramaTestes
    {
        /// <summary>
        /// Gives local time shifted by the given minutes, in the format the recorder file uses; for
        /// example, Hora(-6) is six minutes ago.
        /// </summary>
        private static string Hora(int minutos)
        {
            return DateTime.Now.AddMinutes(minutos).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        // Footage inside the ten-to-one-minute window on channels 0 and 3, outside it on channel 5.
        private static readonly string Gravacoes = " 8 1 3\n0 " + Hora(-6) + " " + Hora(-4) + " 1024\n3 " + Hora(-12) + " " + Hora(-5) + " 2048\n5 " + Hora(-40) + " " + Hora(-20) + " 512\n";

        // Runs the built program as its users do, in a new folder, and returns eDVRStatus.sts.
        private static string[] Executar(string gravador, string argumentos)
        {
            // A new folder per run means an eDVRStatus.sts left by another run can never be read.
            string pasta = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(pasta, "dvr.txt"), gravador);
            ProcessStartInfo inicio = new ProcessStartInfo("dotnet") { WorkingDirectory = pasta, RedirectStandardOutput = true };
            inicio.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "eDVRSharp.dll"));
            foreach (string argumento in argumentos.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                inicio.ArgumentList.Add(argumento);
            // Set only in the child's environment, so the test process's own NETSDK_DVR is left
            // unchanged.
            inicio.Environment["NETSDK_DVR"] = Path.Combine(pasta, "dvr.txt");
            using (Process processo = Process.Start(inicio))
            {
                // Output is drained before waiting so the child cannot stall on a full pipe.
                processo.StandardOutput.ReadToEnd();
                processo.WaitForExit();
            }
            return File.ReadAllLines(Path.Combine(pasta, "eDVRStatus.sts"));
        }

        [Theory]
        [InlineData("127.0.0.1 37777 admin senha", "127.0.0.1 37777 admin senha S")]
        [InlineData("dvr.example 37777 usuario SENHA_AQUI", "")]
        public void VerificacaoDoGravadorEscreveGravandoPorCanalComGravacao(string gravador, string argumentos)
        {
            Assert.Equal(new[] { "Ligado", "Gravando", "Gravando" }, Executar(gravador + Gravacoes, argumentos));
        }

        [Theory]
        [InlineData("127.0.0.1 37777 admin errada S")]
        [InlineData("127.0.0.1 70000 admin senha S")]
        public void LoginRecusadoEscreveDesligado(string argumentos)
        {
            // The first case uses a wrong password; the second uses port 70000, which is above
            // 65535, the largest port a ushort holds.
            Assert.Equal(new[] { "Desligado" }, Executar("127.0.0.1 37777 admin senha" + Gravacoes, argumentos));
        }

        [Theory]
        [InlineData("127.0.0.1", "Ligado")]
        [InlineData("nao-existe.invalid", "Desligado")]
        public void VerificacaoDeAlcanceEscreveResultadoDoPing(string endereco, string esperado)
        {
            // The recorder file is empty, and the .invalid name never resolves, so with N only
            // reachability decides the result.
            Assert.Equal(new[] { esperado }, Executar("", endereco + " 37777 admin senha N"));
        }

        [Fact]
        public void ProcurarVideosDevolveTodosOsArquivosDoCanalMesmoAlemDeNumCam()
        {
            string arquivo = Path.GetTempFileName();
            // Channel 1 holds the 100, 300 and 400 KB files in file order, channel 0 holds 200,
            // and byChanNum is 2.
            File.WriteAllText(arquivo, "127.0.0.1 37777 admin senha 2 1 3\n1 " + Hora(-9) + " " + Hora(-8) + " 100\n0 " + Hora(-7) + " " + Hora(-6) + " 200\n1 "
                + Hora(-5) + " " + Hora(-4) + " 300\n1 " + Hora(-3) + " " + Hora(-2) + " 400\n");
            Environment.SetEnvironmentVariable("NETSDK_DVR", arquivo);
            DVR c_DVR = new DVR("127.0.0.1", 37777, "admin", "senha");
            Assert.True(c_DVR.Conectar() > 0);
            List<Videos> vlstVideo = c_DVR.ProcurarVideos(1, DateTime.Now.AddMinutes(-10), DateTime.Now);
            // All three channel-1 files fall inside the ten-minute window, and the channel 0 file
            // is left out.
            Assert.Equal(new[] { "100", "300", "400" }, vlstVideo.Select(video => video.Tamanho));
            Assert.All(vlstVideo, video => Assert.Equal("1", video.Canal));
        }
    }
}
