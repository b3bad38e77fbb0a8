/*
 * Per-round totals of proposals: one count and two double amounts.
 */
namespace PriteMex.Models
{
    public class PropostaEmprestimoRodada
    {
        public int rodada { get; set; }
        public int qtde_propostas { get; set; }
        public double vr_credito_solicitado { get; set; }
        public double vr_lucro_estimado { get; set; }
    }
}
