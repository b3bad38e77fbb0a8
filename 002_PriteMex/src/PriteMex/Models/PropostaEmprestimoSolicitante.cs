/*
 * Applicant data nested in PropostaEmprestimo: two strings and four numbers, including
 * score_credito and qtde_contratos_ativos, with no logic.
 */
namespace PriteMex.Models
{
    public class PropostaEmprestimoSolicitante
    {
        public string nome_fantasia { get; set; }
        public string ramo_atividade { get; set; }
        public int qtde_rodadas_atividade { get; set; }
        public double faturamento_rodada { get; set; }
        public int score_credito { get; set; }
        public int qtde_contratos_ativos { get; set; }
    }
}
