/*
 * Four metrics, two ints and two doubles, with no computation.
 */
namespace PriteMex.Models
{
    public class MetricasEmpresa
    {
        public int tempo_atividade { get; set; }
        public double receita_media { get; set; }
        public double lucro_medio { get; set; }
        public int score_credito { get; set; }
    }
}
