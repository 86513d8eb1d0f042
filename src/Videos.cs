/*
 * Holds one recorded file's channel, start time, end time and size as text.
 */
namespace eDVRSharp
{
    public class Videos
    {
        public string Canal { get; set; }
        public string DataInicioGravacao { get; set; }
        public string DataFimGravacao { get; set; }
        public string Tamanho { get; set; }
    }
}
