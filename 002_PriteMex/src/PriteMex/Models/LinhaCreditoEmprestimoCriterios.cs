/*
 * Four threshold values held as plain ints and one double, with no logic.
 */
namespace PriteMex.Models
{
    public class LinhaCreditoEmprestimoCriterios
    {
        public int score_min { get; set; }
        public int tempo_atividade_min { get; set; }
        public double faturamento_min { get; set; }
        public int max_contratos_ativos { get; set; }
    }
}
